/*
 * Meshes a surface once at construction and draws that mesh as an overlay, shaded with a display
 * material and outlined with black wires. The bounding box comes from the original surface rather
 * than the mesh.
 */
using Rhino;
using Rhino.Display;
using Rhino.Geometry;

using System.Drawing;

namespace Soltavex.Acapulco.Display
{
    /// <summary>
    /// 
    /// Generic class for displaying a Surface and a mesh.
    /// Helpful for displaying cutting planes.
    /// Not the best for a large set of data.
    ///Use DisplayPipeline for that instead.
    /// </summary>
    class SurfaceDisplay : DisplayObject
    {
        Mesh _mesh;

        Surface surface { get; set; }

        Color color { get; set; } = Color.Black;

        /// <summary>
        /// The single-argument constructor uses DisplayMaterial's defaults, so the color field
        /// plays no part in its shading.
        /// </summary>
        DisplayMaterial displayMaterial;

        public SurfaceDisplay(Surface surface)
        {
            this.surface = surface;
            // The mesh is built only here, so later changes to the surface object do not reach
            // what is drawn.
            _mesh = Mesh.CreateFromSurface(surface);

            displayMaterial = new DisplayMaterial();
        }

        public SurfaceDisplay(Surface surface, Color color)
        {
            this.surface = surface;
            this.color = color;

            _mesh = Mesh.CreateFromSurface(surface);

            // A transparency of 0 gives an opaque material in this colour; the three-argument
            // constructor passes its own value through instead.
            displayMaterial = new DisplayMaterial(color, 0);

        }

        public SurfaceDisplay(Surface surface, Color color, double transparency)
        {
            this.surface = surface;
            this.color = color;

            _mesh = Mesh.CreateFromSurface(surface);

            displayMaterial = new DisplayMaterial(color, transparency);

        }

        protected override void DrawOverlay(DrawEventArgs e)
        {
            e.Display.DrawMeshShaded(_mesh, displayMaterial);

            e.Display.DrawMeshWires(_mesh, Color.Black);
        }

        protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
        {
            e.IncludeBoundingBox(surface.GetBoundingBox(true));
        }
    }
}
