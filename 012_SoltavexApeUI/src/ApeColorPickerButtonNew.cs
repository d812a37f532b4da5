/*
 * Gives the same color-picking behaviour as the button version, but here the clickable Button is
 * the Content of a Panel, and Value paints that inner button rather than the panel. A click opens
 * a modal ColorDialog seeded with the current color. Each ColorChanged pushes a live preview
 * through Value and ValueChanged, and isSliderDragging stays true until the dialog returns. Ok
 * keeps the picked color, while any other result restores the color from before the click.
 */
using System;
using Eto.Drawing;
using Eto.Forms;

namespace Soltavex.Ape.UI
{
    public class ApeColorPickerButtonNew : Panel
    {
        public bool isSliderDragging = false;
        public new Color Value
        {
            get => _color;

            set
            {
                if (_color == value)
                {
                    return;
                }

                _color = value;
                colorButton.BackgroundColor = _color;
                ValueChanged?.Invoke(this, new EventArgs());
            }
        }

        private Button colorButton { get; set; }

        public event EventHandler<EventArgs> ValueChanged;

        #region Control

        private Color _color = Color.FromArgb(255, 255, 255, 255);

        public ApeColorPickerButtonNew()
        {
            this.colorButton = new Button();
            this.colorButton.Height = 24;
            this.colorButton.BackgroundColor = Color.FromArgb(255, 255, 255);
            this.colorButton.Click += OnButtonClicked;
            Content = this.colorButton;
        }

        /// <summary>
        /// Unlike the parameterless constructor, this one also pads the panel, taking the amounts
        /// from EtoUIProperties; the inner button is 24 high in both.
        /// </summary>
        public ApeColorPickerButtonNew(Color value)
        {
            _color = value;
            this.colorButton = new Button();
            this.colorButton.Height = 24;
            this.colorButton.BackgroundColor = value;
            this.colorButton.Click += OnButtonClicked;
            Content = this.colorButton;
            Padding = new Padding(EtoUIProperties.RowCellHorizontalPadding, EtoUIProperties.MinPadding, 0, EtoUIProperties.MinPadding);
        }



        protected override void OnShown(EventArgs e)
        {
            colorButton.BackgroundColor = _color;
        }

        private void OnButtonClicked(object sender, EventArgs e)
        {
            isSliderDragging = true;
            var picker = new ColorDialog
            {
                Color = _color
            };

            var oldValue = _color;

            picker.ColorChanged += (s, args) =>
            {
                Value = picker.Color;
            };

            // ShowDialog blocks until the dialog closes, so oldValue still holds the color from
            // before any preview.
            if (picker.ShowDialog(this) == DialogResult.Ok)
            {
                isSliderDragging = false;
                Value = picker.Color;
            }
            else
            {
                isSliderDragging = false;
                Value = oldValue;
            }
        }

        #endregion
    }
}
