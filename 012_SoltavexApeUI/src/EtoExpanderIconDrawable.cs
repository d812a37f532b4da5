/*
 * A 10-by-10 Drawable that paints an expanded or collapsed arrow from embedded resources and flips
 * between them on a mouse release. IsExpanded is the one place the state changes: it reloads the
 * icon, raises ExpandedChanged and invalidates so that OnPaint draws the new image. Hover tracking
 * only decides whether a release toggles.
 */
using Eto.Drawing;
using Eto.Forms;
using System;
using System.Reflection;
using System.Linq;

namespace Soltavex.Ape.UI
{
    internal class EtoExpanderIconDrawable : Drawable
    {
        bool _expanded = true;
        bool _hovered;
        Icon _icon;
        /// <summary>
        /// Public static and applied in the constructor, so changing it affects only instances
        /// created afterwards.
        /// </summary>
        public static Size SIZE = new Size(10, 10);

        public bool IsExpanded
        {
            get => _expanded;
            set
            {
                if (_expanded != value)
                {
                    _expanded = value;
                    _icon = GetIcon(_expanded);
                    ExpandedChanged?.Invoke(this, EventArgs.Empty);
                    Invalidate();
                }
            }
        }

        public bool Hovered 
        { 
            get => _hovered;
            set
            {
                // Hover changes do not repaint; the flag only gates OnMouseUp.
                if (_hovered != value)
                {
                    _hovered = value;
                }
            }
        }

        public EtoExpanderIconDrawable()
        {
            _icon = GetIcon(IsExpanded);

            Size = SIZE;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if(_icon != null)
                e.Graphics.DrawImage(_icon, 0f, 0f, Size.Width, Size.Height);
        }

        public event EventHandler ExpandedChanged;

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // MouseLeave clears Hovered, so a press that ends with the pointer outside the control
            // does not toggle.
            if (Hovered)
                IsExpanded = !IsExpanded;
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

        private static Bitmap GetEmbeddedImage(string name)
        {
            // Single throws if no resource name, or more than one, ends with the given name.
            return Bitmap.FromResource(Assembly.GetExecutingAssembly().GetManifestResourceNames().Single(str => str.EndsWith(name)));
        }

        private static Icon GetIcon(bool expanded)
        {
            Icon result = null;

            if (expanded)
            {
                result = new Icon(1, GetEmbeddedImage("etoIcons_ExpanderExpanded.png"));
            }
            else
            {
                result = new Icon(1, GetEmbeddedImage("etoIcons_ExpanderCollapsed.png"));
            }

            return result;
        }
    }
}
