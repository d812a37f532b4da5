using Eto.Forms;

namespace AdaptiveProfiles.UI
{
    /// <summary>
    /// Places a control in a table by column and row with a column and row span, as the profile
    /// section dialog lays out its rows. Eto's tables have no spans: the table grows to hold the
    /// cell and the control takes that one cell.
    /// </summary>
    internal static class TableLayoutExtensions
    {
        public static void Add(this TableLayout layout, Control control, int x, int y, int width, int height)
        {
            while (layout.Rows.Count <= y)
                layout.Rows.Add(new TableRow());
            var row = layout.Rows[y];
            while (row.Cells.Count <= x)
                row.Cells.Add(new TableCell());
            row.Cells[x].Control = control;
        }
    }
}
