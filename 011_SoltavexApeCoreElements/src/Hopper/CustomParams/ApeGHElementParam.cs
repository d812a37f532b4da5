/*
 * A Grasshopper item parameter for element goo, registered under a fixed component id and shown
 * with the metadata icon. Its custom cast wraps raw element objects directly.
 */
using Grasshopper.Kernel;
using Soltavex.Ape.Core.Elements.Hopper.CustomData;
using System;
using System.Drawing;

namespace Soltavex.Ape.Core.Elements.Hopper.CustomParams
{
    public class ApeGHElementParam : GH_Param<ApeGHElementGoo>
    {
        public ApeGHElementParam(IGH_InstanceDescription tag) : base(tag) { }

        public ApeGHElementParam(string category, string subCategory) : base("ApeDefinition", "ApeDefinition", "", category, subCategory, GH_ParamAccess.item) { }

        public override Guid ComponentGuid => new Guid("51E0BF6D-6BF6-40B4-BD2E-9FAABA0405C5");
        protected override Bitmap Internal_Icon_24x24 => Properties.Resources.ape_metadata_data;

        /// <summary>
        /// Only an ApeGHElementObject is wrapped here. Any other input returns null, which leaves
        /// the conversion to the base parameter's other casting paths.
        /// </summary>
        protected override ApeGHElementGoo PreferredCast(object data)
        {
            var elementObject = data as ApeGHElementObject;
            if (elementObject != null)
                return new ApeGHElementGoo(elementObject);
            return null;
        }
    }
}
