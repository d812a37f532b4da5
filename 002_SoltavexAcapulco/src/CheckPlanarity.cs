/*
 * Rhino command that sorts every face of the selected surfaces, extrusions and polysurfaces into
 * planar or non-planar at a tolerance, previews the result as coloured faces and optional text
 * dots, and on confirmation can write the dots into the document. RunCommand splits the input into
 * single-face breps, CheckPlanarityFaces fills two parallel display lists from them, and an option
 * loop lets the user change the tolerance or dot visibility, re-evaluating only when the tolerance
 * changes. Kept dots go through AddDotsToDocument onto a new numbered child layer whose number
 * continues after the highest one RestorePlanarityCount finds among existing child layers.
 * AddTextDot and UserTolerance live on the command instance and carry over to later runs.
 */
using Soltavex.Acapulco.Display;
using Soltavex.RhinoUtils;
using Rhino;
using Rhino.Commands;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;

namespace Soltavex.Acapulco
{
    [Guid("E9A512FB-D6E8-4005-A342-11DDF83858F2")]
    public class CheckPlanarity : Command
    {
        /// <summary>
        /// These colours are used both for the preview and, through the object attributes, for the
        /// dots written to the document.
        /// </summary>
        static readonly Color PLANARCOLOR = Color.LawnGreen;
        static readonly Color NONPLANARCOLOR = Color.Red;
        /// <summary>
        /// The dot texts double as the planar or non-planar key: AddDotsToDocument sorts dots by
        /// comparing their text against these strings.
        /// </summary>
        static readonly String Planar = "Planar";
        static readonly String NonPlanar = "Nonplanar";
        /// <summary>
        /// Remembered dot-visibility choice; it is only updated when the option loop ends with
        /// Enter, so a cancelled run keeps the previous value.
        /// </summary>
        bool AddTextDot;

        /// <summary>
        /// RunCommand resets this from the layer table on every run, and AddDotsToDocument
        /// increments it before naming the new layer.
        /// </summary>
        public int PlanarityChecks { get; set; }
        /// <summary>
        /// Zero means unset; RunCommand then replaces it with the document's absolute tolerance.
        /// </summary>
        public double UserTolerance { get; set; }
        private readonly string ParentLayerName = "acCheckPlanarityResults";

        public CheckPlanarity()
        {
            Instance = this;
        }

        public static CheckPlanarity Instance { get; private set; }

        public override string EnglishName
        {
            get { return "acCheckPlanarity"; }
        }

        /// <summary>
        /// Give the max number from the Layers
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        private int RestorePlanarityCount(RhinoDoc doc)
        {
            // Yields the highest number among the child layers of the results layer, or 0 when
            // that layer or its children are missing.
            int i = 0;
            Layer parentLayer = doc.Layers.FindName(ParentLayerName);
            if (parentLayer == null)
            {
                return i;
            }
            Layer[] childLayers = parentLayer.GetChildren();
            if (childLayers.Length == 0)
            {
                return i;
            }
            foreach (Layer childLayer in childLayers)
            {
                string layerName = childLayer.Name;
                int layerNumber;
                // Only the digits of the name are kept and parsed as one number, so "Check_07"
                // gives 7 and "A1_B2" gives 12; a name with no digits, or with more digits than
                // fit in an Int32, fails to parse and is skipped.
                if (!Int32.TryParse(string.Join("", layerName.ToCharArray().Where(c => Char.IsDigit(c))), out layerNumber))
                {
                    continue;
                }
                if (layerNumber > i)
                {
                    i = layerNumber;
                }
            }
            return i;
        }

