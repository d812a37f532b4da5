/*
 * Builds one grid cell control for each metadata table entry. In key mode the cell shows the
 * entry's key: editable keys use an ApeEditableLabel that raises KeyChanged when editing ends, and
 * fixed keys use a disabled label. In value mode, read-only entries get a disabled label, and
 * editable entries get an editor picked by the entry's DataType: text box, date picker, numeric
 * box, check box or color picker. Values are stored as strings and parsed when the cell is
 * created. Each edit is reported through ValueChanged with the entry and a typed value.
 */
using Eto.Drawing;
using Eto.Forms;
using Soltavex.Ape.Helpers;
using Soltavex.Ape.UI;
using System;
using Color = System.Drawing.Color;

namespace Soltavex.Ape.UIStatic.Widgets
{
    public class ApeMetaDataTableCellWidget : CustomCell
    {
        /// <summary>
        /// This flag is set only by the second constructor. The parameterless constructor leaves it
        /// false, so that cell shows values.
        /// </summary>
        readonly bool displayKeyAsContent;

        public event EventHandler<KeyChangedEventArgs> KeyChanged;
        public event EventHandler<ValueChangedEventArgs> ValueChanged;

        /// <summary>
        /// Fixed height for the date, numeric, check box and color editors. String cells use -1,
        /// which lets Eto size them automatically.
        /// </summary>
        const int DEFAULT_HEIGHT = 20;
        public ApeMetaDataTableCellWidget()
        {
           
        }

        public ApeMetaDataTableCellWidget(bool displayKeyAsContent)
        {
            this.displayKeyAsContent = displayKeyAsContent;
        }

