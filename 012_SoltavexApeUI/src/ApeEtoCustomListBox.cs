using Eto.Drawing;
using Eto.Forms;
using System.Collections.Generic;

namespace Soltavex.Ape.UI
{
    public class ApeEtoCustomListBox : ApeEtoCustomBase<List<string>>
    {
        public ApeEtoCustomListBox(List<string> datastore)
        {
            ListBox newCheck = new ListBox();

            // Value holds the items, and the binding below puts them in the DataStore.
            Value = datastore;

            // The list is sized to four control rows tall.
            newCheck.Height = ControlHeight * 4;
            // The binding is one-way, so Value feeds the DataStore and edits in the list never
            // flow back.
            newCheck.Bind<List<string>>("DataStore", this, "Value", DualBindingMode.OneWay);

            Padding = new Padding(HorizontalPadding, MinPadding, 0, MinPadding);
            Content = newCheck;
        }
    }
}
