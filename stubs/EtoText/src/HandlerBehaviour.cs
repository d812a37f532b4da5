// Stands in for the platform side of the Eto handlers that do more than keep a value: windows shown and
// closed, message boxes and file dialogs (through TextUi), Application.Invoke, grid selection, text area
// appends, image sizes and fonts; and the change events a platform raises when a value changes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Eto;
using Eto.Drawing;
using Eto.Forms;

namespace EtoText
{
    static partial class HandlerBehaviour
    {
        // handler properties whose change the platform reports through the widget's On<Name>Changed
        static readonly HashSet<string> changeEvents = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            "Text", "Checked", "SelectedIndex", "Value", "Color", "Expanded", "Position", "Enabled", "SelectedItem",
        };

        /// <summary>Raises the change event of a property set on a handler.</summary>
        public static void Changed(HandlerProxy h, string prop, object old, object value)
        {
            var widget = h.Widget;
            if (widget == null)
                return;
            if (prop == "SelectedIndex" && widget is SegmentedButton)
                Events.Raise(widget, "OnSelectedIndexesChanged", EventArgs.Empty);
            else if (changeEvents.Contains(prop))
                Events.Raise(widget, "On" + prop + "Changed", EventArgs.Empty);
            if (prop == "SelectedIndex" && widget is ComboBox combo && value is int index && index >= 0)
            {
                // choosing an item of a combo box puts its text in the box
                var item = combo.DataStore?.Skip(index).FirstOrDefault();
                h.Set("Text", combo.ItemTextBinding?.GetValue(item) ?? item?.ToString() ?? "", typeof(string));
            }
            if (prop == "Visible" && value is true && widget is Window window)
                TextUi.Reshow(window);
            if (prop == "SelectedRows" || (prop == "SelectedItem" && widget is Grid))
                Events.Raise(widget, "OnSelectionChanged", EventArgs.Empty);
        }

