/*
 * Turns the selected objects into a block definition laid out on a plane the user draws, then
 * replaces them with one instance of it. The geometry is mapped from that plane onto the world XY
 * plane, so the definition is stored around the world origin. The instance is placed with the
 * reverse transform, so it sits where the objects were. A modal dialog collects the name,
 * description and hyperlink, and is shown again until a usable name is given or an existing name
 * is confirmed for replacement. The source objects are deleted only after the instance has been
 * added.
 */
using Soltavex.RhinoUtils;
using Eto.Drawing;
using Eto.Forms;
using Rhino;
using Rhino.Commands;
using Command = Rhino.Commands.Command;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using Rhino.UI;
using Rhino.UI.Forms;
using Rhino.UI.Controls;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Serilog;
using System.Linq;

namespace Soltavex.Acapulco
{
    [Guid("AE39CC64-A33F-46F3-8DB3-A8EE34D9D74C")]
    public class MakeBlock : Command
    {
        static MakeBlock _instance;
        public MakeBlock()
        {
            _instance = this;
        }

        public static MakeBlock Instance
        {
            get { return _instance; }
        }

        /// <returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName
        {
            get { return "acBlock"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            Log.Information("Executing '" + EnglishName + "' command...");

            // Any object except lights, grips and phantoms can be picked, and GroupSelect pulls in
            // the rest of a picked group. GetMultiple(1, 0) needs at least one object and sets no
            // upper limit.
            GetObject go = new GetObject();
            go.SetCommandPrompt("Select objects to define block");
            go.EnablePreSelect(true, true);
            go.ReferenceObjectSelect = false;
            go.SubObjectSelect = false;
            go.GroupSelect = true;
            go.GeometryFilter = ObjectType.AnyObject & ~(ObjectType.Light | ObjectType.Grip | ObjectType.Phantom);
            go.GetMultiple(1, 0);
            if (go.CommandResult() != Result.Success)
            {
                return go.CommandResult();
            }

            if (go == null)
            {
                return Result.Failure;
            }

            // The drawn plane becomes the block's base plane; a null result stops the command
            // before any geometry is touched.
            Plane? newPlaneDisplayNormal = Planes.DrawPlaneDisplayNormal();
            if (newPlaneDisplayNormal == null)
            {
                Log.Error("Invalid Plane");
                Dialogs.ShowMessage("Invalid Plane", "Warning");
                return Result.Failure;
            }

            List<GeometryBase> blockGeom = new List<GeometryBase>();
            List<ObjectAttributes> blockAtts = new List<ObjectAttributes>();

            // Geometry and attributes are collected in two parallel lists, where entry k of each
            // comes from the same object, matching how the definition calls below take them.
            for (int i = 0; i < go.ObjectCount; i++)
            {
                RhinoObject rhinoObject = go.Object(i).Object();
                if (rhinoObject != null)
                {
                    blockGeom.Add(rhinoObject.Geometry);
                    blockAtts.Add(rhinoObject.Attributes);
                }
            }

            foreach (GeometryBase geom in blockGeom)
            {
                // This maps the drawn plane onto world XY. For example, a point at the drawn
                // plane's origin ends at (0,0,0), which is the base point later given to Add.
                Transform xform = Transform.PlaneToPlane((Plane)newPlaneDisplayNormal, Plane.WorldXY);
                geom.Transform(xform);
            }

            bool replace = false;
            string blockName, blockDescription, URL, URLDescription;

            while (true)
            {
                // Each pass builds a fresh dialog that suggests an unused definition name and
                // lists the existing block names.
                TableLayoutAutosized elements = new TableLayoutAutosized(doc.InstanceDefinitions.GetUnusedInstanceDefinitionName(), GetBlockNames(doc));

                elements.ShowModal(RhinoEtoApp.MainWindow);

                // Closing through the abort button makes Result false, so the command cancels
                // before any definition or instance is made.
                if (!elements.Result)
                {
                    return Result.Cancel;
                }

                bool isBlockNameACharacter = elements.GetTexts(out blockName, out blockDescription, out URL, out URLDescription);

                if (!isBlockNameACharacter)
                {
                    Dialogs.ShowMessage("Block instance name cannot be blank", "Error", ShowMessageButton.OK, ShowMessageIcon.Warning);
                }

                // An existing name asks whether to replace it: No shows the dialog again, and Yes
                // leaves the loop with replace set. A non-blank new name ends the loop, while a
                // blank one loops again after its warning.
                if (doc.InstanceDefinitions.Find(blockName) != null)
                {
                    ShowMessageButton msgButton = ShowMessageButton.YesNo;
                    ShowMessageIcon msgIcon = ShowMessageIcon.Warning;
                    ShowMessageResult msgResult = Dialogs.ShowMessage("Block name already exists: " + blockName + "\nDo you want to replace it?", "Warning", msgButton, msgIcon);
                    if (msgResult != ShowMessageResult.Yes)
                    {
                        continue;
                    }
                    replace = true;
                    break;
                }

                if (isBlockNameACharacter)
                {
                    break;
                }
            }

            // GetTexts rejects only an empty name, so a name of spaces such as "  " reaches this
            // check and ends the command with Failure.
            if (string.IsNullOrWhiteSpace(blockName))
            {
                return Result.Failure;
            }

            int index = -1;

            // Replacing keeps the definition's index and swaps in the new geometry, so instances
            // already placed from that block show the new objects too.
            if (replace)
            {
                InstanceDefinition instanceDefinition = doc.InstanceDefinitions.Find(blockName);
                doc.InstanceDefinitions.Modify(instanceDefinition, blockName, blockDescription, true);
                doc.InstanceDefinitions.ModifyGeometry(instanceDefinition.Index, blockGeom, blockAtts);
                index = instanceDefinition.Index;
            }
            else if (!replace)
            {
                // The base point is the world origin, matching the plane transform applied to the
                // geometry above.
                index = doc.InstanceDefinitions.Add(blockName, blockDescription, URL, URLDescription, Plane.WorldXY.Origin, blockGeom, blockAtts);
            }

            if (index == -1)
            {
                Dialogs.ShowMessage("Block creation failed", "Warning");
                return Result.Failure;
            }

            // This is the reverse of the earlier transform, so the instance lands back on the
            // drawn plane.
            Transform xform2 = Transform.PlaneToPlane(Plane.WorldXY, (Plane)newPlaneDisplayNormal);
            Guid instanceId = doc.Objects.AddInstanceObject(index, xform2);

            if (instanceId == Guid.Empty)
            {
                Dialogs.ShowMessage("Block creation failed", "Warning");
                return Result.Failure;
            }

            // Deselecting and then selecting the new instance leaves it selected when the command
            // ends.
            doc.Objects.Select(instanceId, false);
            doc.Objects.Select(instanceId, true);

            // The originals are deleted last; any earlier failure return leaves them in place.
            for (int i = 0; i < go.ObjectCount; i++)
            {
                doc.Objects.Delete(go.Object(i).Object());
            }

            Log.Information("Command finished successfully.");
            return Result.Success;
        }


        /// <summary>
        /// Collects the names of the definitions returned by GetList(true); the dialog uses them as
        /// the name combo box's choices.
        /// </summary>
        private List<string> GetBlockNames(RhinoDoc doc)
        {
            InstanceDefinition[] idefList = doc.InstanceDefinitions.GetList(true);
            List<string> names = new List<string>();

            foreach (InstanceDefinition i in idefList)
            {
                string name = i.Name;
                names.Add(name);
            }
            return names;
        }

    }

