/*
 * Finds the numbered clipping boxes stored in the document and lets the user either add a new box
 * or switch an existing one on or off. Boxes are found by counting up the "clippingBox" user
 * string from 1 until no object carries that number. Each hit yields three things: the edges
 * object, the ClippingBoxObject attached to it as user data, and the group named clippingBox plus
 * that number. These are kept at the same position in three parallel lists. When no box exists,
 * box number 1 is made at once. Found boxes are deactivated right after the search, so among
 * existing boxes only one picked under Modify can end the command switched on.
 */
using Soltavex.RhinoUtils;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;
using Serilog;
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using Rhino.Input;
using Rhino.Input.Custom;

namespace Soltavex.Acapulco
{
    /// <summary>
    /// The Guid identifies the command to Rhino, and Style.Hidden marks it as a hidden command.
    /// </summary>
    [Guid("FD4E7656-0F25-4D98-A7A3-0ED06272AF78"), CommandStyle(Style.Hidden)]
    public class ClippingBox : Command
    {
        static ClippingBox _instance;
        public ClippingBox()
        {
            // Rhino only creates one instance of each command class defined in a
            // plug-in, so it is safe to store a refence in a static property.
            _instance = this;
        }

        ///<summary>The only instance of this command.</summary>
        public static ClippingBox Instance
        {
            get { return _instance; }
        }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName
        {
            get { return "acClippingBoxFull"; }
        }

