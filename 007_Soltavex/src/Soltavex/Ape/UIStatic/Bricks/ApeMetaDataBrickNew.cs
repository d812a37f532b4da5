/*
 * Builds an expandable panel that shows the metadata of the object behind a selected block as an
 * editable Key/Value grid, with an entry count, add and remove buttons and a right-click menu for
 * changing an entry's data type. The constructor looks up the object, wraps it in an
 * ApeMetaDataPanelViewModel and builds the header, then the layout, then the bindings. That order
 * matters because CreateLayout creates the buttons, count label and grid that
 * UpdateControlBindings uses. Cell edits and data-type choices are passed to the view model's
 * Update methods, which write them back to the object's metadata.
 */
using ApeCommon.Data;
using ApeCommon.Data.Tables;
using ApeCommon.MetaData;
using Eto.Forms;
using Soltavex.Ape.UI;
using Soltavex.Ape.UIStatic.ViewModels;
using Soltavex.Ape.UIStatic.Widgets;
using Rhino.DocObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Input;

namespace Soltavex.Ape.UIStatic.Bricks
{
    public class ApeMetaDataBrickNew : EtoBrickBase<MetaDataTableEntry>
    {
        private EtoExpander expander;
        private GridView grid;
        /// <summary>
        /// Created in CreateLayout; UpdateControlBindings binds the Button that is each wrapper's
        /// first child.
        /// </summary>
        ApeEtoCustomButton createNew;
        ApeEtoCustomButton removeSelected;
        ApeEtoCustomLabelExpanded countLabel;

        /// <summary>
        /// Assigning a new view model replaces the DataContext and grid rows and then rebinds every
        /// control, because the existing bindings still point at the previous instance.
        /// </summary>
        public ApeMetaDataPanelViewModel VM
        {
            // Returns null when the DataContext is null or of another type.
            private get { return DataContext as ApeMetaDataPanelViewModel; }
            set
            {
                DataContext = value;
                grid.DataStore = value.InstanceMetaData;
                UpdateControlBindings();
            }
        }

        /// <summary>
        /// Hidden helper: it is bound two-way to the collection's Count and passes the value on,
        /// converted to text, to the count label.
        /// </summary>
        NumericStepper numericHelper = new NumericStepper();
        /// <summary>
        /// Hidden label that holds the selected entry's type name; the context menu reads it when
        /// it opens to decide which data-type item to check.
        /// </summary>
        Label datatypeHelper = new Label();

        /// <summary>
        /// The view model may be null when the block has no matching object; the brick then shows
        /// an empty grid and the binding calls below run against a null source.
        /// </summary>
        public ApeMetaDataBrickNew(InstanceObject selectedBlock)
        {
           // Null when the block is null or no ApeDocObject is registered for its Id.
           ApeMetaDataPanelViewModel vm = ExtractVM(selectedBlock);
            DataContext = vm;

            // Must run before GetLayout, which puts the content into the Expander created here.
            SetHeader(this);
            Control content = CreateLayout(vm);
            UpdateControlBindings();
            Content = GetBrickBorderLayout(GetLayout(this,content));
        }
        /// <summary>
        /// Attempt to build the Viewmodel from an object.
        /// </summary>
        private ApeMetaDataPanelViewModel ExtractVM(InstanceObject instance)
        {
            // With no block there is nothing to look up, so the brick gets no view model.
            if(instance == null) { return null; }
            ApeDocObject parent = ApeObjectTable.GetFromBlockId(instance.Id);
            if(parent == null){ return null; }
            return new ApeMetaDataPanelViewModel(parent);
        }



        private void SetHeader(ApeMetaDataBrickNew brick)
        {
            // The second argument of the expander constructor is passed as true.
            brick.Expander = new ApeEtoCustomExpander(UIGeneralAssemblyMethods.GetLabelHeader(PromptMessages.etoMetaData), true);
            // Keeps the expander's open state and the brick's IsBrickExpanded in step in both
            // directions.
            brick.Expander.Bind<bool>("Value", brick, "IsBrickExpanded", DualBindingMode.TwoWay);
        }
        private Control GetLayout(ApeMetaDataBrickNew brick, Control metadataBrickLayout)
        {
            StackLayout stackLayout = new StackLayout { Orientation = Orientation.Vertical, HorizontalContentAlignment = HorizontalAlignment.Stretch };
            stackLayout.Items.Add(metadataBrickLayout);
            brick.Expander.EtoExpander.Content = stackLayout;
            return brick.Expander;
        }