        /// <summary>Handles the handler members with behaviour; false for those that only keep values.</summary>
        public static bool TryCall(HandlerProxy h, MethodInfo method, object[] args, out object result)
        {
            result = null;
            var widget = h.Widget;
            switch (method.Name)
            {
                case "HandleEvent":
                    // the events the widget's code listens to (used to tell which controls take clicks)
                    var handled = h.Get("#events") as HashSet<string>;
                    if (handled == null)
                        h.Put("#events", handled = new HashSet<string>());
                    handled.Add(args[0] as string);
                    return true;
                case "get_RecurseToChildren":
                    result = true;
                    return true;
                case "get_VisualControls":
                    result = (widget as Container)?.Controls ?? Enumerable.Empty<Control>();
                    return true;
                case "ShowModal" when widget is Dialog dialog:
                    TextUi.Run(dialog);
                    return true;
                case "ShowModalAsync" when widget is Dialog dialog:
                    TextUi.Run(dialog);
                    result = Task.FromResult(true);
                    return true;
                case "Show" when widget is Form form && args.Length == 0:
                    TextUi.Run(form);
                    return true;
                case "Close" when widget is Window window && args.Length == 0:
                    TextUi.Close(window);
                    return true;
                case "ShowDialog" when h.HandlerType == typeof(MessageBox.IHandler):
                    result = TextUi.AskMessage(h);
                    return true;
                case "ShowDialog" when widget is CommonDialog dialog:
                    result = TextUi.AskCommonDialog(h, dialog);
                    return true;
                case "Open" when h.HandlerType == typeof(Application.IHandler) && args.Length == 1:
                    // Only prints the file or link, where Eto's Application.Open hands it to the
                    // system to open.
                    TextUi.Output.WriteLine("-- open " + args[0]);
                    return true;
                case "LoadHtml" when args.Length >= 1:
                    h.Put("#html", args[0] as string ?? "");
                    return true;
                case "Invoke":
                case "AsyncInvoke":
                    if (args.Length != 1 || !(args[0] is Action action))
                        break;
                    // Runs the action at once on the calling thread, and for AsyncInvoke before
                    // returning; Eto's platforms run Invoke on the UI thread and queue AsyncInvoke
                    // to run later.
                    action();
                    return true;
                case "Append" when args.Length == 2 && args[0] is string text && widget is TextArea area:
                    // The second argument, whether to scroll to the caret, is ignored here.
                    area.Text = (area.Text ?? "") + text;
                    return true;
                case "get_Buffer" when widget is RichTextArea:
                    // the rich text area's buffer is a generic handler too: it takes the text loaded into it
                    if (!h.Has("Buffer"))
                        h.Put("Buffer", HandlerProxy.Create(typeof(ITextBuffer)));
                    result = h.Get("Buffer");
                    return true;
                case "get_TextLength":
                    result = (h.Get("Text") as string ?? "").Length;
                    return true;
                case "get_SelectedItems" when widget is GridView grid:
                    result = SelectedItems(h, grid.DataStore);
                    return true;
                case "get_SelectedItems" when widget is TreeGridView tree:
                    result = tree.SelectedItem != null ? new object[] { tree.SelectedItem } : new object[0];
                    return true;
                case "SelectRow":
                    SetRows(h, Rows(h).Concat(new[] { (int)args[0] }));
                    return true;
                case "UnselectRow":
                    SetRows(h, Rows(h).Where(r => r != (int)args[0]));
                    return true;
                case "SelectAll" when widget is GridView grid2:
                    SetRows(h, Enumerable.Range(0, grid2.DataStore?.Count() ?? 0));
                    return true;
                case "UnselectAll" when widget is Grid:
                    SetRows(h, Enumerable.Empty<int>());
                    return true;
                case "set_DataStore" when widget is Grid:
                    h.Put("DataStore", args[0]);
                    SetRows(h, Enumerable.Empty<int>());
                    return true;
                case "Create" when widget is Icon && args.Length == 1 && args[0] is IEnumerable<IconFrame> frames:
                    var list = frames.ToList();
                    h.Put("Frames", list);
                    h.Put("Size", list.Count > 0 ? list[0].Size : Size.Empty);
                    return true;
                case "Create" when widget is Bitmap || widget is Icon:
                    h.Put("Size", ImageSize(args));
                    return false;
                case "InsertTab" when widget is TabControl && !h.Has("SelectedIndex"):
                    h.Put("SelectedIndex", 0); // the first page added is the one shown
                    return true;
                case "Create" when widget is FontFamily && args.Length == 1 && args[0] is string familyName:
                    h.Put("Name", familyName);
                    h.Put("LocalizedName", familyName);
                    return true;
                case "Create" when widget is Font:
                    CreateFont(h, method, args);
                    return true;
                case "MeasureString" when widget is Font font && args.Length == 1:
                    result = Measure(font.Size, args[0] as string);
                    return true;
                case "MeasureString" when args.Length == 2 && args[0] is Font font2:
                    result = Measure(font2.Size, args[1] as string);
                    return true;
            }
            return false;
        }

        static IEnumerable<int> Rows(HandlerProxy h) => h.Get("SelectedRows") as IEnumerable<int> ?? Enumerable.Empty<int>();

        static void SetRows(HandlerProxy h, IEnumerable<int> rows)
        {
            var list = rows.Distinct().OrderBy(r => r).ToArray();
            var old = Rows(h).ToArray();
            h.Put("SelectedRows", list);
            if (!old.SequenceEqual(list))
                Changed(h, "SelectedRows", old, list);
        }

        static IEnumerable<object> SelectedItems(HandlerProxy h, IEnumerable<object> data)
        {
            var items = data?.ToList() ?? new List<object>();
            return Rows(h).Where(r => r >= 0 && r < items.Count).Select(r => items[r]).ToList();
        }

