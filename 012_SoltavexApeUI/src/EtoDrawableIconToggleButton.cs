/*
 * Turns the icon button into a two-state toggle. Each click flips Checked, and the Checked setter
 * swaps the painted icon between the checked and unchecked icons, switches the button colour,
 * raises Toggled and repaints. Before the first flip the painted icon is whatever the base Image
 * or Icon holds, not CheckedIcon, so both need setting for the first look to match.
 */
using System;
using Eto.Drawing;
using Eto.Forms;

namespace Soltavex.Ape.UI
{
    public class EtoDrawableIconToggleButton : EtoDrawableIconButton
    {
        private Icon _checkedIcon;
        private Icon _uncheckedIcon;
        private Color _buttonColor;
        /// <summary>
        /// Starts true, so the first click unchecks.
        /// </summary>
        protected bool _checked = true;

        public event EventHandler Toggled;

        public EtoDrawableIconToggleButton() : base() 
        {
            // Click flips Checked, so every effect of a toggle runs through the setter.
            this.Click += (o, e) => { this.Checked = !this.Checked; };
        }

        public bool Checked
        {
            get => _checked;
            set
            {
                // don't check if we're already checked
                if (_checked == value)
                    return;

                _checked = value;
                // If the matching icon was never set, _icon becomes null and OnPaint draws no
                // icon.
                _icon = _checked ? _checkedIcon : _uncheckedIcon;
                
                // tell the Button to cache.
                if (_checked) 
                    ButtonColor = _buttonColor;
                else
                {
                    // Stores the current button colour before the hover colour is shown, so that
                    // checking again restores it.
                    _buttonColor = ButtonColor;
                    ButtonColor = HoverColor;
                }

                Toggled?.Invoke(this, EventArgs.Empty);

                this.Invalidate(); // draw the button 
            }
        }

        public Bitmap CheckedImage
        {
            get => _checkedIcon?.GetFrame(1, null).Bitmap;
            set => _checkedIcon = new Icon(1, value);
        }
        
        public Bitmap UncheckedImage
        {
            get => _uncheckedIcon?.GetFrame(1, null).Bitmap;
            set => _uncheckedIcon = new Icon(1, value);
        }

        public Icon CheckedIcon
        {
            get => _checkedIcon;
            set => _checkedIcon = value;
        }
        
        public Icon UncheckedIcon
        {
            get => _uncheckedIcon;
            set => _uncheckedIcon = value;
        }

    }
}
