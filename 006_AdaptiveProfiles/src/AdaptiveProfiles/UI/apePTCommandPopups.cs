/*
 * Builds an Eto dialog that asks for hole parameters: a hole-type dropdown sits above a parameter
 * panel for the chosen type. The constructor builds three separate panels up front: clearance,
 * countersunk and stepped. Each panel has its own diameter, depth and through-all controls. Only
 * one panel sits in the second row of the master layout at a time, and changing the dropdown swaps
 * that row. The panels are held in properties, so a hidden panel keeps what was typed into it. The
 * second class derives from the first and shows the same dialog.
 */
using Eto.Forms;
using Soltavex.Ape.UI;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace AdaptiveProfiles.UI
{
    [Guid("7B8820CE-8D31-4958-A858-5FF8F90F3B07")]
    public class apePTCommandPopups_AddHole : Dialog<DialogResult>
    {
        /// <summary>
        /// Get-only with no initializer, and only this class's constructor could assign it, which
        /// it does not, so it stays false: every depth box starts enabled and every through-all
        /// checkbox unchecked.
        /// </summary>
        protected bool throughAll { get; }
        /// <summary>
        /// Index into dropItems, used both as the dropdown's first selection and to pick the first
        /// panel; it is never assigned either, so it stays 0 and the clearance panel shows first.
        /// </summary>
        protected int type { get; }
        /// <summary>
        /// Order matters: positions 0, 1 and 2 must line up with the clearance, countersunk and
        /// stepped panels that the type checks and the SelectedIndexChanged handler pick.
        /// </summary>
        protected List<string> dropItems { get; } = new List<string>()
        {
            Soltavex.Ape.UI.PromptMessages.profileTool_Popup_DropdownType_Clearance,
            Soltavex.Ape.UI.PromptMessages.profileTool_Popup_DropdownType_Countersunk,
            Soltavex.Ape.UI.PromptMessages.profileTool_Popup_DropdownType_Stepped
        };

        // Tool props
        protected double diameter { get; } = 10;
        /// <summary>
        /// These values only seed the text boxes once; the properties are get-only, so any edits
        /// exist only in the controls.
        /// </summary>
        protected double diameterHead { get; } = 20;
        protected double depth { get; } = 80;
        protected double sinkAngle { get; } = 15;
        protected double boreDepth { get; } = 30;

        // Layout
        public TableLayout layoutClearance { get; } = new TableLayout(2, 3);
        /// <summary>
        /// TableLayout(width, height): two columns (label, input) by five rows for the countersunk
        /// and stepped panels, against three rows for clearance.
        /// </summary>
        public TableLayout layoutCountersunk { get; } = new TableLayout(2, 5);
        public TableLayout layoutStepped { get; } = new TableLayout(2, 5);
        public TableLayout layoutTopRow { get; } = new TableLayout(2, 1);
        /// <summary>
        /// One column, two rows: row 0 holds the type selector, row 1 the parameter panel for the
        /// current type.
        /// </summary>
        public TableLayout masterLayout { get; } = new TableLayout(1, 2);

        public apePTCommandPopups_AddHole()
        {
            Title = Soltavex.Ape.UI.PromptMessages.profileTool_Popup_Title;
            Width = 300;
            Height = 500;
            Resizable = true;

            Padding = new Eto.Drawing.Padding(16);
            BackgroundColor = Eto.Drawing.Colors.White;

            /////// SUBMISSION PANEL ////////////////////////////////
            masterLayout.Padding = UIStyles.layout_ExpandedPadding;
            masterLayout.Spacing = UIStyles.layout_Spacing;
            masterLayout.Style = "ApeTableLayout";
            masterLayout.BackgroundColor = Eto.Drawing.Colors.White;

            // Drop down for hole type
            Label labelType = new Label()
            {
                Text = Soltavex.Ape.UI.PromptMessages.profileTool_Popup_DropdownType,
                TextAlignment = TextAlignment.Center,
                Height = 24
            };
            DropDown dropType = new DropDown()
            {
                Style = "HeaderDropdown"
            };
            // Bound to the three hole-type strings, so SelectedIndex 0 to 2 matches their
            // positions in dropItems.
            dropType.DataStore = dropItems;
            dropType.Style = "ApeNumberBox";
            dropType.BackgroundColor = Eto.Drawing.Colors.White;
            // Set before the SelectedIndexChanged handler is attached further down, so this first
            // selection does not trigger a swap; the type checks below place the first panel
            // instead.
            dropType.SelectedIndex = type;
            dropType.Height = 32;

            // Layout for clearance
            layoutClearance.Spacing = UIStyles.panel_ResponsiveRow_Spacing;
            Label labelDia = new Label() { Text = Soltavex.Ape.UI.PromptMessages.profileTool_General_Diameter };
            var number_DiameterCS = new NumericMaskedTextBox<double>()
            {
                Value = diameter,
                Style = "ApeNumberBox",
            };

            Label labelDepth = new Label() { Text = Soltavex.Ape.UI.PromptMessages.profileTool_General_Depth };
            var number_Depth = new NumericMaskedTextBox<double>()
            {
                Value = depth,
                Style = "ApeNumberBox",
            };
            // The box starts disabled when throughAll is true, matching the checkbox's starting
            // state; the handler below keeps the two in step afterwards.
            if (throughAll)
                number_Depth.Enabled = false;

            Label labelthroughAll = new Label() { Text = Soltavex.Ape.UI.PromptMessages.profileTool_General_Through };
            CheckBox checkBox_ThroughAll = new CheckBox()
            {
                Checked = throughAll,
                Style = "ApeNumberBox",
            };
            // Each panel has its own checkbox and handler; ticking this one disables only the
            // clearance depth box, and the other two panels keep their own states.
            checkBox_ThroughAll.CheckedChanged += (o, e) =>
            {
                // Checked is a nullable bool, so comparing to true treats an indeterminate null as
                // unchecked and re-enables the box.
                if (checkBox_ThroughAll.Checked == true)
                    number_Depth.Enabled = false;
                else
                    number_Depth.Enabled = true;
            };

            // Add(control, column, row): labels go in column 0 and inputs in column 1, one field
            // per row.
            layoutClearance.Add(labelDia, 0, 0); layoutClearance.Add(number_DiameterCS, 1, 0);
            layoutClearance.Add(labelDepth, 0, 1); layoutClearance.Add(number_Depth, 1, 1);
            layoutClearance.Add(labelthroughAll, 0, 2); layoutClearance.Add(checkBox_ThroughAll, 1, 2);

            // Scaling every row and both columns makes them share spare space evenly when the
            // dialog is resized.
            layoutClearance.SetRowScale(0, true); 
            layoutClearance.SetRowScale(1, true);
            layoutClearance.SetRowScale(2, true);
            layoutClearance.SetColumnScale(0, true); 
            layoutClearance.SetColumnScale(1, true);


            // Layout for countersunk
            layoutCountersunk.Spacing = UIStyles.panel_ResponsiveRow_Spacing;
            Label labelDia_CounterSunk = new Label() { Text = Soltavex.Ape.UI.PromptMessages.profileTool_General_Diameter, Style = "ApeBrickHeaderStyle" };
            var number_Diameter_CounterSunk = new NumericMaskedTextBox<double>()
            {
                Value = diameter,
                Style = "ApeNumberBox",              
            };
            Label labelDiaHead_CounterSunk = new Label() { Text = Soltavex.Ape.UI.PromptMessages.profileTool_General_HeadDiameter, Style = "ApeBrickHeaderStyle" };
            var number_DiameterHead_CounterSunk = new NumericMaskedTextBox<double>()
            {
                Value = diameterHead,
                Style = "ApeNumberBox",
            };

            // The countersunk panel adds head diameter and sink angle rows, starting at 20 and 15
            // from diameterHead and sinkAngle.
            Label labelSinkAngle = new Label() { Text = PromptMessages.profileTool_CounterSunk_SinkAngle, Style = "ApeBrickHeaderStyle" };
            var number_SinkAngle = new NumericMaskedTextBox<double>
            {
                Value = sinkAngle,
                Style = "ApeNumberBox",               
            };

            Label labelDepth2 = new Label() { Text = Soltavex.Ape.UI.PromptMessages.profileTool_General_Depth, Style = "ApeBrickHeaderStyle" };
            var number_Depth_CounterSunk = new NumericMaskedTextBox<double>()
            {
                Value = depth,
                Style = "ApeNumberBox",               
            };
            // Same rule as the clearance panel, applied to this panel's own depth box.
            if (throughAll)
                number_Depth_CounterSunk.Enabled = false;

            Label labelthroughAll_CounterSunk = new Label() { Text = Soltavex.Ape.UI.PromptMessages.profileTool_General_Through, Style = "ApeBrickHeaderStyle" };
            CheckBox checkBox_ThroughAll_CounterSunk = new CheckBox()
            {
                Checked = throughAll,
                Style = "ApeNumberBox",               
            };
            checkBox_ThroughAll_CounterSunk.CheckedChanged += (o, e) =>
            {
                if (checkBox_ThroughAll_CounterSunk.Checked == true)
                    number_Depth_CounterSunk.Enabled = false;
                else
                    number_Depth_CounterSunk.Enabled = true;
            };

            
            // Five rows, top to bottom: diameter, head diameter, sink angle, depth, through-all.
            layoutCountersunk.Add(labelDia_CounterSunk, 0, 0); layoutCountersunk.Add(number_Diameter_CounterSunk, 1, 0);
            layoutCountersunk.Add(labelDiaHead_CounterSunk, 0, 1); layoutCountersunk.Add(number_DiameterHead_CounterSunk, 1, 1);
            layoutCountersunk.Add(labelSinkAngle, 0, 2); layoutCountersunk.Add(number_SinkAngle, 1, 2);
            layoutCountersunk.Add(labelDepth2, 0, 3); layoutCountersunk.Add(number_Depth_CounterSunk, 1, 3);
            layoutCountersunk.Add(labelthroughAll_CounterSunk, 0, 4); layoutCountersunk.Add(checkBox_ThroughAll_CounterSunk, 1, 4);

            layoutCountersunk.SetRowScale(0, true);
            layoutCountersunk.SetRowScale(1, true);
            layoutCountersunk.SetRowScale(2, true);
            layoutCountersunk.SetRowScale(3, true);
            layoutCountersunk.SetRowScale(4, true);
            layoutCountersunk.SetColumnScale(0, true);
            layoutCountersunk.SetColumnScale(1, true);


            // Layout for stepped
            layoutStepped.Spacing = UIStyles.panel_ResponsiveRow_Spacing;
            Label labelDia_Stepped = new Label() { Text = Soltavex.Ape.UI.PromptMessages.profileTool_General_Diameter, Style = "ApeBrickHeaderStyle" };
            var number_Diameter_Stepped = new NumericMaskedTextBox<double>()
            {
                Value = diameter,
                Style = "ApeNumberBox",               
            };
            Label labelDiaHead_Stepped = new Label() { Text = Soltavex.Ape.UI.PromptMessages.profileTool_General_HeadDiameter, Style = "ApeBrickHeaderStyle" };
            var number_HeadDiameter_Stepped = new NumericMaskedTextBox<double>()
            {
                Value = diameterHead,
                Style = "ApeNumberBox",               
            };

            Label labelBoreAngle = new Label() { Text = PromptMessages.profileTool_Stepped_BoreDepth, Style = "ApeBrickHeaderStyle" };
            var number_BoreAngle = new NumericMaskedTextBox<double>()
            {
                Value = sinkAngle,
                Style = "ApeNumberBox",                
            };

            Label labelBoreDepth = new Label() { Text = PromptMessages.profileTool_General_Depth, Style = "ApeBrickHeaderStyle" };
            // This box starts at depth (80), and it is the one the stepped through-all checkbox
            // below disables.
            var number_BoreDepth = new NumericMaskedTextBox<double>
            {
                Value = depth,
                Style = "ApeNumberBox",               
            };
            if (throughAll)
                number_BoreDepth.Enabled = false;

            Label labelthroughAll_Stepped = new Label() { Text = Soltavex.Ape.UI.PromptMessages.profileTool_General_Through, Style = "ApeBrickHeaderStyle" };
            CheckBox checkBox_ThroughAll_Stepped = new CheckBox()
            {
                Checked = throughAll,
                Style = "ApeNumberBox",               
            };
            checkBox_ThroughAll_Stepped.CheckedChanged += (o, e) =>
            {
                if (checkBox_ThroughAll_Stepped.Checked == true)
                    number_BoreDepth.Enabled = false;
                else
                    number_BoreDepth.Enabled = true;
            };

            // Same five-row grid as the countersunk panel.
            layoutStepped.Add(labelDia_Stepped, 0, 0); layoutStepped.Add(number_Diameter_Stepped, 1, 0);
            layoutStepped.Add(labelDiaHead_Stepped, 0, 1); layoutStepped.Add(number_HeadDiameter_Stepped, 1, 1);
            layoutStepped.Add(labelBoreAngle, 0, 2); layoutStepped.Add(number_BoreAngle, 1, 2);
            layoutStepped.Add(labelBoreDepth, 0, 3); layoutStepped.Add(number_BoreDepth, 1, 3);
            layoutStepped.Add(labelthroughAll_Stepped, 0, 4); layoutStepped.Add(checkBox_ThroughAll_Stepped, 1, 4);

            layoutStepped.SetRowScale(0, true);
            layoutStepped.SetRowScale(1, true);
            layoutStepped.SetRowScale(2, true);
            layoutStepped.SetRowScale(3, true);
            layoutStepped.SetRowScale(4, true);
            layoutStepped.SetColumnScale(0, true); 
            layoutStepped.SetColumnScale(1, true);


            // drop down
            layoutTopRow.Padding = UIStyles.layout_ExpandedPadding;
            layoutTopRow.Spacing = UIStyles.panel_ResponsiveRow_Spacing;
            // Label in column 0 and dropdown in column 1 of the one-row header.
            layoutTopRow.Add(labelType, 0, 0);
            layoutTopRow.Add(dropType, 1, 0);
            
            layoutTopRow.SetRowScale(0, true);
            layoutTopRow.SetColumnScale(0, true);
            layoutTopRow.SetColumnScale(1, true);
            layoutTopRow.Height = 28;

            // Row 0 is filled once and never changes; only row 1 is swapped.
            masterLayout.Add(layoutTopRow, 0, 0);
            
            // At most one of these checks can match; with type at 0 the clearance panel goes in,
            // and a value outside 0 to 2 would leave row 1 empty until the dropdown changes.
            if (type == 0)
                masterLayout.Add(layoutClearance, 0, 1);

            if (type == 1)
                masterLayout.Add(layoutCountersunk, 0, 1);

            if (type == 2)
                masterLayout.Add(layoutStepped, 0, 1);

            masterLayout.SetRowScale(0, true);
            masterLayout.SetRowScale(1, true);
            masterLayout.SetColumnScale(0, true);

            // The handler closes over dropType and the three panel properties and runs on every
            // selection change after construction.
            dropType.SelectedIndexChanged += (o, e) =>
            {
                // Suspending groups the removal and the insertion below into one relayout instead
                // of two.
                masterLayout.SuspendLayout();
                // Clearing the cell first means an index outside 0 to 2, such as -1 when nothing
                // is selected, leaves row 1 empty instead of keeping the previous panel.
                masterLayout.Add(null, 0, 1);
                if (dropType.SelectedIndex == 0)
                    masterLayout.Add(layoutClearance, 0, 1);
                else if (dropType.SelectedIndex == 1)
                    masterLayout.Add(layoutCountersunk, 0, 1);
                else if (dropType.SelectedIndex == 2)
                    masterLayout.Add(layoutStepped, 0, 1);
                // Paired with SuspendLayout above; the swapped panel is laid out here.
                masterLayout.ResumeLayout();
            };

            // Content is set last, after every panel is built and the first one is placed.
            Content = masterLayout;
            // A width of -1 leaves the width to the layout, while the content height is set to
            // 280, below the dialog's 500-pixel Height.
            Content.Size = new Eto.Drawing.Size(-1, 280);
        }
    }

    /// <summary>
    /// Same dialog under a separate class and Guid; the empty constructor runs the base
    /// constructor, so every control and handler comes from apePTCommandPopups_AddHole.
    /// </summary>
    [Guid("2CBF92B1-D88E-4F98-802E-C6D3758B65E3")]
    public class apePTCommandPopups_AddRow : apePTCommandPopups_AddHole
    {
        public apePTCommandPopups_AddRow()
        {
        }
    }
}
