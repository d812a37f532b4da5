// Stands in for the screen of the Eto platform: windows, message boxes and file dialogs are shown as text.
//
// Text protocol
// -------------
// When a dialog or form is shown (ShowModal, ShowModalAsync, Show) or a panel through TextUi.Show, its title
// and its visible controls are written to TextUi.Output, numbered in layout order:
//     == Title ==
//     [1] Label: Name of object
//     [2] TextBox = "abc"
//     [3] CheckBox "Accept" = false
//     [4] DropDown = "B" (A|B|C)
//     [5] Button "OK"
// (also TextArea, PasswordBox, ComboBox, ListBox, RadioButton, ToggleButton, LinkButton, NumericStepper,
// Slider, DateTimePicker, ColorPicker, SegmentedButton, TabControl, Expander, ProgressBar, GridView and
// TreeGridView with their rows below them; any other control that handles mouse clicks shows "(click)";
// a GroupBox shows "-- text --"; "(disabled)" and "(read-only)" mark controls that refuse input).
// Then lines are read from TextUi.Input, one at a time:
//     N            clicks button/link N, toggles check box/toggle button/expander N, selects radio button N,
//                  or clicks (mouse down and up) any other control N
//     N=value      sets the value of control N: text (\n for a new line, "..." keeps spaces), true/false,
//                  an item's text or index, a number, a date, a colour (#RRGGBB); for a grid the row numbers
//                  to select (0-based, comma separated, empty for none)
//     N.R.C=value  edits cell (row R, column C, 0-based) of grid N
//     N key NAME   presses key NAME (an Eto Keys name: Enter, Escape, Tab...) in control N
//     (empty)      Enter: clicks the dialog's default button, if it has one
//     ?            prints the controls again
//     cancel       Escape: clicks the dialog's abort button, or closes the window as its close box does
// A text value is typed as a person does: GotFocus, TextInput (which the code may cancel), the new text
// (TextChanged), LostFocus. The controls are printed again after each line, until the window's own code
// closes it (Close, Close(result)); end of input closes it as "cancel" does.
// A message box prints "== Caption ==", its text and its buttons, the default marked with *, and reads one
// line: a button's name (ok, cancel, yes, no; or its first letter), empty for the default, "cancel" (or
// end of input) for Escape. A file dialog reads a path (a folder dialog a folder, a colour dialog a colour);
// an empty line, "cancel" or end of input cancels it.
using System;
using System.Collections.Generic;
using CancelEventArgs = System.ComponentModel.CancelEventArgs;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Eto;
using Eto.Drawing;
using Eto.Forms;

namespace EtoText
{
    /// <summary>Shows Eto windows as text and reads the typed lines that drive them.</summary>
    public static partial class TextUi
    {
        /// <summary>Where typed lines are read from; Console.In unless set.</summary>
        public static TextReader Input { get; set; } = Console.In;

        /// <summary>Where windows are printed; Console.Out unless set.</summary>
        public static TextWriter Output { get; set; } = Console.Out;

        const string OpenKey = "#open";
        const string RunningKey = "#running";
        const int MaxRows = 50;
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>
        /// Shows a control that is not a window (a Rhino panel) as a window with the given title, and reads lines
        /// until "cancel" or the end of input. The control is taken out of that window again afterwards.
        /// </summary>
        public static void Show(Control content, string title)
        {
            TextPlatform.Initialize();
            var window = new Dialog { Title = title ?? "", Content = content };
            try
            {
                window.ShowModal();
            }
            finally
            {
                window.Content = null;
            }
        }

        /// <summary>True while the window is shown by the text platform.</summary>
        public static bool IsOpen(Window window) => HandlerProxy.Of(window)?.Get(OpenKey) is true;

