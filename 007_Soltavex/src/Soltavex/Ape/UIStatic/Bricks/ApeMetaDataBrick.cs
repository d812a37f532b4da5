/*
 * Builds an expandable panel showing an instance's metadata as a two-column key/value grid, with
 * add and remove buttons and a count label. The constructor looks up a view model for the selected
 * block, and when one exists UpdateControlBindings wires the grid, buttons and two hidden helper
 * controls to it. Cell edits and the context menu's data type radio items are forwarded to the
 * view model's update methods. Column widths are split evenly when the grid first loads and again
 * on resize.
 */
using ApeCommon.Data;
using ApeCommon.MetaData;
using Eto.Drawing;
using Eto.Forms;
using Soltavex.Ape.RhinoUtils;
using Soltavex.Ape.UI;
using Soltavex.Ape.UIStatic.ViewModels;
using Soltavex.Ape.UIStatic.Widgets;
using Rhino.DocObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;


namespace Soltavex.Ape.UIStatic.Bricks
{
    public class ApeMetaDataBrick : EtoBrickBase<InstanceObject>
    {

        #region VIEWMODEL CONTROL
        /// <summary>
        /// Setting VM replaces the data context, points the grid at the new metadata collection and
        /// rebinds all controls; the value must not be null because InstanceMetaData is read from
        /// it directly. The private getter returns null when the data context is some other type.
        /// </summary>
        public ApeMetaDataPanelViewModel VM
        {
            private get
            {
                return DataContext as ApeMetaDataPanelViewModel;
            }
            set
            {
                DataContext = value;
                grid.DataStore = value.InstanceMetaData;
                UpdateControlBindings();
            }
        }

        /// <summary>
        /// Returns null when there is no instance or the block id has no ApeDocObject, which the
        /// constructor then treats as an empty brick.
        /// </summary>
        ApeMetaDataPanelViewModel ExtractVM(InstanceObject instance)
        {
            if (instance == null) return null;
            ApeDocObject apedoc = ApeCommon.Data.Tables.ApeObjectTable.GetFromBlockId(instance.Id);
            if (apedoc == null) return null;

            return new ApeMetaDataPanelViewModel(apedoc);
        }
        #endregion

        #region ETO CONTROLS
        private EtoExpander expander;
        private GridView grid; //main control
        private Button createNew;
        private Button removeSelected;
        private Label countLabel;
        #endregion

        #region Hack binding fixes
        /// <summary>
        /// These controls are not placed in the layout; they only carry bindings, one turning the
        /// collection count into the count label text, the other exposing the selected entry's data
        /// type to the context menu.
        /// </summary>
        NumericStepper numericHelper = new NumericStepper();
        Label datatypeHelper = new Label();
        #endregion

        #region initalization
        /// <summary>
        /// CreateLayout must run before UpdateControlBindings, because the bindings target the
        /// buttons and grid it creates.
        /// </summary>
        public ApeMetaDataBrick(InstanceObject selectedBlock)
        {
            // ExtractVM may find no view model; the brick then starts empty until VM is set.
            var vm = ExtractVM(selectedBlock);
            DataContext = vm;

            Label lbl = new Label() { Text = "MetaData", Style = "ApeLabel" };
            // The null-conditional chain falls back to 0 without a view model; with three entries
            // the label reads "Count: 3".
            countLabel = new Label()
            {
                Text = $"Count: {vm?.InstanceMetaData.Count() ?? 0}",
                TextAlignment = TextAlignment.Right
            };

            TableLayout responsiveHeader = UIGeneralAssemblyMethods.GetResponsiveHeader(lbl, countLabel); //contains expander button

            this.expander = new EtoExpander(responsiveHeader, CreateLayout(vm?.InstanceMetaData));


            // Bindings are skipped without a view model because the context menu built there reads
            // VM commands directly.
            if (vm != null) UpdateControlBindings();
            this.Content = expander;
        }