        protected override Control OnCreateCell(CellEventArgs args)
        {
            object cellItem = args.Item;

            // Items that are not metadata entries get no control.
            if (!(cellItem is ViewModels.MetaDataTableEntry entry))
                return null;

            Control cell = null;
            if (displayKeyAsContent)
            {
                if (entry.IsEditable)
                {
                    ApeEditableLabel label = new ApeEditableLabel("");
                    label.AddTextBinding(entry, "Key");
                    // LastKey is read when editing finishes. By then StopEditing has already
                    // written the new text into Key, so OldKey and Key hold the old and new names.
                    label.FinishedEditing += (s, e) => OnKeyChanged(new KeyChangedEventArgs { Entry = entry, OldKey = entry.LastKey });
                    cell = label;
                }
                else
                {
                    cell = UIGeneralAssemblyMethods.GetLabel(entry.Key);
                    cell.Enabled = false;
                }

                return cell;
            }

            if (!entry.IsEditable)
            {
                // Color here is System.Drawing.Color through the using alias, so this matches the
                // same type as the color branch below. The swatch background comes from parsing
                // the stored string.
                if (entry.DataType == typeof(Color))
                {
                    cell = new Label { Style = "ApeMetaDataLabel", BackgroundColor = ColorExtensions.Parse(entry.Value) };
                }
                else if (entry.DataType == typeof(string))
                {
                    Label label = new Label { Text = entry.Value, Style = "ApeMetaDataLabel" };
                    cell = label;
                    cell.Height = -1;
                }
                else
                {
                    cell = new Label { Text = entry.Value, Style = "ApeMetaDataLabel" };
                }
                cell.Enabled = false;
                return cell;

            }

            // String edits are reported both when Enter is released and when the text box loses
            // focus, so pressing Enter and then leaving the box raises ValueChanged twice with the
            // same text.
            if (entry.DataType == typeof(string))
            {
                TextBox tb = UIGeneralAssemblyMethods.GetTextBox(entry.Value);
                tb.Style = "ApeBrickTextBox";
                tb.KeyUp += (object o, KeyEventArgs e) =>
                {
                    if (e.Key == Keys.Enter)
                    {
                        OnValueChanged(new ValueChangedEventArgs { Entry = entry, Value = tb.Text});
                    }
                };
                tb.LostFocus += (object o, EventArgs e) =>
                {
                    OnValueChanged(new ValueChangedEventArgs { Entry = entry, Value = tb.Text });
                };

                cell = tb;
                cell.Height = -1;
            }
            else if (entry.DataType == typeof(DateTime))
            {
                // DateTime.Parse reads the stored string with the current culture and throws
                // FormatException if the string cannot be read.
                DateTimePicker dtp = new DateTimePicker { Value = DateTime.Parse(entry.Value) };
                dtp.ValueChanged += (object o, EventArgs e) => OnValueChanged(new ValueChangedEventArgs { Entry = entry, Value = dtp.Value });

                cell = dtp;
                cell.Height = DEFAULT_HEIGHT;
            }
            else if (entry.DataType == typeof(double))
            {
                NumericMaskedTextBox<double> nb = new NumericMaskedTextBox<double>() { Value = double.Parse(entry.Value) };
                nb.Style = "ApeBrickTextBox";
                // double.Parse above throws on text that is not a number. After that, the value is
                // reported on Enter and again on focus loss, as in the string case.
                nb.KeyUp += (object o, KeyEventArgs e) => { if (e.Key == Keys.Enter) OnValueChanged(new ValueChangedEventArgs { Entry = entry, Value = nb.Value }); };
                nb.LostFocus += (object o, EventArgs e) => OnValueChanged(new ValueChangedEventArgs { Entry = entry, Value = nb.Value });

                cell = nb;
                cell.Height = DEFAULT_HEIGHT;
            }
            else if (entry.DataType == typeof(int))
            {
                // int.Parse throws on text that is not a whole number or that overflows Int32.
                NumericMaskedTextBox<int> nb = new NumericMaskedTextBox<int>() { Value = int.Parse(entry.Value) };
                nb.Style = "ApeBrickTextBox";
                nb.KeyUp += (object o, KeyEventArgs e) => { if (e.Key == Keys.Enter) OnValueChanged(new ValueChangedEventArgs { Entry = entry, Value = nb.Value }); };
                nb.LostFocus += (object o, EventArgs e) => OnValueChanged(new ValueChangedEventArgs { Entry = entry, Value = nb.Value });

                cell = nb;
                cell.Height = DEFAULT_HEIGHT;
            }
            else if (entry.DataType == typeof(bool))
            {
                // bool.Parse accepts only "true" or "false", ignoring case and surrounding
                // whitespace; any other text throws FormatException.
                CheckBox cb = new CheckBox { Checked = bool.Parse(entry.Value) };
                cb.CheckedChanged += (object o, EventArgs e) => OnValueChanged(new ValueChangedEventArgs { Entry = entry, Value = cb.Checked});

                cell = cb;
                cell.Height = DEFAULT_HEIGHT;
            }
            else if (entry.DataType == typeof(System.Drawing.Color))
            {
                ApeColorPickerButton cpb = new ApeColorPickerButton { Value = ColorExtensions.Parse(entry.Value) };
                // The picker works with Eto colors, so the chosen color is converted back to
                // System.Drawing.Color before it is reported.
                cpb.ValueChanged += (object o, EventArgs e) => OnValueChanged(new ValueChangedEventArgs { Entry = entry, Value = cpb.Value.ToSystemColor() });

                cell = cpb;
                cell.Height = DEFAULT_HEIGHT;
            }

            // If an editable entry's DataType matches none of the branches, cell is still null
            // here and no control is returned.
            return cell;
        }

        private void OnKeyChanged(KeyChangedEventArgs e)
        {
            // Clears the entry's editing flag before listeners are told about the rename.
            e.Entry.IsEditing = false;
            KeyChanged?.Invoke(this, e);
        }

        private void OnValueChanged(ValueChangedEventArgs e)
        {
            ValueChanged?.Invoke(this, e);
        }
    }

    /// <summary>
    /// OldKey holds the key before the rename, while Entry already carries the new key.
    /// </summary>
    public class KeyChangedEventArgs : EventArgs
    {
        public string OldKey;
        public ViewModels.MetaDataTableEntry Entry;
    }

    public class ValueChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Value's runtime type depends on the editor: string, nullable DateTime, double, int,
        /// nullable bool or System.Drawing.Color.
        /// </summary>
        public object Value;
        public ViewModels.MetaDataTableEntry Entry;
    }
}