        /// <summary>
        /// Check the Planarity of single Polygone faces
        /// </summary>
        /// <param name="facesToCheck"></param>
        /// <param name="tol"></param>
        /// <param name="faceDisplayObjects"></param>
        /// <param name="textDotDisplayObjects"></param>
        private void CheckPlanarityFaces(List<Brep> facesToCheck, double tol, List<DisplayObject> faceDisplayObjects, List<TextDotDisplay> textDotDisplayObjects)
        {
            // Both output lists are cleared and refilled in place, so a caller holding these same
            // lists sees the new display objects; the caller has to disable the old ones before
            // calling again.
            if (faceDisplayObjects != null)
            {
                faceDisplayObjects.Clear();
            }
            if (textDotDisplayObjects != null)
            {
                textDotDisplayObjects.Clear();
            }
            if (facesToCheck != null)
            {
                for (int i = 0; i < facesToCheck.Count; i++)
                {                    
                    String planarityText;
                    Color dispColor;
                    // Each entry is a single-face brep built in RunCommand, so testing Faces[0]
                    // covers the whole entry.
                    if (facesToCheck[i].Faces[0].IsPlanar(tol))
                    {
                        planarityText = Planar;
                        dispColor = PLANARCOLOR;
                    }
                    else
                    {
                        planarityText = NonPlanar;
                        dispColor = NONPLANARCOLOR;
                    }
                    DisplayObject brepDisplayObj = new BrepDisplay(facesToCheck[i], 0.5,
                        dispColor);
                    faceDisplayObjects.Add(brepDisplayObj);

                    // When no area centroid can be computed the face gets no dot, so the dot list
                    // can end up shorter than the face list; callers therefore bound dot indexes
                    // separately.
                    AreaMassProperties amP = AreaMassProperties.Compute(facesToCheck[i]);
                    if (amP != null)
                    {
                        var pt = amP.Centroid;
                        var textDotDisplay = new TextDotDisplay(new TextDot(planarityText, pt), dispColor);
                        textDotDisplayObjects.Add(textDotDisplay);
                    }
                }
            }
        }

        /// <summary>
        /// Add the Result to the Documtens
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="textDotDisplays"></param>
        private void AddDotsToDocument(RhinoDoc doc, List<TextDotDisplay> textDotDisplays, double tolerance)
        {
            // Incremented before use, so after RestorePlanarityCount returned 3 the new layer is
            // Check_04; the {0:00} format pads to two digits but does not truncate, giving
            // Check_100 after 99.
            PlanarityChecks++;

            Layer parentLayer = doc.Layers.FindName(ParentLayerName);
            // The parent results layer is created on first use in a document and then looked up
            // again to obtain its Id.
            if (parentLayer == null)
            {
                doc.Layers.Add(ParentLayerName, Color.Black);
                parentLayer = doc.Layers.FindName(ParentLayerName);
            }

            Layer layer = new Layer();
            layer.ParentLayerId = parentLayer.Id;
            layer.Name = string.Format("Check_{0:00}", PlanarityChecks);
            var currentLayerIndex = doc.Layers.Add(layer);

            ObjectAttributes objAttributeModeLayer = new ObjectAttributes
            {
                LayerIndex = currentLayerIndex,
                ColorSource = ObjectColorSource.ColorFromObject
            };

            // The two attribute sets differ only in colour and the Planarity user string; both
            // record the tolerance at which the faces were judged.
            ObjectAttributes planarObjectAttrib = objAttributeModeLayer.Duplicate();
            planarObjectAttrib.ObjectColor = PLANARCOLOR;
            planarObjectAttrib.SetUserString("Planarity", Planar);
            planarObjectAttrib.SetUserString("Tolerance", tolerance.ToString());

            ObjectAttributes nonplanarObjectAttrib = objAttributeModeLayer.Duplicate();
            nonplanarObjectAttrib.ObjectColor = NONPLANARCOLOR;
            nonplanarObjectAttrib.SetUserString("Planarity", NonPlanar);
            nonplanarObjectAttrib.SetUserString("Tolerance", tolerance.ToString());

            List<Guid> planarObj = new List<Guid>();
            List<Guid> nonplanarObj = new List<Guid>();

            // Each dot is added with the attribute set that matches its text, and its new id is
            // collected for the matching group.
            foreach (var dot in textDotDisplays)
            {
                var textDot = dot.textDot;
                if (textDot.Text == Planar)
                {
                    Guid id = doc.Objects.AddTextDot(textDot, planarObjectAttrib);
                    planarObj.Add(id);
                }
                else if (textDot.Text == NonPlanar)
                {
                    Guid id = doc.Objects.AddTextDot(textDot, nonplanarObjectAttrib);
                    nonplanarObj.Add(id);
                }
            }

            // One group per result kind per check, for example acPlanarityCheck04-Planar and
            // acPlanarityCheck04-Nonplanar.
            doc.Groups.Add(string.Format("acPlanarityCheck{0:00}-{1}", 
                PlanarityChecks, Planar), planarObj);
            doc.Groups.Add(string.Format("acPlanarityCheck{0:00}-{1}", 
                PlanarityChecks, NonPlanar), nonplanarObj);
        }

