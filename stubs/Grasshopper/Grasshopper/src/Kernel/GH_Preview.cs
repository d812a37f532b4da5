// Stand-in for Grasshopper's preview and bake contracts (McNeel's Grasshopper.dll). There is no
// viewport here: the argument objects carry colours only and drawing does nothing.
using Rhino;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Grasshopper.Kernel
{
    public partial interface IGH_PreviewData
    {
        BoundingBox ClippingBox { get; }
        void DrawViewportWires(GH_PreviewWireArgs args);
        void DrawViewportMeshes(GH_PreviewMeshArgs args);
    }

    public partial interface IGH_BakeAwareData
    {
        bool BakeGeometry(RhinoDoc doc, ObjectAttributes att, out Guid obj_guid);
    }

    public partial interface IGH_PreviewArgs
    {
        DisplayPipeline Display { get; }
        RhinoViewport Viewport { get; }
        Color WireColour { get; }
        Color WireColour_Selected { get; }
        DisplayMaterial ShadeMaterial { get; }
        DisplayMaterial ShadeMaterial_Selected { get; }
    }

    public partial interface IGH_PreviewObject
    {
        bool Hidden { get; set; }
        bool IsPreviewCapable { get; }
        BoundingBox ClippingBox { get; }
        void DrawViewportWires(IGH_PreviewArgs args);
        void DrawViewportMeshes(IGH_PreviewArgs args);
    }

    /// <summary>An object whose user-set state (not its data) can be saved and restored as text.</summary>
    public partial interface IGH_StateAwareObject
    {
        string SaveState();
        void LoadState(string state);
    }

    public partial interface IGH_BakeAwareObject
    {
        bool IsBakeCapable { get; }
        void BakeGeometry(RhinoDoc doc, List<Guid> obj_ids);
        void BakeGeometry(RhinoDoc doc, ObjectAttributes att, List<Guid> obj_ids);
    }

    public partial class GH_PreviewWireArgs
    {
        /// <summary>
        /// The stub's wire arguments carry only a colour and a thickness, while Grasshopper's also
        /// pass the viewport and display pipeline to draw into.
        /// </summary>
        public GH_PreviewWireArgs(Color color, int thickness)
        {
            Color = color;
            Thickness = thickness;
        }

        public Color Color { get; }
        public int Thickness { get; }
    }

    public partial class GH_PreviewMeshArgs
    {
        public GH_PreviewMeshArgs(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }

    /// <summary>Preview arguments of a document with no viewport.</summary>
    public partial class GH_PreviewArgs : IGH_PreviewArgs
    {
        /// <summary>
        /// Display and Viewport stay null unless they are set, whereas in Grasshopper they are the
        /// pipeline and viewport being drawn.
        /// </summary>
        public DisplayPipeline Display { get; set; }
        public RhinoViewport Viewport { get; set; }
        public DisplayMaterial ShadeMaterial { get; set; } = new DisplayMaterial(Color.FromArgb(150, 0, 0), 0.5);
        public DisplayMaterial ShadeMaterial_Selected { get; set; } = new DisplayMaterial(Color.FromArgb(0, 150, 0), 0.5);
        public Color WireColour { get; set; } = Color.FromArgb(150, 0, 0);
        public Color WireColour_Selected { get; set; } = Color.FromArgb(0, 150, 0);
    }
}
