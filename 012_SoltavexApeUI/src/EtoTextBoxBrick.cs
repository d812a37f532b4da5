/*
 * Shows a TextboxBinder as a label next to a text entry. A numeric double field is used when the
 * binder's DataType is double, and a plain text box otherwise. Pressing Enter commits the entry
 * through Value, which pushes the text into the binder, stores the expanded state, modifies the
 * adapter's definition and redraws the active document's views. Labels in the layout get a
 * transparent background, a grey colour and the expander font.
 */
using System;
using System.Linq;
using System.Reflection;

using Eto.Forms;
using Eto.Drawing;

using Soltavex.Ape.RhinoUtils;

using ApeCommon.Adapters;

using Rhino.FileIO;
using ApeCommon.Data.Tables;
using static Soltavex.Ape.UI.EtoUIProperties;

namespace Soltavex.Ape.UI
{
    public class EtoTextBoxBrick : EtoBrickBase<string>
    {
        /// <summary>
        /// Returns null when the adapter or its list is null, when the index is out of range, or
        /// when the entry is not a TextboxBinder. The constructor dereferences it at once.
        /// </summary>
        public TextboxBinder Binder
        {
            get
            {
                int l = BinderIndex;
                int? e = Adapter?.ControlBinders?.Count;
                if (!(l < e)) return null;

                return Adapter?.ControlBinders[BinderIndex] as TextboxBinder;
            }
        }

        public EtoTextBoxBrick(IUIAdapter uiAdapter, int BinderIndex)
        {
            Adapter = uiAdapter;
            this.BinderIndex = BinderIndex;

            TableLayout brickLayout;
            // The binder's DataType picks the layout, so the binder must resolve here or
            // construction throws.
            if (Binder.DataType == typeof(double))
                brickLayout = GetLayoutNumeric();
            else
                brickLayout = GetLayout();

            brickLayout.Styles.Add<Label>(null, label =>
            {
                label.BackgroundColor = Colors.Transparent;
                label.TextColor = Color.FromArgb(100, 100, 100, 255);
                label.Font = EtoUIProperties.ExpanderFont;
            });
            Padding = new Padding(0);
            Content = GetBrickBorderLayout(brickLayout);

            PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == "Value")
                {
                    Binder.Value = Value;
                    Binder.Expanded = IsBrickExpanded;
                    // The cast assumes the adapter also implements IRhinoUIAdapter; if it does
                    // not, the cast throws when the handler runs.
                    IRhinoUIAdapter _uiAdapter = (IRhinoUIAdapter)Adapter;
                    ApeDefinitionTable.Modify(Adapter, _uiAdapter.UpdateAllInstances, true);
                    Rhino.RhinoDoc.ActiveDoc.Views.Redraw();
                }
            };
        }
        TableLayout GetLayout()
        {
            TableLayout brickLayout = new TableLayout(2, 1)
            { Padding = new Padding(0) };
            ApeEtoCustomLabelExpanded labelExpanded = new ApeEtoCustomLabelExpanded($"{Binder.Name}");
            ApeEtoCustomTextBoxHeader textBox = new ApeEtoCustomTextBoxHeader(Binder.Value);
            // Both handlers are attached to the text box's first child control. Leaving the field
            // and pressing Enter both commit the same text through Value.
            textBox.Children.ToList()[0].LostFocus += (o, e) =>
            {
                Value = textBox.Value;
            };
            textBox.Children.ToList()[0].KeyDown += (o, e) =>
            {
                if (e.Key == (Keys.Enter))
                {
                    Value = textBox.Value;
                }
            };
            if (Binder.ReadOnly)
                textBox.Enabled = false;

            brickLayout.Add(labelExpanded, new Point(0, 0));
            brickLayout.Add(textBox, new Point(1, 0));

            brickLayout.SetColumnScale(0, true);
            brickLayout.SetColumnScale(1, true);
            brickLayout.SetRowScale(0, true);

            return brickLayout;
        }

        TableLayout GetLayoutNumeric()
        {
            TableLayout brickLayout = new TableLayout(2, 1)
            { Padding = new Padding(0) };
            double v = Math.Round(Convert.ToDouble(Binder.Value), 3);
            ApeEtoCustomLabelExpanded labelExpanded = new ApeEtoCustomLabelExpanded($"{Binder.Name}");
            ApeEtoCustomNumericTBDouble textBox = new ApeEtoCustomNumericTBDouble(v, true);
            textBox.Children.ToList()[0].LostFocus += (o, e) =>
            {
                // Losing focus writes the number straight to the binder and does not set Value, so
                // the constructor's PropertyChanged handler is not reached on this path. Only
                // Enter goes through Value.
                Binder.Value = textBox.Value.ToString();
            };
            textBox.Children.ToList()[0].KeyDown += (o, e) =>
            {
                if (e.Key == (Keys.Enter))
                {
                    Value = textBox.Value.ToString();
                }
            };
            if (Binder.ReadOnly)
                textBox.Enabled = false;

            brickLayout.Add(labelExpanded, new Point(0, 0));
            brickLayout.Add(textBox, new Point(1, 0));

            brickLayout.SetColumnScale(0, true);
            brickLayout.SetColumnScale(1, true);
            brickLayout.SetRowScale(0, true);

            return brickLayout;
        }
    }
}
