/*
 * Shows one path string from a PathPickerBinder as a header button plus an editable text box that
 * appears when the brick is expanded. The path changes when Enter is pressed in the box, or
 * through a Windows Forms folder or file dialog chosen by Binder.IsDirectory. Either way Value
 * becomes a one-item list. A "Value" handler copies that list into the binder, refreshes
 * definitions through ApeDefinitionTable.Modify, and then reads the binder back into Value and the
 * text box.
 */
using ApeCommon.Adapters;
using ApeCommon.Data.Tables;
using Eto.Drawing;
using Eto.Forms;
using Soltavex.Ape.RhinoUtils;
using Rhino;
using Rhino.DocObjects;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System;
using Eto.Forms.ThemedControls;
using Soltavex.Ape.Core.Elements.UIAdapters;
namespace Soltavex.Ape.UI
{
    /// <summary>
    /// File Path Owl and Brick.
    /// </summary>
    public class EtoFilePathBrick : EtoBrickBase<List<string>>
    {
        // File Dialog Objects
        private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog1;
        private System.Windows.Forms.OpenFileDialog openFileDialog;

        private ApeEtoCustomTextBoxHeader pathTextBox;

        public PathPickerBinder Binder
        {
            // Null when BinderIndex is out of range or the adapter or its binders are null;
            // otherwise the indexed binder cast to PathPickerBinder.
            get { return !(BinderIndex < this.Adapter?.ControlBinders?.Count) ? null! : this.Adapter?.ControlBinders[BinderIndex] as PathPickerBinder; }
        }
        public EtoFilePathBrick(IUIAdapter uiAdapter, int BinderIndex)
        {
            this.Adapter = uiAdapter;
            this.BinderIndex = BinderIndex;
            // Binder.Value must hold at least one entry, because the text box reads element [0].
            Value = Binder.Value;
            // SetHeader creates Expander and binds it to IsBrickExpanded before GetLayout adds it
            // to the layout and reads that state.
            this.SetHeader();

            this.pathTextBox = new ApeEtoCustomTextBoxHeader(Binder.Value[0]);
            pathTextBox.LostFocus += delegate (object? o, EventArgs e)
            {
                List<string> newVal = new List<string>();
                newVal.Add(pathTextBox.Value);
            };
            pathTextBox.KeyDown += delegate (object? o, KeyEventArgs e)
            {
                // Pressing Enter turns the typed text into a new one-item Value, which fires the
                // Value handler.
                if (e.Key == Keys.Enter)
                {
                    List<string> newVal = new List<string>();
                    Value = new List<string> { pathTextBox.Value };
                }
            };

            string btnPathText;
            if (Binder.IsDirectory)
            {
                btnPathText = PromptMessages.etoPathFolder;
            }
            else
            {
                btnPathText = PromptMessages.etoPathFile;
            }
            HeaderButton = new ApeEtoCustomButton(btnPathText);
            // Enables button to be "clicked" to open a dialog windows for the user to browse to a target directory or file.
            HeaderButton.Children.ToList()[0].MouseDown += delegate (object? sender, MouseEventArgs e)
            {
                // A cancelled dialog leaves Value and the text box unchanged. When a path is
                // picked, setting Value fires the handler, which already updates the text box
                // through RefreshProperties before the next line sets it to the same path.
                if (Binder.IsDirectory)
                {
                    this.folderBrowserDialog1 = new System.Windows.Forms.FolderBrowserDialog();
                    if (this.folderBrowserDialog1.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        var newPath = this.folderBrowserDialog1.SelectedPath;
                        this.Value = new List<string> { newPath };
                        this.pathTextBox.Value = newPath;
                    }
                }
                else
                {
                    openFileDialog = new System.Windows.Forms.OpenFileDialog();
                    openFileDialog.Title = PromptMessages.etoPathBrowse;
                    if (this.openFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        var newPath = this.openFileDialog.FileName;
                        this.Value = new List<string> { newPath };
                        this.pathTextBox.Value = newPath;
                    }
                }
            };
            this.Content = GetBrickBorderLayout(GetLayout());
            PropertyChanged += delegate (object? o, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == "Value")
                {
                    // A reference comparison: RefreshProperties sets Value to Binder.Value, which
                    // re-enters this handler, and this early return ends that loop.
                    if (Binder.Value == this.Value)
                    {
                        return;
                    }
                    Binder.Value = this.Value;
                    Binder.Expanded = IsBrickExpanded;
                    IRhinoUIAdapter rhinoAdapter = (IRhinoUIAdapter)this.Adapter;
                    ApeDefinitionTable.Modify(Adapter, rhinoAdapter.UpdateAllInstances, true);
                    RefreshProperties();
                    RhinoDoc.ActiveDoc.Views.Redraw();
                }
            };
        }
        public void RefreshProperties()
        {
            Value = Binder.Value;
            this.pathTextBox.Value = Binder.Value[0];
        }
        private Control GetLayout()
        {
            // Row 0 holds the expander and the header button side by side. Row 1 holds the path
            // box while expanded and is empty otherwise.
            TableLayout thisLayout = new TableLayout(1, 2);
            TableLayout owlLayout = new TableLayout(2, 1);
            owlLayout.Add(Expander, new Eto.Drawing.Point(0, 0));
            owlLayout.Add(HeaderButton, new Eto.Drawing.Point(1, 0));
            owlLayout.SetColumnScale(0, true);
            owlLayout.SetColumnScale(1, true);
            owlLayout.SetRowScale(0, true);

            StackLayout owl = new StackLayout();
            owl.Orientation = Orientation.Vertical;
            owl.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            owl.Items.Add(owlLayout);


            StackLayout expandedContainer = new StackLayout();
            expandedContainer.Orientation = Orientation.Vertical;
            expandedContainer.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            expandedContainer.Items.Add(pathTextBox);

            thisLayout.Add(owl, new Point(0, 0));
            thisLayout.Add(null, new Point(0, 1));
            thisLayout.SetColumnScale(0, true);
            thisLayout.SetRowScale(0, true);
            thisLayout.SetRowScale(1, false);

            // Applies the starting expansion state; later changes are handled by the expander
            // listener below.
            if (this.IsBrickExpanded)
            {
                thisLayout.Add(expandedContainer, 0, 1, true, false);
                thisLayout.SetRowScale(1, true);
            }
            Expander.PropertyChanged += delegate (object? o, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == "Value")
                {
                    // Adding a control or null at cell (0,1) replaces that cell's content, and the
                    // row scale is switched with it so a collapsed row takes no extra height.
                    if (IsBrickExpanded)
                    {
                        // Suspend layout before making changes
                        thisLayout.SuspendLayout();

                        // Update the layout
                        thisLayout.Add(expandedContainer, new Point(0, 1));
                        thisLayout.SetRowScale(1, true);

                        // Resume layout after making changes
                        thisLayout.ResumeLayout();
                    }
                    if (!IsBrickExpanded)
                    {
                        // Suspend layout before making changes
                        thisLayout.SuspendLayout();

                        // Update the layout
                        thisLayout.Add(null, new Point(0, 1));
                        thisLayout.SetRowScale(1, false);

                        // Resume layout after making changes
                        thisLayout.ResumeLayout();
                    }
                }
            };
            return thisLayout;
        }
        private void SetHeader()
        {
            Expander = new ApeEtoCustomExpander(UIGeneralAssemblyMethods.GetLabelHeader(Binder.Name), Binder.Expanded);
            // The binding keeps IsBrickExpanded in step with the expander, and both the layout
            // handler and the Value handler read that property.
            Expander.Bind<bool>("Value", this, "IsBrickExpanded");
        }
    }
}
