// Stands in for how Eto's platforms show a grid column of CustomCell: each row's cell is the control the cell's code
// creates for that row (made and loaded once per row item, as a platform does when the row comes into view); a cell's text
// is what its control shows; editing the cell double-clicks the control there, as a person starts editing a cell,
// and types the value into the first control in it that takes one.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Eto.Drawing;
using Eto.Forms;

namespace EtoText
{
    public static partial class TextUi
    {
        static readonly ConditionalWeakTable<object, Dictionary<CustomCell, Control>> CellControls = new ConditionalWeakTable<object, Dictionary<CustomCell, Control>>();

        static Control CellControl(CustomCell cell, Grid grid, int row, int column, object item)
        {
            var controls = CellControls.GetOrCreateValue(item);
            if (!controls.TryGetValue(cell, out var control))
            {
                var args = new CellEventArgs(grid, cell, row, column, item, CellStates.None, null);
                control = (Control)typeof(CustomCell).GetMethod("OnCreateCell", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(cell, new object[] { args });
                if (control != null)
                {
                    control.DataContext = item;
                    foreach (var step in new[] { "OnPreLoad", "OnLoad", "OnLoadComplete" })
                        Events.Raise(control, step, EventArgs.Empty);
                }
                controls[cell] = control;
            }
            return control;
        }

        static string CustomCellText(CustomCell cell, Grid grid, int row, int column, object item)
        {
            var rows = new List<Row>();
            Walk(CellControl(cell, grid, row, column, item), rows);
            return string.Join(" ", rows.Select(r => r.Text));
        }

        static void EditCustomCell(Control control, string value)
        {
            var under = control;
            while (under is Container container && container.VisualControls.FirstOrDefault() is Control first)
                under = first;
            if (under != null)
                Events.Raise(under, "OnMouseDoubleClick", new MouseEventArgs(MouseButtons.Primary, Keys.None, PointF.Empty));
            var rows = new List<Row>();
            Walk(control, rows);
            var target = rows.Select(r => r.Control).FirstOrDefault(c => c != null && !(c is Label));
            if (target == null)
                Output.WriteLine("? the cell takes no value");
            else
                SetValue(target, value);
        }
    }
}
