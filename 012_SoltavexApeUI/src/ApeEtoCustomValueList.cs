/*
 * Shows a list of strings in a drop-down whose selected index is bound two-way to an int property
 * of another object, so picking an item writes its index back to that property.
 */
using Eto.Drawing;
using Eto.Forms;
using System.Collections.Generic;
using System.Reflection;

namespace Soltavex.Ape.UI
{
    public class ApeEtoCustomValueList : ApeEtoCustomBase<int>
    {
        public ApeEtoCustomValueList(object sourceObject, PropertyInfo property, List<string> dataStore, int selectedIndex)
        {
            DropDown newTB = new DropDown();

            newTB.BackgroundColor = EtoUIProperties.TBBackgroundColor;
            newTB.TextColor = EtoUIProperties.TBTextColor;
            newTB.Height = ControlHeight;
            newTB.DataStore = dataStore;


            newTB.Bind<int>("SelectedIndex", sourceObject, property.Name, DualBindingMode.TwoWay);
            // Set after the binding is in place, so the given index also goes to the property.
            newTB.SelectedIndex = selectedIndex;
            
            Padding = new Padding(HorizontalPadding, MinPadding, 0, MinPadding);
            Content = newTB;
        }
    }
}
