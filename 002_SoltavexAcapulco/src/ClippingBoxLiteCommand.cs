using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Soltavex.RhinoUtils;
using Rhino.Geometry;
using Rhino.UI;
using System;
using System.Runtime.InteropServices;

namespace Soltavex.Acapulco
{
    [Guid("C2BAF750-2B98-424E-B0A1-A13D0BA5D4AD")]
    public class ClippingBoxLiteCommand : Command
    {
        private const string LAYERNAME = "acClippingBox";
        static ClippingBoxLiteCommand _instance;
        public ClippingBoxLiteCommand()
        {
            // Rhino only creates one instance of each command class defined in a
            // plug-in, so it is safe to store a refence in a static property.
            _instance = this;
        }

        ///<summary>The only instance of this command.</summary>
        public static ClippingBoxLiteCommand Instance
        {
            get { return _instance; }
        }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName
        {
            get { return LAYERNAME; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            Brep boxBrep = Breps.CreateBoxCenterCornerHeight();

            if (!boxBrep.IsValid)
            {
                return Result.Failure;
            }

            if (doc.Views.ActiveView == null)
            {
                return Result.Failure;
            }

            var currentLayer = doc.Layers.CurrentLayer;
            // The command name doubles as the layer name.
            if (doc.Layers.FindName(LAYERNAME) == null)
            {
                Layer clippingBoxLayerNew = new Layer();
                clippingBoxLayerNew.Name = LAYERNAME;
                clippingBoxLayerNew.Color = System.Drawing.Color.FromArgb(105, 105, 105);
                doc.Layers.Add(clippingBoxLayerNew);
            }

            var cbLayer = doc.Layers.FindName(LAYERNAME);
            int clippingBoxLayerIndex = cbLayer.Index;
            // The layer is made current while the box is built and restored afterwards, so the
            // user's current layer is unchanged.
            doc.Layers.SetCurrentLayerIndex(clippingBoxLayerIndex, true);

            var att = new ObjectAttributes();
            att.LayerIndex = clippingBoxLayerIndex;

            var clippingBox = new ClippingBoxObject(boxBrep, doc, att);

            // Each run adds a new group under the same name, and no number tag is stored, so boxes
            // placed here are not found by acClippingBoxFull.
            int groupIndex = doc.Groups.Add("clippingBox");
            doc.Groups.AddToGroup(groupIndex, clippingBox.planesID);

            // Set current layer back to original state
            doc.Layers.SetCurrentLayerIndex(currentLayer.Index, true);
            doc.Views.Redraw();

            // The layer is hidden after the redraw, so the box geometry is not shown but its
            // planes are still created.
            cbLayer.IsVisible = false;

            return Result.Success;
        }
    }
}
