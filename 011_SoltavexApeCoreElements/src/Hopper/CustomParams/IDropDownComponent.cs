/*
 * Contract for a dropdown control that lists its values, reports and changes the selection by
 * index, and gives its name and category.
 */
using System.Collections.Generic;

namespace Soltavex.Ape.Core.Elements.Hopper.CustomParams
{
    public interface IDropDownComponent
    {
        List<object> GetDropdownValues();
        int GetCurrentIndex();
        object GetCurrentValue();
        string GetControlName();
        string GetControlCategory();
        void SelectItem(int index);
    }
}
