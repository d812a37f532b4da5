/*
 * Shows one colour from a ColorPickerBinder as an editable brick with a picker button in the
 * header, red, green and blue integer boxes, and a hex text box. The constructor reads the colour
 * at BinderColor.Value[0] through the adapter and binder index, builds the header expander, and
 * then builds the table layout. The layout binds the integer boxes to R, G and B by reflection and
 * keeps references to their inner text boxes. R, G, B, Hex and Color all read and write the single
 * colorValue field.
 */
using ApeCommon.Adapters;
using Eto.Forms;
using Soltavex.Ape.Core.Elements.UIAdapters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Eto.Drawing;



namespace Soltavex.Ape.UI
{
    public class ApeColorBrick : EtoBrickBase<System.Drawing.Color>
    {
        public IUIAdapter Adapter;
        public int BinderIndex;

        private System.Drawing.Color colorValue;

        public TextBox HexBox;
        public NumericMaskedTextBox<int> Rbox, Gbox, Bbox;
        public ApeColorPickerButtonNew Picker;

        /// <summary>
        /// Raises PropertyChanged only when the new colour differs, so reassigning the same colour
        /// sends no notification.
        /// </summary>
        public System.Drawing.Color Color
        {
            get => colorValue;
            set
            {
                if (colorValue != value)
                {
                    colorValue = value;
                    OnPropertyChanged(nameof(Color));
                }
            }
        }

        /// <summary>
        /// Each channel setter rebuilds colorValue with FromArgb from the other two stored
        /// channels, which gives an opaque colour. It writes the field directly, so the Color
        /// setter's notification does not run. A value outside 0 to 255 makes FromArgb throw.
        /// </summary>
        public int R
        {
            get => Color.R;
            set
            {
                if (value == Color.R) return;
                colorValue = System.Drawing.Color.FromArgb(value, colorValue.G, colorValue.B);
            }
        }

        public int G
        {
            get => colorValue.G;
            set
            {
                if (value == colorValue.G) return;
                colorValue = System.Drawing.Color.FromArgb(colorValue.R, value, colorValue.B);
            }
        }

        public int B
        {
            get => colorValue.B;
            set
            {
                if (value == colorValue.B) return;
                colorValue = System.Drawing.Color.FromArgb(colorValue.R, colorValue.G, value);
            }
        }

        /// <summary>
        /// Formats as # plus two upper-case hex digits per channel, with no alpha. For example,
        /// R=255, G=128, B=0 gives "#FF8000".
        /// </summary>
        public string Hex
        {
            get => "#" + colorValue.R.ToString("X2") + colorValue.G.ToString("X2") + colorValue.B.ToString("X2");
            set
            {
                try
                {
                    // A result equal to Color.Empty leaves the colour unchanged, and text that
                    // FromHtml cannot parse throws and is swallowed below, so a bad entry never
                    // alters colorValue.
                    var colorVal = System.Drawing.ColorTranslator.FromHtml(value);
                    if (colorVal == System.Drawing.Color.Empty) return;
                    colorValue = colorVal;
                }
                catch (Exception) { } // ignore hex colors which Color can't translate
            }
        }

        #region "Constructors"
        public ApeColorBrick(IUIAdapter adapter, int binderIndex)
        {
            Adapter = adapter;
            BinderIndex = binderIndex;

            // The picker and colorValue are both seeded from the binder's first colour, so they
            // start in agreement.
            Picker = new ApeColorPickerButtonNew(Convert(BinderColor.Value[0]));
            colorValue = BinderColor.Value[0];

            // The header must exist before GetLayout runs, because GetLayout places brick.Expander
            // in the table and subscribes to its changes.
            SetHeader(this, BinderColor);
            Content = GetBrickBorderLayout(GetLayout(this));
        }
        #endregion

        private void SetHeader(ApeColorBrick brick, IControlBinder binder)
        {
            brick.Expander = new ApeEtoCustomExpander(UIGeneralAssemblyMethods.GetLabelHeader(binder.Name), binder.Expanded);
            brick.Expander.Bind<bool>("Value", brick, "IsBrickExpanded", DualBindingMode.OneWay);
        }

        /// <summary>
        /// Returns null when BinderIndex is past the end of the adapter's binder list, or when the
        /// binder at that index is not a ColorPickerBinder.
        /// </summary>
        private ColorPickerBinder BinderColor
        {
            get
            {
                if (BinderIndex >= Adapter.ControlBinders.Count) return null;
                return Adapter.ControlBinders[BinderIndex] as ColorPickerBinder;
            }
        }

        private Control GetLayout(ApeColorBrick brick)
        {
            TableLayout brickLayout = new TableLayout(2, 7); //Create layout
            InitializeBrickLayout(brickLayout, brick.Expander, brick.Picker); //Brick characteristics

            // PropertyInfos are listed in R, G, B order to match the label list, so inputs 0, 1
            // and 2 are the red, green and blue boxes.
            List<PropertyInfo> propertyInfos = new List<PropertyInfo>() { brick.GetType().GetProperty("R"),
                                                                          brick.GetType().GetProperty("G"),
                                                                          brick.GetType().GetProperty("B") };
            List<Control> labels = new List<Control>();
            List<Control> inputs = new List<Control>();
            AddNumericIntegerBoxes(labels, inputs, brick, new List<string>() { PromptMessages.etoColorRed, PromptMessages.etoColorGreen, PromptMessages.etoColorBlue }, propertyInfos, true);

            // Each integer input is a wrapper control whose first child is the numeric text box,
            // and that child is kept for later access.
            var container = inputs[0] as ApeEtoCustomIntegerTBBound;
            brick.Rbox = (container.Children.ToList()[0] as NumericMaskedTextBox<int>);
            brick.Rbox.Tag = "r";

            var container2 = inputs[1] as ApeEtoCustomIntegerTBBound;
            brick.Gbox = (container2.Children.ToList()[0] as NumericMaskedTextBox<int>);
            brick.Gbox.Tag = "g";

            var container3 = inputs[2] as ApeEtoCustomIntegerTBBound;
            brick.Bbox = (container3.Children.ToList()[0] as NumericMaskedTextBox<int>);
            brick.Bbox.Tag = "g";

            ApeEtoCustomLabelExpanded hexLabel = new ApeEtoCustomLabelExpanded(PromptMessages.etoColorHex);
            ApeEtoCustomTextBoxHeader hexTextBox = new ApeEtoCustomTextBoxHeader(brick.Hex);

            var container4 = hexTextBox.Children.ToList()[0] as TextBox;
            brick.HexBox = container4;

            labels.Add(hexLabel);
            inputs.Add(hexTextBox);
            // The hex row is appended after the three channel rows, and the same lists are laid
            // out again whenever the expander's Value changes.
            ExpandCollapseLayout(brick.IsBrickExpanded, brickLayout, labels, inputs);

            brick.Expander.PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == nameof(brick.Expander.Value))
                    ExpandCollapseLayout(brick.Expander.Value, brickLayout, labels, inputs);
            };
            return brickLayout;
        }

        private static Eto.Drawing.Color Convert(System.Drawing.Color color)
        {
            // ToArgb packs alpha, red, green and blue into one 32-bit value, and Eto's FromArgb
            // unpacks it, so all four channels carry across.
            Eto.Drawing.Color result = Eto.Drawing.Color.FromArgb(color.ToArgb());
            return result;
        }
    }
}
