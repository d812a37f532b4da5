/*
 * A Grasshopper item parameter for metadata goo, registered under a fixed component id and shown
 * with the metadata icon. Its custom cast wraps raw metadata objects directly.
 */
using Grasshopper.Kernel;
using Soltavex.Ape.Core.Elements.Hopper.CustomData;
using System;
using System.Drawing;

namespace Soltavex.Ape.Core.Elements.Hopper.CustomParams
{
    public class ApeMetaDataObjectParam : GH_Param<ApeMetaDataGoo>
    {
        public ApeMetaDataObjectParam(IGH_InstanceDescription tag) : base(tag) { }

        public ApeMetaDataObjectParam(string category, string subCategory) : base("ApeMetaData", "ApeMetaData", "", category, subCategory, GH_ParamAccess.item) { }

        public override Guid ComponentGuid => new Guid("96CCE8D3-2B8D-4C4C-9058-9F068EDC6575");
        protected override Bitmap Internal_Icon_24x24 => Properties.Resources.ape_metadata_data;

        /// <summary>
        /// Only an ApeMetaDataObject is wrapped here. Every other input returns null, which leaves
        /// the conversion to the base parameter's other casting paths.
        /// </summary>
        protected override ApeMetaDataGoo PreferredCast(object data)
        {
            var metaDataObject = data as ApeMetaDataObject;
            if (metaDataObject != null)
                return new ApeMetaDataGoo(metaDataObject);
            return null;
        }
    }
}