        /// <summary>
        /// Existing bindings on the buttons and grid are cleared first, so setting VM again
        /// replaces the old view model's bindings instead of stacking them; a fresh context menu is
        /// built each time.
        /// </summary>
        void UpdateControlBindings()
        {
            createNew.Bindings.Clear();
            removeSelected.Bindings.Clear();
            grid.Bindings.Clear();

            grid.Bind(g => g.DataContext, VM, m => m.InstanceMetaData, DualBindingMode.OneWay);
            // Selection flows both ways, so the view model's SelectedEntry always follows the row
            // picked in the grid and the reverse.
            grid.SelectedItemBinding.Bind(VM, m => m.SelectedEntry, DualBindingMode.TwoWay);
            createNew.Bind(b => b.Command, VM, vm => vm.AddEntryCommand, DualBindingMode.OneWay);
            removeSelected.Bind(b => b.Command, VM, vm => vm.RemoveEntryCommand, DualBindingMode.OneWay);
            removeSelected.Bind(b => b.Enabled, VM, vm => vm.CanRemoveEntry, DualBindingMode.OneWay);

            //binding to update count label without touching the collection
            numericHelper.ValueBinding.Bind(VM, "InstanceMetaData.Count", DualBindingMode.TwoWay);
            // A count of 2 on the helper becomes the label text "Count: 2"; no back conversion is
            // supplied.
            numericHelper.ValueBinding.Convert(
                v => $"Count: {v}",
                null)
                .Bind(countLabel, c => c.Text, DualBindingMode.TwoWay);
            //ensures selected entry does not matter
            datatypeHelper.TextBinding.Bind(VM, m => m.SelectedEntryDataType, DualBindingMode.TwoWay);

            grid.ContextMenu = CreateContextMenu();
        }
        #endregion

        #region gridview related

        //Layout
        Control CreateLayout(IEnumerable<MetaDataTableEntry> entries)
        {
            // Produces a button row holding the remove and add buttons, then the grid below it.
            TableLayout layout = new TableLayout()
            {
                Padding = UIStyles.layout_ExpandedPadding,
            };

            createNew = UIGeneralAssemblyMethods.
                GetButton(PromptMessages.brickMetaDataAdd);
            removeSelected = UIGeneralAssemblyMethods.
                GetButton(PromptMessages.brickMetaDataRemove);

            createNew.Click += (o, e) =>
            {
            };

            TableLayout row = UIGeneralAssemblyMethods.GetResponsiveRowMetaData(
                removeSelected, null, null, createNew);
            row.Padding = 0;

            layout.Rows.Add(row);
            layout.Rows.Add(PopulateGridView(entries));

            return layout;
        }

        /// <summary>
        /// Replaces the grid field with a new instance, so it must run before anything binds to
        /// grid. The key cell is built with true and reports KeyChanged, the value cell reports
        /// ValueChanged.
        /// </summary>
        GridView PopulateGridView(IEnumerable<MetaDataTableEntry> entries)
        {
            this.grid = new GridView();

            ApeMetaDataTableCellWidget keyCell = new ApeMetaDataTableCellWidget(true);
            keyCell.KeyChanged += KeyCell_KeyChanged;
            ApeMetaDataTableCellWidget valueCell = new ApeMetaDataTableCellWidget();
            valueCell.ValueChanged += ValueCell_ValueChanged;

            GridColumn columnKey = new GridColumn()
            {
                HeaderText = "Key",
                Editable = true,
                AutoSize = false,
                Resizable = false,
                Sortable = false,
                DataCell = keyCell,
            };

            GridColumn columnValue = new GridColumn()
            {
                HeaderText = "Value",
                Editable = true,
                AutoSize = false,
                Resizable = false,
                Sortable = false,
                DataCell = valueCell
            };


            grid.Columns.Add(columnKey);
            grid.Columns.Add(columnValue);
            grid.DataStore = entries;
            grid.AllowColumnReordering = false;

            // Column widths are set only once the grid has a real size.
            grid.LoadComplete += GridView_LoadComplete;

            return grid;
        }