        private void UpdateControlBindings()
        {
            // Clearing first stops repeated calls from the VM setter from keeping bindings to an
            // earlier view model.
            createNew.Bindings.Clear();
            removeSelected.Bindings.Clear();
            grid.Bindings.Clear();
            grid.Bind(e => e.DataContext, VM, vm => vm.InstanceMetaData, DualBindingMode.OneWay);
            // Two-way, so a row clicked in the grid becomes VM.SelectedEntry, which in turn
            // updates CanRemoveEntry and SelectedEntryDataType.
            grid.SelectedItemBinding.Bind(VM, vm => vm.SelectedEntry, DualBindingMode.TwoWay);
            ((Button)createNew.Children.ToList()[0]).Bind(b => b.Command, VM, vm => vm.AddEntryCommand, DualBindingMode.OneWay);
            ((Button)removeSelected.Children.ToList()[0]).Bind(b => b.Command, VM, vm => vm.RemoveEntryCommand, DualBindingMode.OneWay);
            // The remove button is enabled only when an editable entry is selected.
            removeSelected.Children.ToList()[0].Bind(b => b.Enabled, VM, vm => vm.CanRemoveEntry, DualBindingMode.OneWay);
            // Bound through a property path string rather than a lambda.
            numericHelper.ValueBinding.Bind(VM, "InstanceMetaData.Count", DualBindingMode.TwoWay);
            // Shows the count as text, e.g. a value of 3 becomes "Count: 3"; no conversion back is
            // supplied.
            numericHelper.ValueBinding.Convert(v => $"Count: {v}", null).Bind((Label)countLabel.Content, l => l.Text, DualBindingMode.TwoWay);
            datatypeHelper.TextBinding.Bind(VM,vm => vm.SelectedEntryDataType, DualBindingMode.TwoWay);
            // The menu is rebuilt on each call so that its items bind to the current view model.
            grid.ContextMenu = CreateContextMenu();
        }

        private Control CreateLayout(ApeMetaDataPanelViewModel viewmodel)
        {
            //Enclosing table
            TableLayout layout = new TableLayout();

            //Buttons
            createNew = new ApeEtoCustomButton(PromptMessages.brickMetaDataAdd);
            removeSelected = new ApeEtoCustomButton(PromptMessages.brickMetaDataRemove);

            //Count label
            countLabel = new ApeEtoCustomLabelExpanded($"Count: {viewmodel?.InstanceMetaData.Count() ?? 0}");
            // Takes the wrapper's first child and assumes it is the Button.
            var createButton = createNew.Children.ToList()[0] as Button;
            // Null when there is no view model, which leaves the grid with no rows.
            var entries = viewmodel?.InstanceMetaData;
            // Every click closes the expander and opens it again; this runs alongside the bound
            // AddEntryCommand.
            createButton.Click += ((object o, EventArgs e) => { Expander.EtoExpander.Expanded = false; Expander.EtoExpander.Expanded = true; });

            // Two equally scaled columns, so each button takes half the width.
            TableLayout buttonLayout = new TableLayout(2, 1);
            buttonLayout.Add(createNew, 0, 0);
            buttonLayout.Add(removeSelected, 1, 0);
            buttonLayout.SetColumnScale(0, true);
            buttonLayout.SetColumnScale(1, true);
            buttonLayout.SetRowScale(0, true);


            TableLayout countLayout = new TableLayout(2, 1);
            countLayout.Add(countLabel, 0, 0);
            // The empty label fills the right column, so the count label takes only the left half.
            countLayout.Add(new Label(), 1, 0);
            countLayout.SetColumnScale(0, true);
            countLayout.SetColumnScale(1, true);
            countLayout.SetRowScale(0, true);

            TableLayout gridLayout = new TableLayout();
            // PopulateGridView also assigns the grid field as a side effect.
            gridLayout.Rows.Add(PopulateGridView(entries));
            gridLayout.Padding = new Eto.Drawing.Padding(EtoUIProperties.RowCellHorizontalPadding, EtoUIProperties.MinPadding, 0, EtoUIProperties.MinPadding);
            // A style with a null name applies to every GridView in this layout.
            gridLayout.Styles.Add<GridView>(null, grid =>
            {
                grid.BackgroundColor = Eto.Drawing.Color.FromArgb(236, 238, 242, 255);
                grid.GridLines = GridLines.Horizontal;
                grid.Border = BorderType.Line;
            });


            // Top to bottom: the count, then the grid, then the buttons.
            layout.Rows.Add(countLayout);
            layout.Rows.Add(gridLayout);
            layout.Rows.Add(buttonLayout);

            return layout;
        }

        private GridView PopulateGridView(IEnumerable<MetaDataTableEntry> entries)
        {
            grid = new GridView();
            // The key column uses the same widget type as the value column, set to show the key.
            ApeMetaDataTableCellWidget KeyCell = new ApeMetaDataTableCellWidget(displayKeyAsContent: true);
            KeyCell.KeyChanged += KeyCell_KeyChanged;
            ApeMetaDataTableCellWidget ValueCell = new ApeMetaDataTableCellWidget();
            ValueCell.ValueChanged += ValueCell_ValueChanged;
            // Columns neither resize nor size themselves; their widths are set in the LoadComplete
            // and SizeChanged handlers.
            var keyCol = new GridColumn { HeaderText = "Key", Editable = true, AutoSize = false, Resizable = false, Sortable = false, DataCell = KeyCell };
            var valueCol = new GridColumn { HeaderText = "Value", Editable = true,  AutoSize = false, Resizable = false, Sortable = false, DataCell = ValueCell };
            grid.Columns.Add(keyCol);
            grid.Columns.Add(valueCol);
            grid.DataStore = entries;
            grid.AllowColumnReordering = false;
            grid.RowHeight = 20;
            grid.LoadComplete += GridView_LoadComplete;
            return grid;
        }

