/*
 * Wraps a button that shows a System.Drawing color and opens an Eto ColorDialog when clicked.
 * Value holds the System.Drawing color and raises PropertyChanged and ValueChanged. EtoColor holds
 * the Eto copy, which is bound to the button's background. While the dialog is open, each color
 * change is pushed into both properties at once. On cancel, both are put back to the values saved
 * before the dialog opened.
 */
using ApeCommon.Adapters;
using Eto.Drawing;
using Eto.Forms;
using System;

namespace Soltavex.Ape.UI
{
    public class EtoColorPickerButton : ApeEtoCustomBase<System.Drawing.Color>
    {
        #region Properties

        private System.Drawing.Color _value;
        /// <summary>
        /// Setting an equal color returns early, so no events fire. System.Drawing.Color equality
        /// also compares name and known-color state, so a named color and an unnamed one with the
        /// same ARGB count as different. With SuspendUpdate set, the color is still stored, but
        /// neither PropertyChanged nor ValueChanged is raised.
        /// </summary>
        public System.Drawing.Color Value
        {
            get => _value;
            set
            {
                if (value == _value)
                {
                    return;
                }

                _value = value;

                if (!this.SuspendUpdate)
                {
                    OnPropertyChanged(nameof(Value));
                    this.ValueChanged?.Invoke(this, new EventArgs());
                }
            }
        }

        public bool SuspendUpdate { get; set; }

        public bool IsDragging { get; set; }

        private Color _etoColor;
        public Color EtoColor
        {
            get => _etoColor;
            set
            {
                if (value == _etoColor)
                {
                    return;
                }
                _etoColor = value;
                OnPropertyChanged(nameof(EtoColor));
            }
        }

        public Button ColorButton { get; set; }
        #endregion

        public event EventHandler<EventArgs> ValueChanged;

        #region Constructor
        public EtoColorPickerButton(System.Drawing.Color color)
        {
            Value = color;
            // Value is set before ColorButton exists, so the button gets its first background
            // through the EtoColor binding made below.
            EtoColor = ColorConversions.ConvertToEto(Value);

            ColorButton = new Button();
            ColorButton.Height = EtoUIProperties.InputControlHeight;
            ColorButton.Click += OnButtonClicked;

            ColorButton.Bind(p => p.BackgroundColor, this, p => p.EtoColor);

            this.Padding = new Padding(EtoUIProperties.RowCellHorizontalPadding, EtoUIProperties.MinPadding, 0, EtoUIProperties.MinPadding);
            
            Content = ColorButton;
        }

        protected override void OnShown(EventArgs e)
        {
            ColorButton.BackgroundColor = ColorConversions.ConvertToEto(Value);
        }
        #endregion

        #region Methods
        private void OnButtonClicked(object sender, EventArgs e)
        {
            IsDragging = true;
            // Both colors are saved before the dialog opens because the ColorChanged handler
            // overwrites Value and EtoColor as the user picks; the cancel branch restores them
            // from these copies.
            var oldEtoColor = EtoColor;
            var oldColor = ColorConversions.ConvertToEto(Value);

            var picker = new ColorDialog();
            picker.Color = oldColor;
            picker.ColorChanged += (s, args) =>
            {
                Value = ColorConversions.ConvertToSystem(picker.Color);
                EtoColor = picker.Color;
            };
            // ShowDialog blocks until the dialog closes, so IsDragging stays true for the whole
            // time the picker is open.
            var result = picker.ShowDialog(this);
            if (result == DialogResult.Ok)
            {
                IsDragging = false;
                Value = ColorConversions.ConvertToSystem(picker.Color);
                EtoColor = picker.Color;
            }
            else
            {
                IsDragging = false;
                Value = ColorConversions.ConvertToSystem(oldColor);
                EtoColor = oldEtoColor;
            }
        }
        #endregion
    }
}
