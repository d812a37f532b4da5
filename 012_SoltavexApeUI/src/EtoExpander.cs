/*
 * Lays out a header and an optional body in a one-column table beside an expander icon, and hides
 * or restores the body when the icon toggles. The icon's Toggled event drives
 * Icon_ExpandedChanged, which empties or refills the table's body cell, records isExpanded and
 * raises ExpandedChanged. ChangeExpandedState reaches the same path by setting the icon's Checked
 * state.
 */
using System;
using Eto.Forms;

namespace Soltavex.Ape.UI
{
    /// <summary>
    /// Provides an expander experience with a header and collapsible body
    /// </summary>
    public class EtoExpander : Panel
    {
        private Control Header = null;
        private Control Body = null;
        readonly EtoExpanderIcon icon;

        public EtoExpander(Control header, Control body)
        {
            // Every Label inside this panel gets the content background colour.
            Styles.Add<Label>(
                    null,
                    label =>
                    {
                        label.BackgroundColor = UIStyles.CONTENT_BACKGROUNDCOLOR;
                    }
                );

            Header = header;
            Body = body;

            var table = new TableLayout(1, 3);
            table.Add(Header, 0, 0);
            table.Add(Body, 0, 1);
            table.Rows[0].ScaleHeight = true;

            // Without a body, the icon is built with CanExpand false and so gets no images.
            if (Body == null) { 
                icon = new EtoExpanderIcon(false);
            }else{
                icon = new EtoExpanderIcon(true);
            }
            
            icon.Toggled += Icon_ExpandedChanged;
            icon.ToolTip = "Toggle additional content";
            icon.Style = "ApeBrickExpanderIcon";

            var stack = new StackLayout(new StackLayoutItem(icon, false), new StackLayoutItem(table, true));
            stack.Orientation = Orientation.Horizontal;
            stack.Spacing = 5;

            Content = stack;
        }

        private TableLayout GetInnerLayout()
        {
            // Content is always the stack built in the constructor, and FindChild locates the
            // header/body table inside it.
            return (Content as StackLayout).FindChild<TableLayout>();
        }

        private void Icon_ExpandedChanged(object sender, EventArgs e)
        {
            var layout = GetInnerLayout();
            if (icon.Checked == false)
            {
                // Placing null in row 1 removes the body from view, while the Body field keeps it
                // so it can be put back.
                layout.Add(null, 0, 1);
                isExpanded = false;
            }
            else
            {
                layout.Add(Body, 0, 1);
                isExpanded = true;
            }

            ExpandedChanged?.Invoke(this, EventArgs.Empty);
        }

        private bool isExpanded = true;
        public bool IsExpanded => isExpanded;

        public event EventHandler ExpandedChanged;

        public void ChangeExpandedState(bool expand)
        {
            // Nothing happens when the expander is already in the requested state. Otherwise,
            // setting icon.Checked fires Toggled and runs Icon_ExpandedChanged.
            if (expand)
            {
                if (IsExpanded)
                    return;
                else
                {
                    icon.Checked = expand;
                    ExpandedChanged?.Invoke(this, EventArgs.Empty);
                }
            }
            else
            {
                if (IsExpanded)
                {
                    icon.Checked = expand;
                    ExpandedChanged?.Invoke(this, EventArgs.Empty);
                }
            }
        }
    }
}