        /// <summary>
        /// Key method of the command
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="mode"></param>
        /// <returns></returns>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            //Look in the Document for the last number
            PlanarityChecks = RestorePlanarityCount(doc);

            // A tolerance set in an earlier run is kept; only the unset value falls back to the
            // document tolerance.
            if (UserTolerance == 0)
            {
                UserTolerance = doc.ModelAbsoluteTolerance;
            }

            // Ask the user to select the objects
            GetObject go = new GetObject();
            go.SetCommandPrompt("Select objects to check planarity");
            // Sub-object selection is off, so whole objects are picked and all of their faces are
            // checked.
            go.GeometryFilter = ObjectType.Surface | ObjectType.Extrusion | ObjectType.Brep;
            go.SubObjectSelect = false;
            go.AcceptNothing(true);
            ObjRef[] objs = null;
            for (; ; )
            {
                // At least one object and no upper limit; choosing an option returns to the
                // prompt, while Enter with nothing selected leaves objs null and cancels the
                // command.
                GetResult res = go.GetMultiple(1, 0);
                if (go.CommandResult() != Result.Success)
                    return go.CommandResult();
                if (res == GetResult.Object)
                {
                    objs = go.Objects();
                    break;
                }
                else if (res != GetResult.Option)
                {
                    // nothing entered - exit
                    break;
                }
            }
            if (objs == null)
            {
                return Result.Cancel;
            }

            // Collect the faces of the selected objects
            doc.Objects.UnselectAll();
            List<Brep> facesToCheck = new List<Brep>();
            objs = go.Objects();

            foreach (ObjRef objRef in objs)
            {
                Brep brep = null;
                Extrusion extrusion = null;

                // Extrusions and plain surfaces are converted to breps so that every input can be
                // split into faces the same way.
                if (objRef.Object().ObjectType == ObjectType.Extrusion)
                {
                    extrusion = objRef.Object().Geometry as Extrusion;
                    if (extrusion != null)
                    {
                        brep = extrusion.ToBrep();
                    }
                }
                else if (objRef.Object().ObjectType == ObjectType.Surface)
                {
                    Surface surface = objRef.Surface();
                    if (surface != null)
                    {
                        brep = surface.ToBrep();
                    }
                }
                else if (objRef.Object().ObjectType == ObjectType.Brep)
                {
                    brep = objRef.Object().Geometry as Brep;
                }
                if (brep != null)
                {
                    foreach (BrepFace face in brep.Faces)
                    {
                        // Each face becomes its own single-face brep so it can be tested,
                        // displayed and measured on its own.
                        Brep faceBrep = face.DuplicateFace(false);
                        facesToCheck.Add(faceBrep);
                    }
                }
            }

            List<DisplayObject> faceDisplayObjects = new List<DisplayObject>();
            List<TextDotDisplay> textDotDisplayObjects = new List<TextDotDisplay>();

            CheckPlanarityFaces(facesToCheck, UserTolerance, faceDisplayObjects, textDotDisplayObjects);

            // Working copy of the dot setting; AddTextDot itself changes only when the user
            // finishes with Enter.
            var currentAddTextDot = AddTextDot;

