/*
 * Builds Rhino ObjectAttributes from Grasshopper inputs: name, object color, color source, wire
 * density and optional user strings. The layer path and color are resolved through
 * `AddLayerByFullPath` on the active Rhino document. The resulting layer index, or the current
 * layer when none is returned, is stored on the attributes. The output is wrapped in
 * ApeObjectAttributesGoo. A key/value count mismatch produces a warning and no output.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Soltavex.Ape.Core.Elements.Hopper.CustomData;
using Soltavex.Ape.Core.Elements.Hopper.CustomParams;
using Soltavex.Ape.Grasshopper.CustomData;
using Soltavex.Ape.Grasshopper.Properties;
using Soltavex.Ape.RhinoUtils.Extensions;
using Rhino;
using Rhino.DocObjects;

namespace Soltavex.Ape.Grasshopper.Components
{
    public class ApeObjectAttributesComponent : GH_Component
    {
        public ApeObjectAttributesComponent() : base("Ape Attributes", "Ape Attributes", "Adaptive Parts Environment Attributes (Ape Attributes) \nDefines the Attributes for Adaptive Parts Geometry.", "Adaptive Parts", "Elements")
        {
        }

        public override GH_Exposure Exposure => GH_Exposure.secondary;

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Inputs 0 to 4 carry defaults ("", "Default", empty colors, density -1), so their
            // GetData calls normally succeed even when unconnected.
            pManager.AddTextParameter("Name", "N", "Name of the Adaptive Part", GH_ParamAccess.item, "");
            pManager.AddTextParameter("LayerName", "LN", "Name of the layer of the Adaptive Part", GH_ParamAccess.item, "Default");
            pManager.AddColourParameter("LayerColor", "LC", "Color of the layer of the Adaptive Part", GH_ParamAccess.item, Color.Empty);
            pManager.AddColourParameter("ObjectColor", "OC", "Object color of the Adaptive Part", GH_ParamAccess.item, Color.Empty);
            pManager.AddIntegerParameter("WireDensity", "D", "Wire density of the Adaptive Part, when drawn", GH_ParamAccess.item, -1);
            pManager.AddParameter(new ColorSourceParam(Category, SubCategory), "ColorSource", "S", "Color source to use when displaying", GH_ParamAccess.item);
            pManager.AddTextParameter("UserData Keys", "UK", "The keys for user data on the object", GH_ParamAccess.list);
            // Indexes 6 and 7 are the user-data lists. ApeObjectAttributes_Upgrader inserts the
            // same two parameters at these positions for older components.
            pManager[6].Optional = true;
            pManager.AddTextParameter("UserData Values", "UV", "The values for user data on the object. List length must match the keys", GH_ParamAccess.list);
            pManager[7].Optional = true;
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
            int density = -1;
            ColorSourceGoo colorSource = null;
            List<string> keys = new();
            List<string> vals = new();

            if (!DA.GetData(0, ref name))
                return;

            if (!DA.GetData(1, ref layerName))
                return;

            if (!DA.GetData(2, ref layerColor))
                return;

            if (!DA.GetData(3, ref objectColor))
                return;

            if (!DA.GetData(4, ref density))
                return;

            // The color source has no default, so an unconnected ColorSource input stops the
            // solve.
            if (!DA.GetData(5, ref colorSource))
                return;
            // Return values are ignored: missing optional lists stay empty, and 0 keys with 0
            // values passes the check below.
            DA.GetDataList(6, keys);
            DA.GetDataList(7, vals);

            // For example, two keys with one value gives this warning and leaves the output unset.
            if (keys.Count != vals.Count)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    "The number of UserString Keys should match the number of UserString Values");
                return;
            }

            // The layer color is not stored on the attributes; it is only passed along when
            // resolving the layer.
            ObjectAttributes objectAttributes = new()
            {
                Name = name,
                ObjectColor = objectColor,
                ColorSource = colorSource.Value,
                WireDensity = density,
            };
            for (int i = 0; i < keys.Count; i++)
            {
                objectAttributes.SetUserString(keys[i], vals[i]);
            }
            

            // A blank or whitespace-only name falls back to the same "Default" as the parameter
            // default.
            if (String.IsNullOrWhiteSpace(layerName))
                layerName = "Default";
            // The lookup runs against RhinoDoc.ActiveDoc, so the result depends on whichever
            // document Rhino has open.
            var layer = RhinoDoc.ActiveDoc.Layers.AddLayerByFullPath(layerName, layerColor.IsEmpty ? default : layerColor, true, false);
            // A null layer falls back to the document's current layer index, and the warning below
            // is raised.
            int index = layer?.Index ?? RhinoDoc.ActiveDoc.Layers.CurrentLayerIndex;
            if (layer == null)
            {
                AddRuntimeMessage(GH_RuntimeMessageLevel.Warning,
                    "Specified Layer not found.");
            }
            objectAttributes.LayerIndex = index;
            DA.SetData(0, new ApeObjectAttributesGoo(objectAttributes));
        }

        protected override System.Drawing.Bitmap Icon => Resources.release_ObjectProperties;

        /// <summary>
        /// The same GUID appears as UpgradeTo in ApeObjectAttributes_Upgrader, which swaps older
        /// components into this one.
        /// </summary>
        public override Guid ComponentGuid => new Guid("933693E9-879F-452A-A207-98692C44BCED");
    }
}
