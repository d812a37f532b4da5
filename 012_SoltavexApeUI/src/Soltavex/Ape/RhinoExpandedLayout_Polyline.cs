/*
 * Builds the expanded property panel for a single polyline brick and its Rhino object. The
 * constructor takes the table that the base layout put in Content, appends rows bound to the
 * brick's vertices, segments, length, area and commands, and then wraps that table in a
 * "Properties" group. A second "Functions" table and a "Transform" group holding a CreateArrayUI
 * follow, and all three groups are stacked in a new table that replaces Content. The highlight
 * toggle and the bounding box mode are stored on the shared RhiObjVMSingleton rather than on the
 * brick, so they carry over between panels.
 */
using System;
using System.Collections.Generic;
using Eto.Forms;
using Rhino.FileIO;
using Rhino.DocObjects;
using Soltavex.Ape.UI;
using Rhino;

namespace Soltavex.Ape
{
    /// <summary>
    /// Marked Obsolete, so any code that still constructs this layout gets a compiler warning.
    /// </summary>
    [Obsolete]
    public class RhinoExpandedLayout_Polyline : BrickExpandedLayout
    {
        public RhinoExpandedLayout_Polyline(EtoPolylineBrick brick, Guid ID) : base(brick)
        {
            // Relies on the base constructor having set Content to a TableLayout: the "as" cast
            // yields null otherwise, and the first Rows.Add below would throw.
            var uiRows = (this.Content as TableLayout);


            RhiObjVMSingleton vm = RhiObjVMSingleton.GetInstance();


            // The object is looked up by ID in the active Rhino document, not in any document held
            // by the brick, and is only used later by the Transform group.
            RhinoObject current = RhinoDoc.ActiveDoc.Objects.FindId(ID);


            //logic to show the multiple vertices on the screen 

            Control ptsLabel = UIGeneralAssemblyMethods.GetLabelExpanded(PromptMessages.etoPropPointCoordinates);

            ListBox pointListBox = new ListBox();
            // With two-way bindings, the list shows PointCoordinates and a click on a row writes
            // SelectedVertexIndex back to the brick.
            pointListBox.Bind<IEnumerable<object>>("DataStore", brick, "PointCoordinates", DualBindingMode.TwoWay);
            pointListBox.Bind<int>("SelectedIndex", brick, "SelectedVertexIndex", DualBindingMode.TwoWay);

            var deleteCurveVertexItem = new ButtonMenuItem { Text = "Delete" };
            // Enabled follows CanDeleteSelectedVertex, so the menu item is greyed out whenever the
            // brick reports that the selected vertex cannot be removed.
            deleteCurveVertexItem.Bind<bool>("Enabled", brick, "CanDeleteSelectedVertex", DualBindingMode.TwoWay);
            deleteCurveVertexItem.Click += delegate
            {
                // Deletes whichever vertex SelectedVertexIndex currently names, which the list box
                // selection sets.
                brick.DeleteSelectedVertex();
            };
            pointListBox.ContextMenu = new ContextMenu(deleteCurveVertexItem);

            //logic to show segments that are part of the polyline 
            Control segmentLabel = UIGeneralAssemblyMethods.GetLabelExpanded("Segments");

            ListBox segmentsListBox = new ListBox();
            segmentsListBox.Bind<IEnumerable<object>>("DataStore", brick, "SegmentLengths", DualBindingMode.TwoWay);
            segmentsListBox.Bind<int>("SelectedIndex", brick, "SelectedSegmentIndex", DualBindingMode.TwoWay);

            var deleteCurveSegnItem = new ButtonMenuItem { Text = "Delete" };
            deleteCurveSegnItem.Bind<bool>("Enabled", brick, "CanDeleteSelectedSegment", DualBindingMode.TwoWay);
            deleteCurveSegnItem.Click += delegate
            {
                // Same pattern as the vertex menu, acting on SelectedSegmentIndex.
                brick.DeleteSelectedSegment();
            };
            segmentsListBox.ContextMenu = new ContextMenu(deleteCurveSegnItem);



            Control lengthLabel = UIGeneralAssemblyMethods.GetLabelExpanded("Length");
            TextBox lengthTextbox = UIGeneralAssemblyMethods.GetTextBox(brick.Length);
            // The text box is first filled from brick.Length and then kept current by a one-way
            // binding. Disabling it leaves it as a read-only display.
            lengthTextbox.Bind<string>("Text", brick, "Length", DualBindingMode.OneWay);
            lengthTextbox.Enabled = false;
            Control areaLabel = UIGeneralAssemblyMethods.GetLabelExpanded("Area");
            TextBox areaTextbox = UIGeneralAssemblyMethods.GetTextBox(brick.Area);
            areaTextbox.Bind<string>("Text", brick, "Area", DualBindingMode.OneWay);
            areaTextbox.Enabled = false;

            ToggleButton refreshButton = new ToggleButton { Text = "Highlight Subobjects" };
            // The checked state is stored on the singleton, so it persists across polyline panels,
            // while the click runs the brick's own toggle command.
            refreshButton.Bind<bool>("Checked", vm, "IsPolylineHighlightEnabled", DualBindingMode.TwoWay);
            refreshButton.Command = brick.ToggleHighlightDisplayCommand;

            Button closeCurveButton = UIGeneralAssemblyMethods.GetButton("Make closed");
            closeCurveButton.Command = brick.MakeClosedCommand;
            closeCurveButton.Bind<bool>("Enabled", brick, "CanMakeClosed", DualBindingMode.TwoWay);

            Button extractSegmentForTraceButton = UIGeneralAssemblyMethods.GetButton("Extract mid points");
            extractSegmentForTraceButton.Command = brick.ExtractSegmentMidpointsCommand;

            Button extractPtsForTraceButton = UIGeneralAssemblyMethods.GetButton("Extract vertices");
            extractPtsForTraceButton.Command = brick.ExtractVerticesCommand;


            TableLayout coordPointTable = UIGeneralAssemblyMethods.GetResponsiveRow(ptsLabel, pointListBox, segmentLabel, segmentsListBox);
            // Fixes the height of the row holding both list boxes at 100.
            coordPointTable.Height = 100;
            uiRows.Rows.Add(coordPointTable);

            uiRows.Rows.Add(UIGeneralAssemblyMethods.GetResponsiveRow(lengthLabel, lengthTextbox, areaLabel, areaTextbox));
            // The three nulls leave the first three cells empty, so the toggle sits in the fourth
            // column.
            uiRows.Rows.Add(UIGeneralAssemblyMethods.GetResponsiveRow(null, null, null, refreshButton));

            //togglemode
            Control cModeVanilla = UIGeneralAssemblyMethods.GetLabelExpanded("Computation Mode");

            // The item order defines the stored mode value. For example, picking "1 degree steps
            // (Slow)" stores index 2 in vanillaBBox_Mode.
            ListItemCollection itemListBBoxVanilla = new ListItemCollection();

            itemListBBoxVanilla.Add(new ListItem { Text = "Quick" });

            itemListBBoxVanilla.Add(new ListItem { Text = "2 degree steps (Slow)" });
            itemListBBoxVanilla.Add(new ListItem { Text = "1 degree steps (Slow)" });
            itemListBBoxVanilla.Add(new ListItem { Text = "0.5 degree steps (Very Slow)" });


            DropDown dropBBoxModeVanilla = new DropDown();
            dropBBoxModeVanilla.DataStore = itemListBBoxVanilla;
            // Restores the last chosen mode from the singleton, so a reopened panel shows the
            // previous choice.
            dropBBoxModeVanilla.SelectedIndex = RhiObjVMSingleton.GetInstance().vanillaBBox_Mode;
            dropBBoxModeVanilla.SelectedIndexChanged += delegate
            {
                RhiObjVMSingleton.GetInstance().vanillaBBox_Mode = dropBBoxModeVanilla.SelectedIndex;
            };

            Button genMinBBoxCurve = UIGeneralAssemblyMethods.GetButton("Try Get Minimal BBox");
            genMinBBoxCurve.Click += GenerateMinBBox;

            void GenerateMinBBox(Object o, EventArgs e)
            {
            }

            GroupBox actionsGroup = UIGeneralAssemblyMethods.GetGroupBox("Properties", uiRows);

            //adding vanilla bbox UIs

            TableLayout boundingBoxTable = new TableLayout();
            boundingBoxTable.Rows.Add(UIGeneralAssemblyMethods.GetResponsiveRow(null, closeCurveButton, extractSegmentForTraceButton, extractPtsForTraceButton));
            boundingBoxTable.Rows.Add(UIGeneralAssemblyMethods.GetResponsiveRow(cModeVanilla, dropBBoxModeVanilla, null, genMinBBoxCurve));


            GroupBox actionsGrp = UIGeneralAssemblyMethods.GetGroupBox("Functions", boundingBoxTable);


            GroupBox moveCoordGroup = UIGeneralAssemblyMethods.GetGroupBox("Transform", new CreateArrayUI(ID, current));

            TableLayout tBase = new TableLayout();


            tBase.Rows.Add(actionsGroup);
            tBase.Rows.Add(new Label { Height = 10 });
            tBase.Rows.Add(actionsGrp);
            tBase.Rows.Add(new Label { Height = 10 });
            tBase.Rows.Add(moveCoordGroup);

            // Replacing Content does not lose the base table, because it now lives inside
            // actionsGroup.
            this.Content = tBase;

            this.Width = 295;
        }
    }
}
