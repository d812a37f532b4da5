/*
 * Draws a surface as a shaded mesh with black wireframe edges in the overlay pass, on top of the
 * rendered scene. The mesh and material are built once in the constructor, so the surface itself
 * is kept only for the bounding box.
 */
using Rhino.Display;
using Rhino.Geometry;
using System.Drawing;

namespace Soltavex.Ape.Display
{
    class SurfaceDisplay : DisplayObject
    {
        private Mesh _mesh;
        private Surface surface { get; set; }
        private Color color { get; set; } = Color.Black;
        private DisplayMaterial displayMaterial;

        public SurfaceDisplay(Surface surface)
        {
            this.surface = surface;
            // Mesh.CreateFromSurface uses default meshing settings; the mesh is not rebuilt later.
            _mesh = Mesh.CreateFromSurface(surface);
            // The color-less constructor uses a default DisplayMaterial, not the Black default of
            // the color property.
            displayMaterial = new DisplayMaterial();
        }

        public SurfaceDisplay(Surface surface, Color color)
        {
            this.surface = surface;
            this.color = color;
            _mesh = Mesh.CreateFromSurface(surface);
            // A transparency of 0 makes the surface fully opaque.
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
            // Wires are black whatever fill color was chosen.
            e.Display.DrawMeshWires(_mesh, Color.Black);
        }

        protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
        {
            e.IncludeBoundingBox(surface.GetBoundingBox(true));
        }
    }
}
