using Rhino.Display;
using Rhino.Geometry;
using System.Collections.Generic;
using System.Drawing;
using Rhino.DocObjects;
using Rhino;
using Soltavex.Ape.RhinoUtils.Utilities;

namespace Soltavex.Ape.Data
{
    /// <summary>
    /// Singleton conduit that previews a block's geometry in the viewport while it is being edited.
    /// </summary>
    public class ApeDisplayConduit : DisplayConduit
    {

        List<GeometryBase> displayGeometries;
        List<ObjectAttributes> attributes;

        //Default color for untagged geometries
        Color DefaultDisplayColor { get; } = Color.Red;
        /// <summary>
        /// Created lazily by Instance; every static helper goes through that one object.
        /// </summary>
        private static ApeDisplayConduit apeDisplay;

        private ApeDisplayConduit()
        {
            displayGeometries = new List<GeometryBase>();
            attributes = new List<ObjectAttributes>();
        }
        public static ApeDisplayConduit Instance { get { return apeDisplay ?? (apeDisplay = new ApeDisplayConduit()); } }

        /// <summary>
        /// Replaces current geometries being displayed
        /// </summary>
        /// <param name="geometries">geometries to be displayed</param>
        public static void ReplaceGeometry(List<GeometryBase> geometries)
        {
            // Drawing is paused while the list is swapped and the previous enabled state is
            // restored afterwards.
            bool enabled = Instance.Enabled;

            if (Instance.Enabled) Instance.Enabled = false;

            // The list is used as given, so the caller must not change it while it is displayed.
            Instance.displayGeometries = geometries;

            Instance.Enabled = enabled;
        }

        /// <summary>
        /// replaces current display geometries and their attributes
        /// </summary>
        /// <param name="geometries"></param>
        /// <param name="atts"></param>
        public static void ReplaceGeometry(List<GeometryBase> geometries, List<ObjectAttributes> atts)
        {
            // Attributes are set before the geometry so both lists are in place when drawing
            // resumes.
            Instance.attributes = atts;
            ReplaceGeometry(geometries);
        }

        /// <summary>
        /// Removes current display geometries
        /// </summary>
        public static void Clear()
        {
            // Disables drawing before emptying the lists, and leaves the conduit disabled
            // afterwards.
            Instance.Enabled = false;
            Instance.displayGeometries.Clear();
            Instance.attributes.Clear();
        }

        /// <summary>
        /// Applies transform to current geometry
        /// </summary>
        /// <param name="xForm">Transform to apply</param>
        public void Transform(Transform xForm)
        {
            // The transform changes the stored geometries in place; drawing is paused so no frame
            // shows them half moved.
            bool enabled = this.Enabled;

            if (this.Enabled)
                this.Enabled = false;

            foreach (var item in displayGeometries)
            {
                item.Transform(xForm);
            }
            this.Enabled = enabled;
        }

        /// <summary>
        /// Calls drawing function for each geometry
        /// </summary>
        /// <param name="e">DrawEventArgs</param>
        protected override void PostDrawObjects(DrawEventArgs e)
        {
            for (int i = 0; i < displayGeometries.Count; i++)
            {
                var item = displayGeometries[i];
                Color c = DefaultDisplayColor;

                // Per-item colors are used only when there is one attribute for each geometry;
                // otherwise everything is drawn in the default color.
                if (attributes.Count == displayGeometries.Count)
                {
                    c = GetFromAttribute(attributes[i]);
                }

                // Black becomes near-white, presumably so it stays visible against a dark
                // background.
                if (c == Color.Black)
                    c = Color.FromArgb(252, 252, 252);

                DrawObject(e.Display, item, c, 0.3, 2);
            }
        }

        /// <summary>
        /// Draws Geometries
        /// </summary>
        /// <param name="pipeline">DisplayPipeline</param>
        /// <param name="geometryBase">GeometryBase to Draw</param>
        /// <param name="color">Color of Object</param>
        /// <param name="transparency"> Transparency factor</param>
        /// <param name="thickness">Thickness</param>
        private void DrawObject(DisplayPipeline pipeline, GeometryBase geometryBase, Color color, double transparency, int thickness)
        {
            // The 0.3 transparency only affects shaded breps, surfaces and meshes; curves, points
            // and dots are drawn opaque.
            DisplayMaterial display = new DisplayMaterial(color, transparency);

            switch (geometryBase)
            {
                case Brep brep:
                    pipeline.DrawBrepShaded(brep, display);
                    break;

                case Extrusion ext:
                    pipeline.DrawBrepShaded(ext.ToBrep(), display);
                    break;

                case Curve curve:
                    pipeline.DrawCurve(curve, color, thickness);
                    break;

                case Rhino.Geometry.Point point:
                    pipeline.DrawPoint(point.Location, PointStyle.RoundSimple, thickness, color);
                    break;

                case Surface surface:
                    pipeline.DrawBrepShaded(surface.ToBrep(), display);
                    break;

                case TextDot td:
                    pipeline.DrawDot(td.Point, td.Text);
                    break;

                case Mesh mesh:
                    pipeline.DrawMeshShaded(mesh, display);
                    break;
                // Geometry types not listed here are skipped silently.
                default:
                    break;
            }
        }

        /// <summary>
        /// gets color from Attribute
        /// </summary>
        /// <param name="attributes">ObjectAttributes of target geometry</param>
        /// <returns>Color of target geometry</returns>
        private Color GetFromAttribute(ObjectAttributes attributes)
        {
            //Check if material or colour is used to display
            if (attributes.ColorSource == ObjectColorSource.ColorFromObject)
                return attributes.ObjectColor;
            else if (attributes.ColorSource == ObjectColorSource.ColorFromLayer)
            {
                // A layer index with no matching layer falls through to the default color.
                var layer = SoltavexApePlugIn.Doc.Layers.FindIndex(attributes.LayerIndex);
                if (layer != null)
                    return layer.Color;
            }

            //default Color
            return DefaultDisplayColor;
        }

        /// <summary>
        /// Includes all geometries in the display for calculation
        /// </summary>
        /// <param name="e"></param>
        protected override void CalculateBoundingBox(CalculateBoundingBoxEventArgs e)
        {
            // Enlarges the view bounds so the preview geometry is not clipped.
            foreach (var item in displayGeometries)
            {
                e.IncludeBoundingBox(item.GetBoundingBox(true));
            }
        }
    }
}
