/*
 * Draws its own button on a Drawable: a rounded rectangle filled with ButtonColor, or with
 * HoverColor while the mouse is over it, and outlined in a gray that shows the pressed, enabled or
 * disabled state. The outline path is cached in _border and rebuilt whenever CornerRadius or the
 * size changes, so painting only reuses it. Mouse enter and leave drive Hovered, which repaints. A
 * press marks _clicked, and a release fires Command and then Click only if the pointer is still
 * over the control.
 */
using System;
using Eto.Drawing;
using Eto.Forms;

namespace Soltavex.Ape.UI
{
    public class EtoDrawableButton:Drawable
    {
        internal static Color BORDER_COLOR = Color.FromArgb(110, 110, 110, 255);
        internal static Color BORDER_COLOR_ONCLICK = Color.FromArgb(70, 70, 70, 255);
        internal static Color BORDER_COLOR_DISABLED = Color.FromArgb(190, 190, 190, 255);
        internal bool _hovered;
        internal bool _clicked;
        internal float _cornerRadius;
        internal IGraphicsPath _border;
        public System.Windows.Input.ICommand Command;
        public bool DrawHoverEffect { get; set; } = true;
        public bool DrawBorder { get; set; } = true;
        /// <summary>
        /// An alpha of 75 out of 255 makes the hover fill translucent.
        /// </summary>
        public Color HoverColor { get; set; } = Color.FromArgb(100,149,237,75);

        internal event EventHandler Click;


        public EtoDrawableButton()
        {
            _border = CalculateBorderPath(_cornerRadius);
        }

        public Color ButtonColor { get; set; }

        public float CornerRadius 
        { 
            get => _cornerRadius;
            set
            {
                if(_cornerRadius == value) 
                    return;
                _cornerRadius = value;
                _border = CalculateBorderPath(value);
            }
        }

        public bool Hovered 
        {
            get => _hovered;
            set
            {
                if(_hovered == value) 
                    return;
                _hovered = value;
                Invalidate();
            }
        }

        internal IGraphicsPath CalculateBorderPath(float radius)
        {
            // The path spans Width-1 by Height-1 from the origin, so a 20 by 20 button gets a 19
            // by 19 rounded rectangle whose right and bottom strokes stay on the control.
            return GraphicsPath.GetRoundRect(new RectangleF(new SizeF(Width-1, Height-1)), radius);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // When the control is hovered and DrawHoverEffect is off, nothing is filled, not even
            // ButtonColor.
            if(Hovered)
            {
                if(DrawHoverEffect)
                {
                    e.Graphics.FillPath(HoverColor, _border);
                }
            }
            else
            {
                e.Graphics.FillPath(ButtonColor, _border);
            }

            if(DrawBorder)
            {
                // The pressed state outranks the enabled state, so the darker border shows while
                // the button is held, whatever Enabled is.
                if(_clicked)
                {
                    e.Graphics.DrawPath(BORDER_COLOR_ONCLICK, _border);
                }
                else if(Enabled)
                {
                    e.Graphics.DrawPath(BORDER_COLOR, _border);
                }
                else
                {
                    e.Graphics.DrawPath(BORDER_COLOR_DISABLED, _border);
                }
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            _border = CalculateBorderPath(CornerRadius);
        }

        protected override void OnMouseEnter(MouseEventArgs e)
        {
            base.OnMouseEnter(e);
            Hovered = true;
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            base.OnMouseLeave(e);
            Hovered = false;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if(Hovered)
            {
                _clicked = true;
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {

            base.OnMouseUp(e);
            // _clicked is cleared on every release, so releasing outside the control drops the
            // pressed border without running Command or Click.
            _clicked = false;
            if(Hovered)
            {
                Command?.Execute(null);
                Click?.Invoke(this, EventArgs.Empty);
            }
            Invalidate();
        }

 
    }
}