        // the size of a bitmap or icon: from width and height, or read from the image's file or stream
        static Size ImageSize(object[] args)
        {
            if (args.Length >= 2 && args[0] is int w && args[1] is int ht)
                return new Size(w, ht);
            if (args.Length >= 3 && args[0] is Image && args[1] is int w2 && args[2] is int h2)
                return new Size(w2, h2);
            try
            {
                if (args.Length >= 1 && args[0] is Stream stream)
                {
                    var start = stream.CanSeek ? stream.Position : 0;
                    using (var image = System.Drawing.Image.FromStream(stream))
                    {
                        if (stream.CanSeek)
                            stream.Position = start;
                        return new Size(image.Width, image.Height);
                    }
                }
                if (args.Length >= 1 && args[0] is string file)
                    using (var image = System.Drawing.Image.FromFile(file))
                        return new Size(image.Width, image.Height);
            }
            catch (Exception) { }
            return Size.Empty;
        }

        static void CreateFont(HandlerProxy h, MethodInfo method, object[] args)
        {
            var ps = method.GetParameters();
            for (int i = 0; i < ps.Length; i++)
            {
                switch (args[i])
                {
                    case FontFamily family:
                        h.Put("Family", family);
                        h.Put("FamilyName", family.Name);
                        break;
                    case FontTypeface typeface:
                        h.Put("Typeface", typeface);
                        h.Put("Family", typeface.Family);
                        h.Put("FamilyName", typeface.Family?.Name);
                        h.Put("FontStyle", typeface.FontStyle);
                        break;
                    case SystemFont systemFont:
                        h.Put("FamilyName", systemFont.ToString());
                        h.Put("FontStyle", systemFont == SystemFont.Bold ? FontStyle.Bold : FontStyle.None);
                        break;
                    case float size:
                        h.Put("Size", size);
                        break;
                    case FontStyle style:
                        h.Put("FontStyle", style);
                        break;
                    case FontDecoration decoration:
                        h.Put("FontDecoration", decoration);
                        break;
                }
            }
            if (!h.Has("Size"))
                h.Put("Size", 9f); // a system font without a size: the usual dialog font size
            var s = h.Get<float>("Size", 9f);
            // These metrics are fixed fractions of the size rather than the platform's font
            // metrics: a 10 pt font gets a line height of 12, an ascent and baseline of 9, a
            // descent of 3 and an x-height of 5.
            h.Put("LineHeight", s * 1.2f);
            h.Put("Ascent", s * 0.9f);
            h.Put("Descent", s * 0.3f);
            h.Put("Baseline", s * 0.9f);
            h.Put("XHeight", s * 0.5f);
        }

        // text measured as a fixed-width font of the given size: plain, since nothing is drawn
        static SizeF Measure(float size, string text)
        {
            var lines = (text ?? "").Split('\n');
            // Unlike a platform's measurement, each character counts as 0.6 of the size and each
            // line as 1.2 of it: "ab\ncde" at size 10 gives 3 × 6 = 18 wide and 2 × 12 = 24 high.
            return new SizeF(lines.Max(l => l.Length) * size * 0.6f, lines.Length * size * 1.2f);
        }
    }

    /// <summary>Raises a widget's events through its protected On* methods, as a platform's callbacks do.</summary>
    public static partial class Events
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

        /// <summary>Calls the widget's method of that name taking the given arguments; false when it has none.</summary>
        public static bool Raise(object widget, string method, EventArgs e)
        {
            for (var type = widget.GetType(); type != null; type = type.BaseType)
            {
                var m = type.GetMethods(Flags | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length == 1 && x.GetParameters()[0].ParameterType.IsInstanceOfType(e));
                if (m != null)
                {
                    try
                    {
                        m.Invoke(widget, new object[] { e });
                    }
                    catch (TargetInvocationException ex) when (ex.InnerException != null)
                    {
                        System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
                    }
                    return true;
                }
            }
            return false;
        }
    }
}