            if (facesToCheck != null)
            {
                for (int i = 0; i < faceDisplayObjects.Count; i++)
                {
                    faceDisplayObjects[i].Enabled = true;
                    // A face without a dot (see CheckPlanarityFaces) leaves the dot list shorter.
                    if (currentAddTextDot && i < textDotDisplayObjects.Count)
                    {
                        textDotDisplayObjects[i].Enabled = true;
                    }
                }
            }
            doc.Views.Redraw(); // redraw to display results of check

            // Second prompt: the preview stays visible while the user adjusts options, Enter
            // accepts the result and Escape discards it.
            var go1 = new GetOption();
            go1.SetCommandPrompt("Options");

            // The tolerance option starts at the current tolerance and has a lower limit of 0.
            var plPlanarityTolerance = new OptionDouble(UserTolerance, true, 0);
            go1.AddOptionDouble("PlanarityTolerance", ref plPlanarityTolerance);
            var plPlanarityAddDots = new OptionToggle(AddTextDot, "Off", "On");
            go1.AddOptionToggle("AddTextDots", ref plPlanarityAddDots);

            go1.AcceptNothing(true);

            // Loop to ask for user Options
            while (true)
            {
                GetResult getResult = go1.Get();

                // Captured before the option value is applied, so that a tolerance change can be
                // detected below.
                double oldTolerance = UserTolerance;

                // Escape or any other non-success switches the preview off and ends the command
                // without writing anything.
                if (go1.CommandResult() != Result.Success)
                {
                    if (facesToCheck != null)
                    {
                        for (int i = 0; i < facesToCheck.Count; i++)
                        {
                            if (i < textDotDisplayObjects.Count)
                            {
                                textDotDisplayObjects[i].Enabled = false;
                            }
                            faceDisplayObjects[i].Enabled = false;
                        }
                    }
                    return go1.CommandResult();
                }
                // Enter without an option click ends the loop and moves on to writing the results.
                if (getResult != GetResult.Option)
                {
                    break;
                }
                UserTolerance = plPlanarityTolerance.CurrentValue;
                currentAddTextDot = plPlanarityAddDots.CurrentValue;
                if (textDotDisplayObjects != null)
                {

                    // The old display objects have to be disabled before CheckPlanarityFaces
                    // clears the lists; afterwards the lists no longer hold them to switch them
                    // off.
                    for (int i = 0; i < textDotDisplayObjects.Count; i++)
                    {

                        textDotDisplayObjects[i].Enabled = false;
                        faceDisplayObjects[i].Enabled = false;
                    }
                }

                // Only a new tolerance re-runs the check, for example going from 0.01 to 0.001;
                // toggling the dots merely changes which existing objects are enabled.
                if (oldTolerance != UserTolerance)
                {

                    CheckPlanarityFaces(facesToCheck, UserTolerance, faceDisplayObjects, textDotDisplayObjects);
                }

                // Faces are always re-enabled, dots only when the toggle is On.
                if (faceDisplayObjects != null)
                {
                    for (int i = 0; i < faceDisplayObjects.Count; i++)
                    {
                        faceDisplayObjects[i].Enabled = true;
                        if (currentAddTextDot && i < textDotDisplayObjects.Count)
                        {
                            textDotDisplayObjects[i].Enabled = true;
                        }
                    }
                }

                doc.Views.Redraw();
            }

            // The Command has finished fine -> Addd the output to the layer
            if (go1.CommandResult() == Result.Success)
            {
                // Dots are written only when the toggle is On; the previewed faces themselves are
                // never added to the document.
                if (currentAddTextDot)
                {
                    AddDotsToDocument(doc, textDotDisplayObjects, UserTolerance);
                }

                // The accepted toggle value is remembered for the next run.
                AddTextDot = currentAddTextDot;
            }

            //refrsesh the views with all the off data
            for (int i = 0; i < faceDisplayObjects.Count; i++)
            {
                // The preview objects are disabled before the command returns.
                faceDisplayObjects[i].Enabled = false;
                textDotDisplayObjects[i].Enabled = false;
            }

            return Result.Success;
        }
    }
}