        /// <summary>
        /// Runs an option prompt for one box, turning it on or off each time the Active toggle is
        /// flipped and redrawing so the view shows the change at once. Pressing Enter with nothing
        /// chosen ends the prompt with Success and leaves the box as last set. A cancel hides its
        /// clipping planes and deactivates it, then returns the prompt's result.
        /// </summary>
        private Result ModifyVisibility(ref ClippingBoxObject clippingBox, RhinoDoc doc)
        {
            bool active = clippingBox.Active;
            GetOption go = new GetOption();
            go.SetCommandPrompt("Options");

            // The toggle starts at the box's current state, so each flip switches the box to the
            // other state.
            var onOff = new OptionToggle(active, "off", "on");

            go.AddOptionToggle("Active", ref onOff);

            // Lets Enter finish the prompt: Get then returns GetResult.Nothing, which reaches the
            // break below.
            go.AcceptNothing(true);

            while (true)
            {
                GetResult res = go.Get();

                if (go.CommandResult() != Result.Success)
                {
                    clippingBox.HideClippingPlanes(doc);
                    clippingBox.Deactivate(doc);
                    doc.Views.Redraw();
                    return go.CommandResult();
                }

                // After an option click the toggle holds the new value, and the loop returns to
                // Get so the user can flip it again.
                if (res == GetResult.Option)
                {
                    active = onOff.CurrentValue;
                    if (active == false)
                    {
                        clippingBox.Deactivate(doc);
                    }
                    else if (active == true)
                    {
                        clippingBox.Activate(doc);
                    }
                    doc.Views.Redraw();
                    continue;
                }
                break;
            }

            return Result.Success;
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // These are parallel lists, where entry k of each belongs to the same box; the Modify
            // branch relies on this to turn an index found in rhinoObjects into the matching
            // ClippingBoxObject.
            var clippingBoxes = new List<ClippingBoxObject>();
            var clippingBoxesGroup = new List<Group>();
            var rhinoObjects = new List<RhinoObject>();
            int clippingBoxCount = 0;

            // max ends as the first number with no object, and the Create branch gives that number
            // to the new box. With boxes 1 and 2 present, the search stops at 3, so the new box
            // becomes 3 with group clippingBox3.
            int max = 0;
            for (int i = 1; ; i++)
            {
                max = i;
                var tmpRhinoObjects = doc.Objects.FindByUserString("clippingBox", i.ToString(), false);

                if (tmpRhinoObjects.Length == 0)
                {
                    break;
                }

                // A deleted match is skipped without ending the search, so boxes with higher
                // numbers are still found.
                if (tmpRhinoObjects[0].IsDeleted)
                {
                    continue;
                }

                // Only the first object carrying the number is used; if it has no
                // ClippingBoxObject user data, that number is left out of all three lists.
                var clippingBox = tmpRhinoObjects[0].Attributes.UserData.Find(typeof(ClippingBoxObject)) as ClippingBoxObject;

                if (clippingBox != null)
                {
                    rhinoObjects.Add(tmpRhinoObjects[0]);
                    clippingBoxes.Add(clippingBox);
                    // The group name must be formatted the same way as at creation, or FindName
                    // returns no group for this box.
                    clippingBoxesGroup.Add(doc.Groups.FindName(string.Format("clippingBox{0}", i)));
                    clippingBoxCount++;
                }
            }

            // With no usable box, the command makes box number 1 straight away and returns without
            // offering Create or Modify.
            if (clippingBoxes.Count == 0)
            {
                RhinoApp.WriteLine("No ClippingBox Found!");

                // The box is used only when the Brep is valid and a view is active; either failure
                // ends the command before any layer or object is added.
                Brep boxBrep = Breps.CreateBoxCenterCornerHeight();

                if (!boxBrep.IsValid)
                {
                    return Result.Failure;
                }

                if (doc.Views.ActiveView == null)
                {
                    return Result.Failure;
                }

                // Use ClippingBox layer to add the wireframe
                var currentLayer = doc.Layers.CurrentLayer;

                // The layer is made when missing, so the lookup on the next line finds it and its
                // index can be read.
                if (doc.Layers.FindName("00ClippingBox") == null)
                {
                    Layer clippingBoxLayerNew = new Layer();
                    clippingBoxLayerNew.Name = "00ClippingBox";
                    clippingBoxLayerNew.Color = System.Drawing.Color.FromArgb(105, 105, 105);
                    doc.Layers.Add(clippingBoxLayerNew);
                }

                int clippingBoxLayerIndex = doc.Layers.FindName("00ClippingBox").Index;
                // The box layer is made current while the box is built, and the original current
                // layer is restored before returning.
                doc.Layers.SetCurrentLayerIndex(clippingBoxLayerIndex, true);

                var att = new ObjectAttributes();
                att.LayerIndex = clippingBoxLayerIndex;

                // EdgesID is read only after CreateBoxWireframe has run.
                var clippingBox = new ClippingBoxObject(boxBrep, doc, att);
                clippingBox.CreateBoxWireframe(att, doc);
                clippingBox.SetGroupNumber(1);

                // The edges object carries both the number string the search looks for and the
                // ClippingBoxObject the search reads back; without either, the box is not found on
                // the next run.
                var edgesObject = doc.Objects.FindId(clippingBox.EdgesID);
                edgesObject.Attributes.SetUserString("clippingBox", "1");
                edgesObject.Attributes.UserData.Add(clippingBox);

                // The group name and the user string share the number, because the search finds
                // the group by formatting clippingBox with that number.
                int groupIndex = doc.Groups.Add("clippingBox1");

                doc.Groups.AddToGroup(groupIndex, clippingBox.planesID);
                doc.Groups.AddToGroup(groupIndex, edgesObject.Id);

                // Set current layer back to original state
                doc.Layers.SetCurrentLayerIndex(currentLayer.Index, true);
                doc.Views.Redraw();

                return Result.Success;
            }

            // Each found box is deactivated and its edges object shown, so all boxes can be seen
            // and picked. The bound uses clippingBoxesGroup, which always has the same count as
            // the other two lists.
            for (int i = 0; i < clippingBoxesGroup.Count; i++)
            {
                clippingBoxes[i].Deactivate(doc);
                doc.Objects.Show(rhinoObjects[i], true);
            }

            doc.Views.Redraw();

            RhinoApp.WriteLine(string.Format("{0} clipping box(es) found", clippingBoxCount));
            GetOption getOption = new GetOption();
            getOption.SetCommandPrompt("Create a new Clipping Box?");
            getOption.AddOption("Create");
            getOption.AddOption("Modify");

            // Any result other than an option click, such as Escape, goes to the final else
            // branch, which hides and deactivates every found box and returns Cancel.
            GetResult res = getOption.Get();

            if (res == GetResult.Option)
            {
                string activeSel = getOption.Option().EnglishName;

                if (activeSel == "Create")
                {
                    // Existing boxes are switched off and their planes hidden before the new box
                    // is drawn.
                    for (int i = 0; i < clippingBoxes.Count; i++)
                    {
                        clippingBoxes[i].Deactivate(doc);
                        clippingBoxes[i].HideClippingPlanes(doc);
                    }

                    Brep boxBrep = Breps.CreateBoxCenterCornerHeight();

                    if (!boxBrep.IsValid)
                    {
                        return Result.Failure;
                    }

                    if (doc.Views.ActiveView == null)
                    {
                        return Result.Failure;
                    }

                    // Use ClippingBox layer to add the wireframe
                    var att = new ObjectAttributes();
                    // The layer is made again here if it was removed or renamed after the first
                    // box was created.
                    if (doc.Layers.FindName("00ClippingBox") == null)
                    {
                        Layer clippingBoxLayerNew = new Layer();
                        clippingBoxLayerNew.Name = "00ClippingBox";
                        clippingBoxLayerNew.Color = System.Drawing.Color.FromArgb(105, 105, 105);
                        doc.Layers.Add(clippingBoxLayerNew);
                    }
                    att.LayerIndex = doc.Layers.FindName("00ClippingBox").Index;

                    var clippingBox = new ClippingBoxObject(boxBrep, doc, att);
                    clippingBox.CreateBoxWireframe(att, doc);
                    // The new box takes max, the first free number from the search, so it does not
                    // clash with an existing box's user string or group name.
                    clippingBox.SetGroupNumber(max);
                    clippingBox.HideClippingPlanes(doc);
                    doc.Views.Redraw();
                    clippingBoxes.Add(clippingBox);

                    RhinoApp.WriteLine("Clipping Box created");

                    // Only the tagging and grouping run with the box layer current; the previous
                    // current layer is restored afterwards.
                    var originalLayer = doc.Layers.CurrentLayer;
                    doc.Layers.SetCurrentLayerIndex(doc.Layers.FindName("00ClippingBox").Index, true);

                    var edgesObject = doc.Objects.FindId(clippingBox.EdgesID);
                    edgesObject.Attributes.SetUserString("clippingBox", max.ToString());
                    edgesObject.Attributes.UserData.Add(clippingBox);
                    int groupIndex = doc.Groups.Add(string.Format("clippingBox{0}", max));
                    doc.Groups.AddToGroup(groupIndex, clippingBox.planesID);
                    doc.Groups.AddToGroup(groupIndex, edgesObject.Id);

                    // Set current layer back to original state
                    doc.Layers.SetCurrentLayerIndex(originalLayer.Index, true);

                    doc.Views.Redraw();

                    return Result.Success;
                }
                else if (activeSel == "Modify")
                {
                    doc.Views.Redraw();
                    // GroupSelect makes a pick on any member of a box group select the whole
                    // group, and the filter limits picks to Breps and extrusions.
                    GetObject getObject = new GetObject();
                    getObject.SetCommandPrompt("Select Clipping Box to modify");
                    getObject.EnablePreSelect(false, true);
                    getObject.GeometryFilter = ObjectType.Brep | ObjectType.Extrusion;
                    getObject.GroupSelect = true;
                    getObject.GetMultiple(1, -1);

                    // A cancelled pick hides and deactivates every found box and returns Cancel.
                    if (getObject.CommandResult() != Result.Success)
                    {
                        for (int i = 0; i < clippingBoxesGroup.Count; i++)
                        {
                            clippingBoxes[i].HideClippingPlanes(doc);
                            clippingBoxes[i].Deactivate(doc);
                        }
                        doc.Views.Redraw();
                        return Result.Cancel;
                    }

                    // Only the first picked object is used to find the box.
                    var rhinoObject = getObject.Object(0).Object();

                    doc.Views.Redraw();

                    // The user string holds the box number; its place in clippingBoxes is found
                    // by matching it against the objects read during the search.
                    string boxNumber = rhinoObject.Attributes.GetUserString("clippingBox");
                    // index stays -1 when the pick has no clippingBox user string (boxNumber is
                    // null) or its number matches no found box. When boxes 1 and 2 were both found
                    // and the pick carries "2", index becomes 1.
                    int index = -1;
                    for (int i = 0; i < rhinoObjects.Count; i++)
                    {
                        if (boxNumber != null && rhinoObjects[i].Attributes.GetUserString("clippingBox") == boxNumber)
                        {
                            index = i;
                            break;
                        }
                    }

                    // A pick that matches no found box switches every box off and returns Nothing.
                    if (index < 0)
                    {
                        for (int i = 0; i < clippingBoxesGroup.Count; i++)
                        {
                            clippingBoxes[i].HideClippingPlanes(doc);
                            clippingBoxes[i].Deactivate(doc);
                        }
                        doc.Views.Redraw();
                        return Result.Nothing;
                    }

                    // This only reports a match; the box that is edited comes from the lists
                    // through index, not from this user data.
                    if (rhinoObject.HasUserData && rhinoObject.Attributes.UserData.Find(typeof(ClippingBoxObject)) is ClippingBoxObject)
                    {
                        RhinoApp.WriteLine("Clipping Box found");
                        doc.Views.Redraw();
                    }

                    var clippingBox = clippingBoxes[index];
                    // The chosen box is edited in the prompt. Afterwards every other box has its
                    // planes hidden and is deactivated, leaving the chosen box in the state set
                    // there.
                    ModifyVisibility(ref clippingBox, doc);

                    for (int i = 0; i < clippingBoxesGroup.Count; i++)
                    {
                        if (i == index)
                        {
                            continue;
                        }
                        clippingBoxes[i].HideClippingPlanes(doc);
                        clippingBoxes[i].Deactivate(doc);
                    }

                    return Result.Success;
                }
            }
            else
            {
                for (int i = 0; i < clippingBoxesGroup.Count; i++)
                {
                    clippingBoxes[i].HideClippingPlanes(doc);
                    clippingBoxes[i].Deactivate(doc);
                }

                doc.Views.Redraw();
                return Result.Cancel;
            }

            // This is reached only when the chosen option is neither Create nor Modify; it hides
            // and deactivates every found box.
            for (int i = 0; i < clippingBoxesGroup.Count; i++)
            {
                clippingBoxes[i].HideClippingPlanes(doc);
                clippingBoxes[i].Deactivate(doc);
            }

            doc.Views.Redraw();

            return Result.Success;
        }
    }
}
