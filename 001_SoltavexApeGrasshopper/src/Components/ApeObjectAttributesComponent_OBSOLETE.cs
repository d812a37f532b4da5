/*
 * Combines six single inputs into one ApeObjectAttributes value: object name, layer name, layer
 * colour, object colour, wire density and colour source. It returns that value on its only output.
 * It stays hidden from the toolbar.
 */
using Grasshopper.Kernel;
using Soltavex.Ape.Core.Elements.Hopper.CustomData;
using Soltavex.Ape.Core.Elements.Hopper.CustomParams;
using Soltavex.Ape.Grasshopper.CustomData;
using System;
using System.Drawing;

namespace Soltavex.Ape.Grasshopper.Components
{
    [Obsolete]
    public class ApeObjectAttributesComponent_OBSOLETE : GH_Component
    {
        /// <summary>
        /// This fixed Guid is what links component entries in saved documents to this class, so it
        /// must not change.
        /// </summary>
        public override Guid ComponentGuid => new Guid("A8EF88D4-D4C8-44BE-A4F5-C56BDE6D9942");
        protected override System.Drawing.Bitmap Icon => Properties.Resources.release_ObjectProperties;
        public override GH_Exposure Exposure => GH_Exposure.hidden;
        public ApeObjectAttributesComponent_OBSOLETE()
            : base(
                    "Ape Attributes",
                    "Ape Attributes",
                    "Adaptive Parts Environment Attributes (Ape Attributes) \nDefines the Attributes for Adaptive Parts Geometry.",
                    "Adaptive Parts", "Elements")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            pManager.AddTextParameter("Name", "N", "Name of the Adaptive Part", GH_ParamAccess.item, "");
            pManager.AddTextParameter("LayerName", "LN", "Name of the layer of the Adaptive Part", GH_ParamAccess.item, "");
            pManager.AddColourParameter("LayerColor", "LC", "Color of the layer of the Adaptive Part", GH_ParamAccess.item, Color.Empty);
            pManager.AddColourParameter("ObjectColor", "OC", "Object color of the Adaptive Part", GH_ParamAccess.item, Color.Empty);
            // A wire density of -1 is the value used when nothing is connected.
            pManager.AddIntegerParameter("WireDensity", "D", "Wire density of the Adaptive Part, when drawn", GH_ParamAccess.item, -1);
            pManager.AddParameter(new ColorSourceParam(Category, SubCategory), "ColorSource", "S", "Color source to use when displaying", GH_ParamAccess.item);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new ApeObjectAttributeParam(Category, SubCategory), "Attributes", "A", "Attributes for Adaptive Parts", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            string name = "";
            string layerName = "";
            Color layerColor = Color.Empty;
            Color objectColor = Color.Empty;
            int wireDensity = -1;
            ColorSourceGoo colorSource = null;

            // Any input that cannot be read ends the solve with no output set.
            if (!DA.GetData(0, ref name))
                return;
            if (!DA.GetData(1, ref layerName))
                return;
            if (!DA.GetData(2, ref layerColor))
                return;
            if (!DA.GetData(3, ref objectColor))
                return;
            if (!DA.GetData(4, ref wireDensity))
                return;

            // The colour source has no default, so an unconnected input stops here, and
            // colorSource.Value is read only after a successful fetch.
            if (!DA.GetData(5, ref colorSource))
                return;

            DA.SetData(0, new ApeObjectAttributes()
            {
                ColorSource = colorSource.Value,
                LayerColor = layerColor,
                LayerName = layerName,
                ObjectColor = objectColor,
                WireDensity = wireDensity,
                ObjectName = name
            });
        }
    }
}