        internal static void Run(Window window)
        {
            var h = HandlerProxy.Of(window);
            if (h == null || h.Get(RunningKey) is true)
                return;
            var reshown = IsOpen(window); // shown again after its code hid it
            h.Put(OpenKey, true);
            h.Put(RunningKey, true);
            h.Put("Visible", true);
            try
            {
                if (!window.Loaded)
                {
                    Events.Raise(window, "OnPreLoad", EventArgs.Empty);
                    Events.Raise(window, "OnLoad", EventArgs.Empty);
                }
                if (!reshown)
                    Guard(() => Events.Raise(window, "OnLoadComplete", EventArgs.Empty));
                // the window is on screen when Shown is raised: a window whose code works (and closes it) in Shown
                // is seen first
                if (Shown(window))
                {
                    Print(window);
                    Output.WriteLine("(N clicks, N=value sets, N key Enter presses a key, ? lists, cancel closes)");
                }
                Guard(() => Events.Raise(window, "OnShown", EventArgs.Empty));
                if (!(window is Dialog))
                    ModelessShown?.Invoke();
                while (Shown(window))
                {
                    var line = Input.ReadLine();
                    if (line == null)
                    {
                        Guard(() => Escape(window));
                        if (IsOpen(window))
                            Closed(window);
                        break;
                    }
                    Guard(() => Apply(window, line.Trim()));
                    if (!(window is Dialog))
                        Guard(() => ModelessShown?.Invoke());
                    if (Shown(window) && line.Trim() != "?")
                        Print(window);
                }
            }
            finally
            {
                h.Put(RunningKey, false);
            }
            // a window its code hid (Visible = false) stays open, for Close or Show, but takes no lines
            Output.WriteLine((IsOpen(window) ? "-- hidden \"" : "-- closed \"") + window.Title + "\"");
        }

        static bool Shown(Window window) => IsOpen(window) && window.Visible;

        /// <summary>Shows again a window that its code hid and now makes visible.</summary>
        internal static void Reshow(Window window)
        {
            if (IsOpen(window))
                Run(window);
        }

        internal static void Close(Window window)
        {
            if (!IsOpen(window))
                return;
            var args = new CancelEventArgs();
            Events.Raise(window, "OnClosing", args);
            if (!args.Cancel)
                Closed(window);
        }

        static void Closed(Window window)
        {
            HandlerProxy.Of(window)?.Put(OpenKey, false);
            Events.Raise(window, "OnClosed", EventArgs.Empty);
        }

        // runs what a line does; an exception of the window's code is shown and the window stays open
        static void Guard(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                while (ex is System.Reflection.TargetInvocationException && ex.InnerException != null)
                    ex = ex.InnerException;
                Output.WriteLine("! " + ex.GetType().Name + ": " + ex.Message);
            }
        }

        static void Escape(Window window)
        {
            var abort = (window as Dialog)?.AbortButton;
            if (abort != null && EnabledChain(abort))
                abort.PerformClick();
            if (IsOpen(window))
                Close(window);
        }

        static void Apply(Window window, string line)
        {
            if (line.Equals("cancel", StringComparison.OrdinalIgnoreCase))
            {
                Escape(window);
                return;
            }
            if (line == "?")
            {
                Print(window);
                return;
            }
            if (line.Length == 0)
            {
                var button = (window as Dialog)?.DefaultButton;
                if (button != null && EnabledChain(button))
                    button.PerformClick();
                return;
            }
            var controls = Layout(window).Where(r => r.Control != null).Select(r => r.Control).ToList();
            Match m;
            if ((m = Regex.Match(line, @"^(\d+)\.(\d+)\.(\d+)\s*=(.*)$")).Success)
                Target(controls, m, c => EditCell(c, int.Parse(m.Groups[2].Value), int.Parse(m.Groups[3].Value), Unquote(m.Groups[4].Value)));
            else if ((m = Regex.Match(line, @"^(\d+)\s*=(.*)$")).Success)
                Target(controls, m, c => SetValue(c, Unquote(m.Groups[2].Value)));
            else if ((m = Regex.Match(line, @"^(\d+)\s+key\s+(\w+)$", RegexOptions.IgnoreCase)).Success)
                Target(controls, m, c => PressKey(c, m.Groups[2].Value));
            else if ((m = Regex.Match(line, @"^(\d+)$")).Success)
                Target(controls, m, Activate);
            else
                Output.WriteLine("? unknown line \"" + line + "\": use N, N=value, N.R.C=value, N key NAME, ?, cancel");
        }

        static void Target(List<Control> controls, Match m, Action<Control> action)
        {
            var n = int.Parse(m.Groups[1].Value);
            if (n < 1 || n > controls.Count)
            {
                Output.WriteLine("? no control " + n);
                return;
            }
            var control = controls[n - 1];
            if (!EnabledChain(control))
            {
                Output.WriteLine("? control " + n + " is disabled");
                return;
            }
            action(control);
        }

        static bool EnabledChain(Control control)
        {
            for (var c = control; c != null; c = c.Parent)
                if (!c.Enabled)
                    return false;
            return true;
        }