    #region TableLayoutAutosized
    /// <summary>
    /// A modal dialog holding the block name, description and hyperlink fields. The caller reads
    /// Result to tell OK from abort, then calls GetTexts for the values.
    /// </summary>
    public class TableLayoutAutosized : BaseDialog
    {
        ComboBox name;
        TextArea description;
        TextBox hyperlinkDescription;
        TextBox hyperlinkURL;
        /// <summary>
        /// The inputs are created before the layout because CreateTableLayout places those fields
        /// into its rows; in the other order, the rows would hold null controls.
        /// </summary>
        public TableLayoutAutosized(string defaultBlockName, List<string> usedBlockNames)
        {
            this.Size = new Eto.Drawing.Size(550, 400);
            this.Title = "Block Definition Properties";
            CreateTextInputs(defaultBlockName, usedBlockNames);
            this.Content = CreateTableLayout();
            Resizable = true;

            // The abort button closes the dialog with false, which MakeBlock treats as a cancel.
            AbortButton.Click += AbortButton_Click;
        }

        void AbortButton_Click(object sender, EventArgs e)
        {
            Close(false);
        }

        TableLayout CreateTableLayout()
        {
            var layout = new TableLayout();
            layout.Padding = new Padding(10);
            layout.Spacing = new Eto.Drawing.Size(5, 5);

            // Add controls to the table
            layout.Rows.Add(new TableRow(new TableCell[] { new Label { Text = "Name" }, name }));
            layout.Rows.Add(new TableRow(new TableCell[] { new Label { Text = "Description", TextAlignment = TextAlignment.Left }, description }));
            layout.Rows.Add(null);
            layout.Rows.Add(new TableRow(new TableCell[] { new Label { Text = "Hyperlink" }, new LabelSeparator() }));
            // ScaleHeight false keeps the hyperlink rows from taking extra height when the dialog
            // is resized.
            layout.Rows.Add(new TableRow(new TableCell[] { new Label { Text = "Description: " }, hyperlinkDescription }) { ScaleHeight = false });
            layout.Rows.Add(new TableRow(new TableCell[] { new Label { Text = "URL: " }, hyperlinkURL }) { ScaleHeight = false });
            return layout;
        }

        public void CreateTextInputs(string defaultBlockName, List<string> usedBlockNames)
        {
            // Choosing a listed name leads MakeBlock to its replace prompt, and the text starts at
            // the suggested unused name.
            name = new ComboBox { DataStore = usedBlockNames, Text = defaultBlockName };
            description = new TextArea() { Height = 150 };
            hyperlinkDescription = new TextBox();
            hyperlinkURL = new TextBox();
        }

        /// <summary>
        /// Fills all four values whatever the name holds, and returns false only for an exactly
        /// empty name, so whitespace passes this check.
        /// </summary>
        public bool GetTexts(out string blockName, out string blockDescription, out string URL, out string URLDescription)
        {
            blockName = name.Text;
            blockDescription = description.Text;
            URL = hyperlinkURL.Text;
            URLDescription = hyperlinkDescription.Text;

            if (name.Text == "")
            {
                return false;
            }

            return true;
        }
    }
    #endregion
}
