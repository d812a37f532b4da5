/*
 * Shows a color as the button's background and lets the user change it through a modal ColorDialog
 * opened on click. While the dialog is open, each color the user moves to goes through Value, so
 * ValueChanged fires live, and isSliderDragging stays true until the dialog closes. Ok keeps the
 * picked color. Any other result writes back the color from before the click, which raises
 * ValueChanged again if a preview had changed it.
 */
using System;
using Eto.Drawing;
using Eto.Forms;

namespace Soltavex.Ape.UI
{
    public class ApeColorPickerButton : Button
    {
        public bool isSliderDragging = false;
        public new Color Value
        {
            get => _color;

            set
            {
                // Equal colors return early, so ValueChanged fires only for a real change.
                if (_color == value)
                {
                    return;
                }

                _color = value;
                this.BackgroundColor = _color;
                ValueChanged?.Invoke(this, new EventArgs());
            }
        }

        public event EventHandler<EventArgs> ValueChanged;

        #region Control

        private Color _color = Color.FromArgb(255, 255, 255, 255);

        public ApeColorPickerButton()
        {
            this.BackgroundColor = Color.FromArgb(255, 255, 255);
            this.Click += OnButtonClicked;
        }

        public ApeColorPickerButton(Color value)
        {
            _color = value;
            this.BackgroundColor = value;
            this.Click += OnButtonClicked;
        }



        protected override void OnShown(EventArgs e)
        {
            BackgroundColor = _color;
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

            if (picker.ShowDialog(this) == DialogResult.Ok)
            {
                // The flag is cleared before the final assignment. If the last live preview
                // already equals the chosen color, the setter returns early and no ValueChanged is
                // raised while the flag is false.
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