        private ContextMenu CreateContextMenu()
        {

            ContextMenu contextMenu = new ContextMenu();

            // The command is taken once, when the menu is built, and is null when there is no view
            // model.
            ButtonMenuItem remove = new ButtonMenuItem { Text = "Remove", Command = VM?.RemoveEntryCommand };
            remove.Bind(item => item.Enabled, VM, vm => vm.CanRemoveEntry, DualBindingMode.OneWay);

            contextMenu.Items.Add(remove);

            // Finds the "Datatype" submenu, creating it if it does not exist.
            var datatypes = contextMenu.Items.GetSubmenu("Datatype", 0, true, true);
            // Enabled under the same rule as Remove: only for a selected, editable entry.
            datatypes.Bind(item => item.Enabled, VM, vm => vm.CanRemoveEntry, DualBindingMode.OneWay);
            // A shared controller puts every data-type item into one radio group; the controller
            // itself is never added to the menu.
            RadioMenuItem controller = new RadioMenuItem();

            contextMenu.Opening += (object o, EventArgs e) =>
            {
                // The items are rebuilt on each opening so that the check mark follows the current
                // selection.
                datatypes.Items.Clear();
                foreach (var datatype in Enum.GetNames(typeof(MetaDataType)))
                {
                    RadioMenuItem radioMenuItem = new RadioMenuItem(controller);
                    radioMenuItem.Text = datatype;
                    // A case-insensitive substring test: a type text such as "System.String"
                    // checks any enum name contained in it.
                    radioMenuItem.Checked = (datatypeHelper.Text.ToLower().Contains(datatype.ToLower()));
                    // The handler is attached after Checked is set, so the initial check mark does
                    // not start a type change.
                    radioMenuItem.CheckedChanged += Radio_CheckedChanged;
                    datatypes.Items.Add(radioMenuItem);
                }
            };
            return contextMenu;
        }

        private void Radio_CheckedChanged(object sender, EventArgs e)
        {
            RadioMenuItem radio = sender as RadioMenuItem;
            if (radio == null) { return; }
            // When the group switches, the item that loses its check also fires; only the newly
            // checked item is acted on.
            if (!radio.Checked) { return; }
            // Item texts come from Enum.GetNames, so parsing them back gives the chosen member.
            MetaDataType datatype = (MetaDataType)Enum.Parse(typeof(MetaDataType), radio.Text);
            MetaDataTableEntry entry = VM.SelectedEntry;
            // The grid is repainted only when the view model reports that the type really changed.
            if (VM.UpdateEntryDataType(entry, datatype))
                grid.Invalidate();
        }

        private void ValueCell_ValueChanged(object sender, ValueChangedEventArgs e)
        {
            if(!(sender is ApeMetaDataTableCellWidget widget))
            { return; }
            // The event arguments carry the edited entry and its new value.
            VM.UpdateEntryValue(e.Entry, e.Value);
        }

        private void KeyCell_KeyChanged(object sender, KeyChangedEventArgs e)
        {
            if (!(sender is ApeMetaDataTableCellWidget widget))
            { return; }
            // By now the entry's Key already holds the new text, so the old key is sent; the view
            // model restores it if the rename is refused.
            VM.UpdateEntryKey(e.Entry, e.OldKey);
        }

        private void GridView_LoadComplete(object sender, EventArgs e)
        {
            // Extra code snip to manually define Columnwidths, Eto appears to not place them block properly unless a Resize event is triggered

            var resizedGrid = sender as GridView;
            if (resizedGrid == null) { return; }
            resizedGrid.SuspendLayout();
            // Each column gets half the width less one, e.g. a 400-wide grid gives two 199-wide
            // columns.
            var gridWidth = (resizedGrid.Size.Width / 2) - 1;
            resizedGrid.Columns[0].Width = gridWidth;
            resizedGrid.Columns[1].Width = gridWidth;
            resizedGrid.ResumeLayout();
            // This runs only once; after that, resizes are handled by GridView_SizeChanged.
            resizedGrid.LoadComplete -= GridView_LoadComplete;
            resizedGrid.SizeChanged += GridView_SizeChanged;
        }

        private void GridView_SizeChanged(object sender, EventArgs e)
        {
            if (!Loaded) { return; }
            var resizedGrid = sender as GridView;
            if (resizedGrid == null) { return; }
            // Grids wider than 800 keep their current column widths.
            if (resizedGrid.Width > 800) { return; }
            resizedGrid.SuspendLayout();
            // Half the width less five, e.g. 600 wide gives two 295-wide columns.
            var gridWidth = (resizedGrid.Size.Width / 2) - 5;
            resizedGrid.Columns[0].Width = gridWidth;
            resizedGrid.Columns[1].Width = gridWidth;
            resizedGrid.ResumeLayout();
        }
    }
}
