using Eto.Drawing;
using Eto.Forms;

namespace Soltavex.Acapulco.Display
{
    /// <summary>
    /// Builds Eto controls from the shared styles in DisplaySettings so panels look alike.
    /// </summary>
    public static class NameObjectsEtoElements
    {

        #region labels
        /// <summary>
        /// Label with a grey font and a custom size.
        /// </summary>
        public static Label GetLabel(in string LabelName)
        {
            Label newLabel = new Label()
            {
                Text = LabelName,
                TextAlignment = DisplaySettings.labelAlignment,
                Font = DisplaySettings.LabelFont,
                TextColor = DisplaySettings.LabelGrey,
                Wrap = DisplaySettings.TextWrap,
            };

            return newLabel;
        }

        /// <summary>
        /// CheckBox with a grey font and a fixed width.
        /// </summary>
        public static CheckBox GetCheckBox(in string LabelName)
        {
            // With ThreeState off, the user cannot pick the indeterminate state.
            CheckBox newCheck = new CheckBox()
            {
                Text = LabelName,
                Width = DisplaySettings.ButtonWidth,
                Font = DisplaySettings.CheckFont,
                ThreeState = false,
                TextColor = DisplaySettings.LabelGrey,
                
            };

            return newCheck;
        }
        #endregion

        //StackLayout Templates

        #region
        /// <summary>
        /// Places a control in a horizontal StackLayout.
        /// </summary>
        /// <param name="UserControl">Control to place in the layout</param>
        /// <returns>Horizontal StackLayout containing the items</returns>
        public static StackLayout StackTemplate(Control UserControl)
        {

            // Spacing applies only between items, so with this single control only the 4-pixel
            // padding takes effect.
            StackLayout pointItem = new StackLayout()
            {
                ////Orientation of the layout (Eave side).
                Orientation = Orientation.Horizontal,

                ////All items are spaced by 10
                Spacing = 10,
                Padding = 4,

                ////Add the TextField to the stackLayout
                Items =
                    {
                        UserControl
                    },
                ////Text are all aligned
                AlignLabels = true,

                ////Vertical/Horizontal alignment of the rows in the layout 
                HorizontalContentAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Stretch
            };
            return pointItem;
        }


        #endregion


        #region Divider

        /// <summary>
        /// A blank transparent label used as a fixed-width horizontal gap.
        /// </summary>
        public static Label GetDivider(int Width)
        {
            var divider = new Label()
            {
                Width = Width,
                BackgroundColor = Colors.Transparent,
            };

            return divider;
        }

        #endregion
    }
}