        /// <summary>
        /// Reads VM directly, so it needs a non-null view model.
        /// </summary>
        ContextMenu CreateContextMenu()
        {
            var contextMenu = new ContextMenu();

            ButtonMenuItem removeMenuItem = new ButtonMenuItem()
            {
                Text = "Remove",
                Command = VM.RemoveEntryCommand,
            };
            removeMenuItem.Bind(m => m.Enabled, VM, vm => vm.CanRemoveEntry, DualBindingMode.OneWay);
            contextMenu.Items.Add(removeMenuItem);

            ButtonMenuItem subMenu = contextMenu.Items.GetSubmenu("Datatype");
            subMenu.Bind(m => m.Enabled, VM, vm => vm.CanRemoveEntry, DualBindingMode.OneWay);

            // One shared controller groups all radio items, so checking one unchecks the others.
            var controller = new RadioMenuItem();
            // The Datatype submenu is rebuilt each time the menu opens, so the checked item
            // reflects the currently selected entry's data type.
            contextMenu.Opening += (o, e) =>
            {
                subMenu.Items.Clear();
                var names = Enum.GetNames(typeof(MetaDataType));
                // An item is checked when its lowercase name appears anywhere in the lowercase
                // data type text.
                var text = datatypeHelper.Text.ToLower();
                foreach (var n in names)
                {
                    var radio = new RadioMenuItem(controller)
                    {
                        Text = n,
                        Checked = text.Contains(n.ToLower()), //ignore case
                    };
                    radio.CheckedChanged += Radio_CheckedChanged;
                    subMenu.Items.Add(radio);
                }
            };

            return contextMenu;
        }
        #endregion

        #region event handling
        /// <summary>
        /// Events where the item is not checked are ignored; the checked item's text is parsed back
        /// into a MetaDataType, and the grid is redrawn only when the view model reports the change
        /// took effect.
        /// </summary>
        private void Radio_CheckedChanged(object sender, EventArgs e)
        {
            var sndr = sender as RadioMenuItem;
            if (sndr is null || !sndr.Checked) return;
            var newType = (MetaDataType)Enum.Parse(typeof(MetaDataType), sndr.Text);
            var entry = VM.SelectedEntry;
            if (VM.UpdateEntryDataType(entry, newType))
                grid.Invalidate();
        }

        /// <summary>
        /// Forwards the edited entry and value to the view model; events from other senders are
        /// ignored.
        /// </summary>
        private void ValueCell_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            if (!(sender is ApeMetaDataTableCellWidget)) return;
            VM.UpdateEntryValue(e.Entry, e.Value);
        }

        /// <summary>
        /// Same pattern for key edits, passing the entry and the event's OldKey.
        /// </summary>
        private void KeyCell_KeyChanged(object sender, KeyChangedEventArgs e)
        {
            if (!(sender is ApeMetaDataTableCellWidget)) return;
            VM.UpdateEntryKey(e.Entry, e.OldKey);
        }

        /// <summary>
        /// Runs once: each column gets half the width minus one, then the handler unsubscribes and
        /// starts listening to size changes, so resize handling begins only after the first layout.
        /// Example: a 401-pixel grid gives 199-pixel columns.
        /// </summary>
        void GridView_LoadComplete(object sender, EventArgs e)
        {
            var s = sender as GridView;
            if (s is null) return;
            s.SuspendLayout();
            var size = (s.Size.Width / 2) - 1; //odd width does not calc correct in eto?
            s.Columns[0].Width = size;
            s.Columns[1].Width = size;
            s.ResumeLayout();
            s.LoadComplete -= GridView_LoadComplete;
            s.SizeChanged += GridView_SizeChanged;
        }

        /// <summary>
        /// Resizes only while loaded, expanded and at most 800 pixels wide; wider grids keep their
        /// previous column widths. Example: a 500-pixel grid gives two 245-pixel columns.
        /// </summary>
        void GridView_SizeChanged(object sender, EventArgs e)
        {
            if (!this.Loaded) return;
            var s = sender as GridView;
            if (s is null) return;
            if (!expander.IsExpanded) return;
            if (s.Width > 800) return;
            s.SuspendLayout();
            var size = (s.Size.Width / 2) - 5;
            s.Columns[0].Width = size;
            s.Columns[1].Width = size;
            s.ResumeLayout();
        }

        #endregion
    }
}
