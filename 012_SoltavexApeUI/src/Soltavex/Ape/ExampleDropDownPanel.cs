/*
 * Demonstrates two Eto dropdown bindings. The first is a standalone DropDown whose items and
 * selection are bound, through DataContext, to the panel's BoxList and SelectedItem. The second is
 * a GridView over four ExampleModelItem rows whose Value column is a PropertyCell. Its TypeBinding
 * returns typeof(ListItem) for every row and ExampleDropDownType.CanDisplay accepts exactly that
 * type, so each row's value is edited as a dropdown over that row's own Options. Item1 starts with
 * no choice, and Item2 to Item4 start on Option 1, Option2 and Option3.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.ComponentModel;
using Eto.Drawing;
using Eto.Forms;
using System;
using Rhino.UI;
using Soltavex.Ape;
using Soltavex.Ape.Core;
using Soltavex.Ape.UI;

namespace Soltavex.Ape
{
   /// <summary>
   /// Gives the class a fixed Type.GUID that does not change between builds.
   /// </summary>
   [System.Runtime.InteropServices.Guid("4694011B-75F2-4A09-A407-FCAA25806B55")]
   public class ExampleDropDownPanel : Panel
   {
      public ExampleDropDownPanel()
      {
         var layout = new DynamicLayout
         {
            DefaultSpacing = new Size(5, 5),
            Padding = new Padding(10)
         };

         // List of items to display in the DropDown
         BoxList = new ListItemCollection();
         // SelectedItem starts as a blank ListItem that is not one of the three entries added to
         // BoxList.
         _value = new ListItem();
         BoxList.Add(new ListItem { Text = "Value 1", Key = "1" });
         BoxList.Add(new ListItem { Text = "Value 2", Key = "2" });
         BoxList.Add(new ListItem { Text = "Value 3", Key = "3" });

         DropDown myDropdown = new DropDown();
         layout.AddSeparateRow(myDropdown);

         myDropdown.ItemTextBinding = Binding.Property((ListItem li) => li.Text);
         myDropdown.ItemKeyBinding = Binding.Property((ListItem li) => li.Key);
         // OfType<object> adapts the ListItem-typed property binding to the object type the
         // dropdown's SelectedValue expects.
         myDropdown.SelectedValueBinding.BindDataContext(Binding.Property((ExampleDropDownPanel p) => p.SelectedItem).OfType<object>());
         myDropdown.BindDataContext(c => c.DataStore, Binding.Property((ExampleDropDownPanel p) => p.BoxList).OfType<IEnumerable<object>>());

         // The DataContext bindings above resolve against whatever DataContext holds, so setting
         // it to this panel makes them read BoxList and SelectedItem.
         myDropdown.DataContext = this;

         GridItems = new ObservableCollection<ExampleModelItem>();
         GridItems.Add(new ExampleModelItem("Item1", new List<string> { "Option 1", "Option2", "Option3" }));
         // The third argument is the index of the initial choice, so 0 selects Option 1. Item1
         // omits it and gets the -1 default, which means no selection.
         GridItems.Add(new ExampleModelItem("Item2", new List<string> { "Option 1", "Option2", "Option3" }, 0));
         GridItems.Add(new ExampleModelItem("Item3", new List<string> { "Option 1", "Option2", "Option3" }, 1));
         GridItems.Add(new ExampleModelItem("Item4", new List<string> { "Option 1", "Option2", "Option3" }, 2));

         GridView gv = new GridView
         {
            BackgroundColor = Colors.WhiteSmoke
         };

         gv.Columns.Add(new GridColumn
         {
            HeaderText = "Name",
            DataCell = new TextBoxCell { Binding = Binding.Property((ExampleModelItem m) => m.Label) }
         });

         // This binding is reused below as the dropdown's item binding, so choosing an entry
         // writes that row's SelectedValue.
         IndirectBinding<ListItem> valueBinding = Binding.Property((ExampleModelItem m) => m.SelectedValue);
         var cell = new PropertyCell
         {
            TypeBinding = Binding.Property<ExampleModelItem, object>(m => typeof(ListItem)),
            Types =
                  {
                        new ExampleDropDownType
                        {
                           // Each row supplies its own Options collection as the dropdown's items.
                           ItemsBinding = Binding.Property((ExampleModelItem m) => m.Options).OfType<IEnumerable<object>>(),
                           ItemBinding = valueBinding.OfType<object>(),
                           ItemTextBinding = Binding.Property((ListItem li) => li.Text),
                           ItemKeyBinding = Binding.Property((ListItem li) => li.Key)
                        },
                  }
         };

         // Editable is set so the Value cell accepts user changes.
         var collumnLayout = new GridColumn { DataCell = cell, HeaderText = "Value", Editable = true };
         gv.Columns.Add(collumnLayout);
         gv.DataStore = GridItems;

         layout.AddSeparateRow(gv);

         Content = layout;
      }

      public ObservableCollection<ExampleModelItem> GridItems { get; }

      public ListItemCollection BoxList { get; set; }

      protected ListItem _value;
      /// <summary>
      /// Written back by the standalone dropdown's selection binding. The panel raises no change
      /// notification for this property.
      /// </summary>
      public ListItem SelectedItem
      {
         get => _value;

         set
         {

            if (value != _value)
               _value = value;
         }
      }

      public class ExampleDropDownType : PropertyCellTypeDropDown
      {
         public override string Identifier
         {
            get { return "ExampleDropDownType"; }
         }

         /// <summary>
         /// itemType is the value produced by the cell's TypeBinding. Only exactly typeof(ListItem)
         /// returns true, because == rejects subclasses and non-Type values fail the pattern.
         /// </summary>
         public override bool CanDisplay(object itemType)
         {
            //can only display if we bind ListItems to the item type
            if (itemType is not Type type)
               return false;

            if (type == typeof(ListItem))
               return true;

            return false;
         }
      }


      public class ExampleModelItem : INotifyPropertyChanged
      {

         protected string _Label;

         protected ListItem _SelectedValue;

         protected virtual void OnPropertyChanged(string propertyName = null)
         {
            var handler = PropertyChanged;
            if (handler != null)
               handler(this, new PropertyChangedEventArgs(propertyName));
         }

         public event PropertyChangedEventHandler PropertyChanged;

         /// <summary>
         /// Creates one ListItem per option string, with Text, Key and Tag all set to that string.
         /// With currentChoice = 2 and three options, the selection is the third item, "Option3".
         /// Any index other than -1 that is outside the list makes the indexer throw.
         /// </summary>
         public ExampleModelItem(string label, List<string> listOptions, int currentChoice = -1)
         {
            Label = label;
            Options = new ListItemCollection();

            foreach (string option in listOptions)
            {
               Options.Add(new ListItem() { Text = option, Key = option, Tag = option });
            }


            if (currentChoice != -1)
            {
               _SelectedValue = Options[currentChoice] as ListItem;

            }
            else
               _SelectedValue = new ListItem();
         }

         public string Label
         {
            get => _Label;
            set
            {

               if (_Label != value)
               {
                  _Label = value;
                  OnPropertyChanged(nameof(Label));
               }
            }
         }


         public ListItem SelectedValue
         {
            get => _SelectedValue;
            set
            {

               // The comparison is by reference, so only assigning a different ListItem object
               // raises the event.
               if (value != _SelectedValue)
               {
                  _SelectedValue = value;
                  OnPropertyChanged(nameof(SelectedValue));
               }
            }
         }

         public ListItemCollection Options { get; }
      }
   }
}
