using System.Linq;
using Eto.Drawing;
using Eto.Forms;

namespace Soltavex.Ape.UI
{
    /// <summary>
    /// We need to make our own button because EtoForms throws a hissy fit when a button is disabled.
    /// This control uses its own custom drawn overlay, much like we do with <see cref="EtoDrawableButton"/>.
    /// </summary>
    /// <remarks>
    /// This is one of the button types you should use in favour of a native <see cref="Button"/>.
    /// </remarks>
    public class EtoDrawableIconButton : EtoDrawableButton
    {
        /// <summary>
        /// Used when the button is enabled, or when it is disabled and no disabled icon is set.
        /// </summary>
        protected Icon _icon;
        protected Icon _disabledIcon;
        /// <summary>
        /// Inset in pixels on each side when a border is drawn. For the frame size it is truncated,
        /// so 2.5 becomes 2, while the drawing rectangle keeps the fraction.
        /// </summary>
        public float ImageOffset { get; set; } = 2.5f;

        public EtoDrawableIconButton()
        {
        }

        public EtoDrawableIconButton(Bitmap icon)
        {
            // A bitmap is wrapped as a single frame at scale 1.
            _icon = new Icon(1, icon);
        }

        public EtoDrawableIconButton(Icon icon)
        {
            _icon = icon;
        }

        public Bitmap Image
        {
            // Returns the scale-1 frame, or null when no icon is set.
            get => _icon?.GetFrame(1, null).Bitmap;
            set => _icon = new Icon(1, value);
        }

        public Icon Icon
        {
            get => _icon;
            set => _icon = value;
        }

        public Icon DisabledIcon
        {
            get => _disabledIcon;
            set => _disabledIcon = value;
        }
        /// <summary>
        /// Draws the base button first, then the icon on top of it.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            var icon = _icon;
            // A disabled button keeps the normal icon if no disabled icon is given.
            if (Enabled == false && _disabledIcon != null)
                icon = _disabledIcon;

            if (icon != null)
            {
                // Without a border the icon fills the whole control with no inset and keeps the
                // current interpolation.
                if (DrawBorder == false)
                {
                    e.Graphics.DrawImage(icon, 0, 0, Size.Width, Size.Height);
                    return;
                }

                // save the image interpolation from the previous graphics state
                var previousInterpolation = e.Graphics.ImageInterpolation;

                e.Graphics.ImageInterpolation = ImageInterpolation.High;
                // Example: a 24x24 button with an offset of 2.5 requests a 20x20 frame and draws
                // it at 2.5 into a 19x19 rectangle.
                var iconFrame = icon.GetFrame(1, new Size(Size.Width - (int)ImageOffset * 2, Size.Height - (int)ImageOffset * 2));
                e.Graphics.DrawImage(iconFrame.Bitmap, ImageOffset, ImageOffset, Size.Width - ImageOffset * 2, Size.Height - ImageOffset * 2);

                // reset image interpolation to the previous value
                e.Graphics.ImageInterpolation = previousInterpolation;
            }
        }
    }
}
