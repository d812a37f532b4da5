// Stand-in for the Grasshopper canvas (McNeel's Grasshopper.dll, Grasshopper.GUI namespaces).
// There is no canvas window here: these types exist for the attributes code that draws, and
// drawing does nothing.
using Grasshopper.Kernel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Grasshopper.GUI.Canvas
{
    public enum GH_CanvasChannel
    {
        First = 0,
        Groups = 10,
        Wires = 20,
        Objects = 30,
        Overlay = 40,
        Last = 50,
    }

    public enum GH_Palette
    {
        Normal = 0,
        Grey = 1,
        Black = 2,
        White = 3,
        Blue = 4,
        Pink = 5,
        Brown = 6,
        Transparent = 7,
        Hidden = 8,
        Locked = 9,
        Warning = 10,
        Error = 11,
    }

    public partial class GH_Painter
    {
    }

    public partial class GH_Canvas
    {
        /// <summary>
        /// Both fades are fixed at fully opaque here, while Grasshopper's canvas lowers them as the
        /// view zooms out.
        /// </summary>
        public static int ZoomFadeLow => 255;
        public static int ZoomFadeMedium => 255;

        public GH_Document Document { get; set; }
        public GH_Painter Painter { get; } = new GH_Painter();
        /// <summary>
        /// Always null in this stub, while Grasshopper's canvas gives the Graphics it paints with.
        /// </summary>
        public Graphics Graphics => null;

        /// <summary>
        /// Both do nothing here, while the real canvas, a Windows Forms control, repaints.
        /// </summary>
        public void Refresh() { }
        public void Invalidate() { }
    }

    public partial class GH_Capsule : IDisposable
    {
        private GH_Capsule(RectangleF box, GH_Palette palette)
        {
            Box = box;
            Palette = palette;
        }

        public RectangleF Box { get; }
        public GH_Palette Palette { get; }

        public static GH_Capsule CreateCapsule(RectangleF box, GH_Palette palette) => new GH_Capsule(box, palette);

        public static GH_Capsule CreateCapsule(RectangleF box, GH_Palette palette, int radius, int highlight) => new GH_Capsule(box, palette);

        public void AddInputGrip(float y) { }
        public void AddOutputGrip(float y) { }
        public void AddInputGrip(PointF point) { }
        public void AddOutputGrip(PointF point) { }

        /// <summary>
        /// Draws nothing in this stub, unlike Grasshopper, which paints the capsule.
        /// </summary>
        public void Render(Graphics graphics, bool selected, bool locked, bool hidden) { }

        public void Render(Graphics graphics, Color colour) { }

        public void Dispose() { }
    }
}

namespace Grasshopper.GUI
{
    public partial class GH_CanvasMouseEvent
    {
        public GH_CanvasMouseEvent(MouseButtons button, PointF canvasLocation)
        {
            Button = button;
            CanvasLocation = canvasLocation;
        }

        public MouseButtons Button { get; }
        public PointF CanvasLocation { get; }
    }

    public static partial class GH_TextRenderingConstants
    {
        public static StringFormat CenterCenter => new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
    }
}

namespace Grasshopper.Kernel
{
    public static partial class GH_FontServer
    {
        public static Font Standard => new Font(FontFamily.GenericSansSerif, 8f);
        public static Font StandardAdjusted => Standard;
        public static Font Small => new Font(FontFamily.GenericSansSerif, 6f);

        /// <summary>A width estimate: there is no screen to measure on.</summary>
        public static int StringWidth(string text, Font font) => string.IsNullOrEmpty(text) ? 0 : (int)Math.Ceiling(text.Length * font.Size * 0.6);
    }

    public abstract partial class GH_Attributes<T>
    {
        /// <summary>Where wires leave: the middle of the right edge.</summary>
        public virtual PointF OutputGrip => new PointF(Bounds.Right, (Bounds.Top + Bounds.Bottom) / 2);

        protected void RenderIncomingWires(Grasshopper.GUI.Canvas.GH_Painter painter, IEnumerable<IGH_Param> sources, GH_ParamWireDisplay style) { }
    }
}