        static string Unquote(string value)
        {
            value = value.Trim();
            if (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"')
                value = value.Substring(1, value.Length - 2);
            var sb = new StringBuilder();
            for (int i = 0; i < value.Length; i++)
            {
                // \n, \t, \\ and \" are escapes; any other backslash stays as typed
                if (value[i] == '\\' && i + 1 < value.Length && "nt\\\"".IndexOf(value[i + 1]) >= 0)
                {
                    var next = value[++i];
                    sb.Append(next == 'n' ? '\n' : next == 't' ? '\t' : next);
                }
                else
                    sb.Append(value[i]);
            }
            return sb.ToString();
        }

        static string EscapeText(string text) => (text ?? "").Replace("\\", "\\\\").Replace("\r\n", "\n").Replace("\n", "\\n").Replace("\t", "\\t");

        // ---- clicking, typing and choosing ----

        static void Activate(Control control)
        {
            switch (control)
            {
                case Button button: // ToggleButton toggles in PerformClick
                    if (Clickable(button))
                        Press(button); // a pointer's click presses the mouse on the button first
                    button.PerformClick();
                    break;
                case LinkButton link:
                    Events.Raise(link, "OnClick", EventArgs.Empty);
                    break;
                case CheckBox check:
                    check.Checked = !(check.Checked ?? false);
                    break;
                case RadioButton radio:
                    SelectRadio(radio);
                    break;
                case Expander expander:
                    expander.Expanded = !expander.Expanded;
                    break;
                case Grid _:
                    Output.WriteLine("? select rows with N=row,row or edit a cell with N.row.column=value");
                    break;
                default:
                    if (!Clickable(control))
                    {
                        Output.WriteLine("? control can't be clicked: give it a value with N=value");
                        return;
                    }
                    Press(control);
                    break;
            }
        }

        // the pointer enters the control, presses and releases in its middle, and leaves
        static void Press(Control control)
        {
            var size = control.Size;
            var middle = new PointF(Math.Max(0, size.Width) / 2f, Math.Max(0, size.Height) / 2f);
            Events.Raise(control, "OnMouseEnter", new MouseEventArgs(MouseButtons.None, Keys.None, middle));
            Events.Raise(control, "OnMouseDown", new MouseEventArgs(MouseButtons.Primary, Keys.None, middle));
            Events.Raise(control, "OnMouseUp", new MouseEventArgs(MouseButtons.Primary, Keys.None, middle));
            Events.Raise(control, "OnMouseLeave", new MouseEventArgs(MouseButtons.None, Keys.None, middle));
        }

        static void SelectRadio(RadioButton radio)
        {
            var group = Group(radio);
            var window = radio.ParentWindow;
            if (window != null)
                foreach (var other in Layout(window).Select(r => r.Control).OfType<RadioButton>())
                    if (other != radio && Group(other) == group && other.Checked)
                        other.Checked = false;
            radio.Checked = true;
        }

        // the first radio button of a group is its controller
        static RadioButton Group(RadioButton radio) => HandlerProxy.Of(radio)?.Get("controller") as RadioButton ?? radio;

        static void SetValue(Control control, string value)
        {
            switch (control)
            {
                case TextBox _:
                case TextArea _:
                case PasswordBox _:
                    Type(control, value);
                    break;
                case ComboBox combo:
                    var item = FindItem(ItemTexts(combo), value);
                    if (item >= 0)
                        combo.SelectedIndex = item;
                    else
                        Type(combo, value);
                    break;
                case ListControl list:
                    var index = FindItem(ItemTexts(list), value);
                    if (index < 0 && value.Length > 0)
                        Output.WriteLine("? no item \"" + value + "\"");
                    else
                        list.SelectedIndex = index;
                    break;
                case CheckBox check:
                    if (TryBool(value, check.ThreeState, out var b))
                        check.Checked = b;
                    break;
                case ToggleButton toggle:
                    if (TryBool(value, false, out var t) && toggle.Checked != t)
                        toggle.PerformClick();
                    break;
                case RadioButton radio:
                    if (TryBool(value, false, out var r))
                    {
                        if (r == true)
                            SelectRadio(radio);
                        else
                            radio.Checked = false;
                    }
                    break;
                case Expander expander:
                    if (TryBool(value, false, out var x))
                        expander.Expanded = x == true;
                    break;
                case NumericStepper stepper:
                    if (TryNumber(value, out var d))
                        stepper.Value = Math.Max(stepper.MinValue, Math.Min(stepper.MaxValue, d));
                    break;
                case Slider slider:
                    if (TryNumber(value, out var s))
                        slider.Value = Math.Max(slider.MinValue, Math.Min(slider.MaxValue, (int)Math.Round(s)));
                    break;
                case DateTimePicker picker:
                    if (value.Length == 0)
                        picker.Value = null;
                    else if (DateTime.TryParse(value, Inv, DateTimeStyles.None, out var date))
                        picker.Value = date;
                    else
                        Output.WriteLine("? not a date: " + value);
                    break;
                case ColorPicker colorPicker:
                    if (Color.TryParse(value, out var color))
                        colorPicker.Value = color;
                    else
                        Output.WriteLine("? not a colour: " + value);
                    break;
                case SegmentedButton segmented:
                    var seg = FindItem(segmented.Items.Select(i => i.Text).ToList(), value);
                    if (seg < 0)
                    {
                        Output.WriteLine("? no item \"" + value + "\"");
                        break;
                    }
                    segmented.SelectedIndex = seg;
                    Events.Raise(segmented.Items[seg], "OnClick", EventArgs.Empty);
                    Events.Raise(segmented, "OnItemClicked", new SegmentedItemClickEventArgs(segmented.Items[seg], seg));
                    break;
                case TabControl tabs:
                    var page = FindItem(tabs.Pages.Select(p => p.Text).ToList(), value);
                    if (page < 0)
                        Output.WriteLine("? no page \"" + value + "\"");
                    else
                        tabs.SelectedIndex = page;
                    break;
                case GridView grid:
                    SelectRows(grid, value);
                    break;
                case TreeGridView tree:
                    var rows = TreeRows(tree);
                    if (int.TryParse(value, NumberStyles.Integer, Inv, out var row) && row >= 0 && row < rows.Count)
                        tree.SelectedItem = rows[row].Item1;
                    else if (value.Length == 0)
                        tree.SelectedItem = null;
                    else
                        Output.WriteLine("? no row " + value);
                    break;
                default:
                    Output.WriteLine("? control has no value: click it with N");
                    break;
            }
        }

        // typing into a text control: focus, text input (which the code may cancel), the text, focus lost
        static void Type(Control control, string value)
        {
            if (control is TextBox box && box.ReadOnly || control is TextArea area && area.ReadOnly || control is PasswordBox pass && pass.ReadOnly
                || control is ComboBox combo && combo.ReadOnly)
            {
                Output.WriteLine("? control is read-only");
                return;
            }
            Events.Raise(control, "OnGotFocus", EventArgs.Empty);
            var input = new TextInputEventArgs(value);
            Events.Raise(control, "OnTextInput", input);
            if (!input.Cancel && control is ComboBox comboBox)
                comboBox.Text = value;
            else if (!input.Cancel)
                ((TextControl)control).Text = value;
            Events.Raise(control, "OnLostFocus", EventArgs.Empty);
        }

        static void PressKey(Control control, string name)
        {
            if (!Enum.TryParse(name, true, out Keys key))
            {
                Output.WriteLine("? unknown key " + name);
                return;
            }
            Events.Raise(control, "OnKeyDown", new KeyEventArgs(key, KeyEventType.KeyDown));
            Events.Raise(control, "OnKeyUp", new KeyEventArgs(key, KeyEventType.KeyUp));
        }

        static bool TryBool(string value, bool threeState, out bool? result)
        {
            switch (value.ToLowerInvariant())
            {
                case "true": case "1": case "yes": case "on": case "x": result = true; return true;
                case "false": case "0": case "no": case "off": case "": result = false; return true;
                case "null" when threeState: case "none" when threeState: result = null; return true;
            }
            result = null;
            Output.WriteLine("? not true/false: " + value);
            return false;
        }

        static bool TryNumber(string value, out double result)
        {
            if (double.TryParse(value, NumberStyles.Float, Inv, out result))
                return true;
            Output.WriteLine("? not a number: " + value);
            return false;
        }

        // an item by its text (exact, then ignoring case), else by its index
        static int FindItem(IList<string> items, string value)
        {
            var i = items.IndexOf(value);
            if (i < 0)
                i = items.ToList().FindIndex(t => string.Equals(t, value, StringComparison.OrdinalIgnoreCase));
            if (i < 0 && int.TryParse(value, NumberStyles.Integer, Inv, out var n) && n >= 0 && n < items.Count)
                i = n;
            return i;
        }

        static List<string> ItemTexts(ListControl list)
            => (list.DataStore ?? Enumerable.Empty<object>()).Select(o => list.ItemTextBinding?.GetValue(o) ?? o?.ToString() ?? "").ToList();

        static void SelectRows(GridView grid, string value)
        {
            var items = grid.DataStore?.ToList() ?? new List<object>();
            var rows = new List<int>();
            foreach (var part in value.Split(new[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!int.TryParse(part, NumberStyles.Integer, Inv, out var row) || row < 0 || row >= items.Count)
                {
                    Output.WriteLine("? no row " + part);
                    return;
                }
                rows.Add(row);
            }
            var column = grid.Columns.FirstOrDefault();
            foreach (var row in rows)
                Events.Raise(grid, "OnCellClick", new GridCellMouseEventArgs(column, row, 0, items[row], MouseButtons.Primary, Keys.None, PointF.Empty));
            grid.UnselectAll();
            foreach (var row in rows)
                grid.SelectRow(row);
        }

        static void EditCell(Control control, int row, int col, string value)
        {
            var grid = control as GridView;
            var items = grid?.DataStore?.ToList();
            if (items == null || row < 0 || row >= items.Count || col < 0 || col >= grid.Columns.Count)
            {
                Output.WriteLine("? no cell " + row + "." + col);
                return;
            }
            var column = grid.Columns[col];
            if (!column.Editable)
            {
                Output.WriteLine("? column " + col + " is not editable");
                return;
            }
            var args = new GridViewCellEventArgs(column, row, col, items[row]);
            Events.Raise(grid, "OnCellEditing", args);
            if (column.DataCell is CustomCell custom)
                EditCustomCell(CellControl(custom, grid, row, col, items[row]), value);
            var binding = column.DataCell?.GetType().GetProperty("Binding")?.GetValue(column.DataCell);
            var set = binding?.GetType().GetMethods().FirstOrDefault(x => x.Name == "SetValue" && x.GetParameters().Length == 2);
            if (set != null)
            {
                var type = set.GetParameters()[1].ParameterType;
                object typed = value;
                if (type == typeof(bool?))
                    typed = TryBool(value, true, out var b) ? b : null;
                else if (type != typeof(string) && type != typeof(object))
                    typed = Convert.ChangeType(value, Nullable.GetUnderlyingType(type) ?? type, Inv);
                set.Invoke(binding, new[] { items[row], typed });
            }
            Events.Raise(grid, "OnCellEdited", args);
        }

        // ---- printing ----

        sealed partial class Row
        {
            public Control Control;
            public string Text;
        }

        static void Print(Window window)
        {
            var sb = new StringBuilder();
            sb.Append("== ").Append(window.Title).AppendLine(" ==");
            int n = 0;
            foreach (var row in Layout(window))
                sb.AppendLine(row.Control != null ? "[" + ++n + "] " + row.Text : row.Text);
            Output.Write(sb.ToString());
            Output.Flush();
        }

        // the window's visible controls in layout order; numbered ones have a Control
        static List<Row> Layout(Window window)
        {
            var rows = new List<Row>();
            Walk(window.Content, rows);
            if (window is Dialog dialog)
                foreach (var button in dialog.PositiveButtons.Concat(dialog.NegativeButtons))
                    Walk(button, rows);
            return rows;
        }

        static void Walk(Control control, List<Row> rows)
        {
            if (control == null || !control.Visible)
                return;
            switch (control)
            {
                case GridView grid:
                    Add(rows, grid, "GridView" + GridText(grid, out var gridLines));
                    rows.AddRange(gridLines);
                    return;
                case TreeGridView tree:
                    Add(rows, tree, "TreeGridView" + TreeText(tree, out var treeLines));
                    rows.AddRange(treeLines);
                    return;
                case TabControl tabs:
                    Add(rows, tabs, "TabControl = \"" + tabs.SelectedPage?.Text + "\" (" + string.Join("|", tabs.Pages.Select(p => p.Text)) + ")");
                    Walk(tabs.SelectedPage, rows);
                    return;
                case Expander expander:
                    Add(rows, expander, "Expander = " + (expander.Expanded ? "expanded" : "collapsed"));
                    Walk(expander.Header, rows);
                    if (expander.Expanded)
                        Walk(expander.Content, rows);
                    return;
                case GroupBox group:
                    if (!string.IsNullOrEmpty(group.Text))
                        rows.Add(new Row { Text = "-- " + group.Text + " --" });
                    break;
            }
            var text = Describe(control);
            if (text != null)
                Add(rows, control, text);
            else if (Clickable(control))
                Add(rows, control, control.GetType().Name + (string.IsNullOrEmpty(control.ToolTip) ? "" : " " + Quote(control.ToolTip)) + " (click)");
            if (control is Container container)
                foreach (var child in container.VisualControls.ToList())
                    Walk(child, rows);
        }

        static void Add(List<Row> rows, Control control, string text)
        {
            if (!EnabledChain(control))
                text += " (disabled)";
            rows.Add(new Row { Control = control, Text = text });
        }

        // a control that handles mouse clicks itself (event handlers or overridden On* methods)
        static bool Clickable(Control control)
        {
            var events = HandlerProxy.Of(control)?.Get("#events") as HashSet<string>;
            return events != null && (events.Contains(Control.MouseDownEvent) || events.Contains(Control.MouseUpEvent)
                                      || events.Contains(Control.MouseDoubleClickEvent));
        }

        static string Describe(Control control)
        {
            string ro(bool readOnly) => readOnly ? " (read-only)" : "";
            switch (control)
            {
                case ToggleButton toggle:
                    return "ToggleButton " + Quote(ButtonText(toggle)) + " = " + Bool(toggle.Checked);
                case Button button:
                    return "Button " + Quote(ButtonText(button));
                case LinkButton link:
                    return "LinkButton " + Quote(link.Text);
                case CheckBox check:
                    return "CheckBox " + Quote(check.Text) + " = " + (check.Checked.HasValue ? Bool(check.Checked.Value) : "null");
                case RadioButton radio:
                    return "RadioButton " + Quote(radio.Text) + " = " + Bool(radio.Checked);
                case Label label:
                    return "Label: " + (label.Text ?? "").Replace("\r\n", "\n").Replace("\n", "\n    ");
                case PasswordBox pass:
                    return "PasswordBox = " + Quote(new string('*', (pass.Text ?? "").Length)) + ro(pass.ReadOnly);
                case TextArea area:
                    return area.GetType().Name + " = " + Quote(EscapeText(area.Text)) + ro(area.ReadOnly);
                case TextBox box:
                    var placeholder = string.IsNullOrEmpty(box.PlaceholderText) || !string.IsNullOrEmpty(box.Text) ? "" : " (" + box.PlaceholderText + ")";
                    return (box is MaskedTextBox ? "MaskedTextBox" : "TextBox") + " = " + Quote(EscapeText(box.Text)) + placeholder + ro(box.ReadOnly);
                case ComboBox combo:
                    return "ComboBox = " + Quote(combo.Text) + " (" + string.Join("|", ItemTexts(combo)) + ")";
                case ListControl list:
                    var items = ItemTexts(list);
                    var kind = list is ListBox ? "ListBox" : "DropDown";
                    var selected = list.SelectedIndex >= 0 && list.SelectedIndex < items.Count ? Quote(items[list.SelectedIndex]) : "none";
                    return kind + " = " + selected + " (" + string.Join("|", items) + ")";
                case NumericStepper stepper:
                    var range = stepper.MinValue > double.MinValue || stepper.MaxValue < double.MaxValue
                        ? " (" + Number(stepper.MinValue) + ".." + Number(stepper.MaxValue) + ")" : "";
                    return "NumericStepper = " + Number(stepper.Value) + range + ro(stepper.ReadOnly);
                case Slider slider:
                    return "Slider = " + slider.Value + " (" + slider.MinValue + ".." + slider.MaxValue + ")";
                case DateTimePicker picker:
                    return "DateTimePicker = " + (picker.Value?.ToString("yyyy-MM-dd HH:mm", Inv) ?? "none");
                case ColorPicker colorPicker:
                    return "ColorPicker = " + colorPicker.Value.ToHex(colorPicker.AllowAlpha);
                case SegmentedButton segmented:
                    var seg = segmented.SelectedIndex;
                    return "SegmentedButton = " + (seg >= 0 && seg < segmented.Items.Count ? Quote(segmented.Items[seg].Text) : "none")
                           + " (" + string.Join("|", segmented.Items.Select(i => i.Text)) + ")";
                case WebView web:
                    var html = HandlerProxy.Of(web)?.Get("#html") as string;
                    if (html == null)
                        return "WebView: " + web.Url;
                    var plain = Regex.Replace(System.Net.WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(html, @"<(script|style)\b.*?</\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase), "<[^>]*>", " ")), @"\s+", " ").Trim();
                    return "WebView: " + (plain.Length > 300 ? plain.Substring(0, 300) + "... (" + plain.Length + " chars)" : plain);
                case ProgressBar progress:
                    return "ProgressBar = " + (progress.Indeterminate ? "busy" : progress.Value + " (" + progress.MinValue + ".." + progress.MaxValue + ")");
            }
            return null;
        }

        static string ButtonText(Button button)
            => !string.IsNullOrEmpty(button.Text) ? button.Text : !string.IsNullOrEmpty(button.ToolTip) ? button.ToolTip : button.Image != null ? "[image]" : "";

        static string Quote(string text) => "\"" + text + "\"";

        static string Bool(bool value) => value ? "true" : "false";

        static string Number(double value) => value.ToString("0.######", Inv);

        static string GridText(GridView grid, out List<Row> lines)
        {
            var items = grid.DataStore?.ToList() ?? new List<object>();
            var selected = new HashSet<int>(grid.SelectedRows);
            lines = new List<Row>
            {
                new Row { Text = "      columns: " + string.Join(" | ", grid.Columns.Select(c => c.HeaderText)) + (grid.Columns.Any(c => c.Editable) ? "  (editable: " + string.Join(",", grid.Columns.Select((c, i) => c.Editable ? i.ToString(Inv) : null).Where(i => i != null)) + ")" : "") }
            };
            for (int r = 0; r < items.Count && r < MaxRows; r++)
                lines.Add(new Row { Text = "     " + (selected.Contains(r) ? "*" : " ") + r + ": " + string.Join(" | ", grid.Columns.Select((c, i) => c.DataCell is CustomCell custom ? CustomCellText(custom, grid, r, i, items[r]) : CellText(c.DataCell, items[r]))) });
            if (items.Count > MaxRows)
                lines.Add(new Row { Text = "      ... " + (items.Count - MaxRows) + " more rows" });
            return " (" + items.Count + " rows; selected: " + (selected.Count == 0 ? "none" : string.Join(",", selected.OrderBy(i => i))) + ")";
        }

        static string TreeText(TreeGridView tree, out List<Row> lines)
        {
            var items = TreeRows(tree);
            lines = new List<Row>
            {
                new Row { Text = "      columns: " + string.Join(" | ", tree.Columns.Select(c => c.HeaderText)) }
            };
            for (int r = 0; r < items.Count && r < MaxRows; r++)
                lines.Add(new Row
                {
                    Text = "     " + (items[r].Item1 == tree.SelectedItem ? "*" : " ") + r + ": " + new string(' ', items[r].Item2 * 2)
                           + string.Join(" | ", tree.Columns.Select(c => CellText(c.DataCell, items[r].Item1)))
                });
            return " (" + items.Count + " rows)";
        }

        // the visible rows of a tree: items of expanded parents, with their depth
        static List<Tuple<ITreeGridItem, int>> TreeRows(TreeGridView tree)
        {
            var list = new List<Tuple<ITreeGridItem, int>>();
            void Add(IDataStore<ITreeGridItem> store, int depth)
            {
                if (store == null)
                    return;
                for (int i = 0; i < store.Count; i++)
                {
                    var item = store[i];
                    list.Add(Tuple.Create(item, depth));
                    if (item != null && item.Expandable && item.Expanded)
                        Add(item as ITreeGridStore<ITreeGridItem>, depth + 1);
                }
            }
            Add(tree.DataStore, 0);
            return list;
        }

        static string CellText(Cell cell, object item)
        {
            try
            {
                switch (cell)
                {
                    case ImageTextCell imageText:
                        return imageText.TextBinding?.GetValue(item) ?? "";
                    case ComboBoxCell combo:
                        var key = combo.Binding?.GetValue(item);
                        return key?.ToString() ?? "";
                }
                var binding = cell?.GetType().GetProperty("Binding")?.GetValue(cell);
                var get = binding?.GetType().GetMethods().FirstOrDefault(x => x.Name == "GetValue" && x.GetParameters().Length == 1);
                return Convert.ToString(get?.Invoke(binding, new[] { item }), Inv) ?? "";
            }
            catch (Exception)
            {
                return "";
            }
        }

        // ---- message boxes and common dialogs ----

        internal static DialogResult AskMessage(HandlerProxy h)
        {
            var buttons = h.Get<MessageBoxButtons>("Buttons", MessageBoxButtons.OK);
            var choices = buttons == MessageBoxButtons.OKCancel ? new[] { DialogResult.Ok, DialogResult.Cancel }
                : buttons == MessageBoxButtons.YesNo ? new[] { DialogResult.Yes, DialogResult.No }
                : buttons == MessageBoxButtons.YesNoCancel ? new[] { DialogResult.Yes, DialogResult.No, DialogResult.Cancel }
                : new[] { DialogResult.Ok };
            var preferred = h.Get<MessageBoxDefaultButton>("DefaultButton", MessageBoxDefaultButton.Default);
            var fallback = preferred == MessageBoxDefaultButton.No ? DialogResult.No
                : preferred == MessageBoxDefaultButton.Cancel ? DialogResult.Cancel : choices[0];
            if (!choices.Contains(fallback))
                fallback = choices[0];
            var escape = choices.Contains(DialogResult.Cancel) ? DialogResult.Cancel : choices.Contains(DialogResult.No) ? DialogResult.No : DialogResult.Ok;

            var type = h.Get<MessageBoxType>("Type", MessageBoxType.Information);
            var caption = h.Get("Caption") as string;
            Output.WriteLine("== " + (string.IsNullOrEmpty(caption) ? "Message" : caption) + " (" + type + ") ==");
            Output.WriteLine(h.Get("Text") as string ?? "");
            Output.WriteLine("(" + string.Join("|", choices.Select(c => Name(c) + (c == fallback ? "*" : ""))) + ")");
            Output.Flush();
            while (true)
            {
                var line = Input.ReadLine();
                if (line == null)
                    return escape;
                line = line.Trim();
                if (line.Length == 0)
                    return fallback;
                var answer = choices.Where(c => Name(c).Equals(line, StringComparison.OrdinalIgnoreCase)).ToList();
                if (answer.Count == 0 && line.Length == 1)
                    answer = choices.Where(c => Name(c).StartsWith(line, StringComparison.OrdinalIgnoreCase)).ToList();
                if (answer.Count == 1)
                    return answer[0];
                if (line.Equals("cancel", StringComparison.OrdinalIgnoreCase))
                    return escape;
                Output.WriteLine("? answer " + string.Join(", ", choices.Select(Name)) + " or an empty line");
            }
        }

        static string Name(DialogResult result) => result == DialogResult.Ok ? "OK" : result.ToString();

        internal static DialogResult AskCommonDialog(HandlerProxy h, CommonDialog dialog)
        {
            string title = h.Get("Title") as string, kind = dialog.GetType().Name, detail = "";
            if (dialog is FileDialog file)
            {
                detail = string.Join("; ", file.Filters.Select(f => f.Name + " " + string.Join(",", f.Extensions)));
                if (!string.IsNullOrEmpty(file.FileName))
                    detail += (detail.Length > 0 ? "; " : "") + "now: " + file.FileName;
            }
            Output.WriteLine("== " + kind + (string.IsNullOrEmpty(title) ? "" : ": " + title) + " ==" + (detail.Length > 0 ? " (" + detail + ")" : ""));
            Output.WriteLine(dialog is SelectFolderDialog ? "folder?" : dialog is ColorDialog ? "colour (#RRGGBB)?" : "file name?");
            Output.Flush();
            var line = Input.ReadLine()?.Trim();
            if (string.IsNullOrEmpty(line) || line.Equals("cancel", StringComparison.OrdinalIgnoreCase))
                return DialogResult.Cancel;
            if (line.Length >= 2 && line[0] == '"' && line[line.Length - 1] == '"')
                line = line.Substring(1, line.Length - 2);
            switch (dialog)
            {
                case SelectFolderDialog _:
                    h.Put("Directory", line);
                    break;
                case ColorDialog colorDialog:
                    if (!Color.TryParse(line, out var color))
                    {
                        Output.WriteLine("? not a colour: " + line);
                        return DialogResult.Cancel;
                    }
                    colorDialog.Color = color;
                    break;
                case FileDialog _:
                    h.Put("FileName", line);
                    h.Put("Filenames", new[] { line });
                    break;
                default:
                    return DialogResult.Cancel;
            }
            return DialogResult.Ok;
        }
    }
}
