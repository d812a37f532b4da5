/*
 * A tree-access Grasshopper parameter carrying Rhino object attributes as goo. Incoming data may
 * be the Ape attribute wrapper, which is converted against the active Rhino document, or plain or
 * object-wrapped Rhino attributes. The volatile-data hook discards whatever was collected and puts
 * one default attributes item at path {0}.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Soltavex.Ape.Core.Elements.Hopper.CustomData;
using Rhino;
using Rhino.DocObjects;
using System;
using System.Drawing;

namespace Soltavex.Ape.Core.Elements.Hopper.CustomParams
{
    /// <summary>
    /// Grasshopper Object Attributes
    /// </summary>
    public class ApeObjectAttributeParam : GH_Param<ApeObjectAttributesGoo>
    {
        public override Guid ComponentGuid => new Guid("BC6D6613-783D-4E2F-BF21-366E12379E2D");

        protected ApeObjectAttributeParam(IGH_InstanceDescription gH_InstanceDescription) : base(gH_InstanceDescription) { }

        public ApeObjectAttributeParam(string category, string subCategory) : base("ApeObjectAttributes", "ApeObjectAttributes", "", category, subCategory, GH_ParamAccess.tree) { }

        /// <summary>
        /// Grasshopper uses this factory when it needs an empty instance of the goo type.
        /// </summary>
        protected override ApeObjectAttributesGoo InstantiateT()
        {
            return new ApeObjectAttributesGoo();
        }

        protected override ApeObjectAttributesGoo PreferredCast(object data)
        {
            // The conversion depends on RhinoDoc.ActiveDoc, so the result varies with which
            // document is active.
            if (data is ApeObjectAttributes obj)
                return new ApeObjectAttributesGoo(obj.GetObjectAttributes(RhinoDoc.ActiveDoc));

            if (data is ObjectAttributes objectAttributes)
                return new ApeObjectAttributesGoo(objectAttributes);

            // Attributes boxed in a generic object wrapper are unwrapped. A wrapper holding
            // anything else falls through to null.
            if (data is GH_ObjectWrapper wrapper)
            {
                if (wrapper.Value is ObjectAttributes objectAttributes2)
                    return new ApeObjectAttributesGoo(objectAttributes2);
            }

            return null;
        }

        /// <summary>
        /// Whenever Grasshopper calls this hook, all earlier data is cleared. Exactly one item
        /// remains, at branch {0}: new attributes with WireDensity set to -1 and ObjectColor set to
        /// Color.Empty.
        /// </summary>
        protected override void CollectVolatileData_Custom()
        {
            m_data.Clear();
            m_data.Append(
                new ApeObjectAttributesGoo(
                    new ObjectAttributes()
                    {
                        WireDensity = -1,
                        ObjectColor = Color.Empty
                    }),
            new GH_Path(0));
        }
    }
}
