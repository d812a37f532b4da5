/*
 * Shows a dialog listing an ApeDocObject's instance metadata in a read-only key and value grid.
 * The constructor wraps the object in the metadata view model and sets it as DataContext. It reads
 * that view model back to get the InstanceMetaData entries, then places the grid inside a titled
 * group.
 */
using Eto.Forms;
using System.Collections.Generic;

namespace Soltavex.Ape.UIStatic.Views
{
    public class ApeMetaDataPopUp : Dialog
    {
        public ApeMetaDataPopUp(ApeCommon.Data.ApeDocObject apeObject)
        {
            DataContext = new ViewModels.ApeMetaDataPanelViewModel(apeObject);

            Title = "Ape MetaData";
            Padding = 5;

            DynamicLayout layout = new DynamicLayout();
            

            // The 'as' cast gets back the view model assigned two lines earlier, so it is not null
            // here.
            ViewModels.ApeMetaDataPanelViewModel viewModel = DataContext as ViewModels.ApeMetaDataPanelViewModel;

            GridView view = PopulateGridView(viewModel.InstanceMetaData);

            DynamicGroup instanceGroup = new DynamicGroup { Title = "Instance MetaData" };
            instanceGroup.Add(view);

            layout.Add(instanceGroup.Create(layout));

            // The trailing null adds an empty row below the group.
            layout.Add(null);

            Content = layout;
        }

        /// <summary>
        /// Builds a grid with two non-editable text columns bound to each entry's Key and Value.
        /// The given entries become the data store as they are, so the rows follow the order of the
        /// sequence.
        /// </summary>
        private GridView PopulateGridView(IEnumerable<ViewModels.MetaDataTableEntry> entries)
        {
            GridView dataGridView = new GridView();

            dataGridView.Columns.Add(new GridColumn
            {
                HeaderText = "Key",
                Editable = false,
                DataCell = new TextBoxCell { Binding = Binding.Property<ViewModels.MetaDataTableEntry, string>(te => te.Key) }
            });

            dataGridView.Columns.Add(new GridColumn
            {
                HeaderText = "Value",
                Editable = false,
                DataCell = new TextBoxCell { Binding = Binding.Property<ViewModels.MetaDataTableEntry, string>(te => te.Value) }
            });

            dataGridView.DataStore = entries;

            return dataGridView;
        }
    }
}
