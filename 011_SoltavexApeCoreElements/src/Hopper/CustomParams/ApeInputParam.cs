/*
 * Declares a Grasshopper item parameter for input-data goo with a fixed component id. It is marked
 * obsolete with the error flag set, so any code that names this type fails to compile.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Soltavex.Ape.Core.Elements.Hopper.CustomData;
using System;

namespace Soltavex.Ape.Core.Elements.Hopper.CustomParams
{
    [Obsolete("Currently not used", true)]
    public class ApeInputParam : GH_Param<ApeInputDataGoo>
    {
        /// <summary>
        /// Grasshopper uses this id to match saved parameter instances back to this type.
        /// </summary>
        public override Guid ComponentGuid => new Guid("97D97519-9DE5-4451-B49B-51D8BB6590A4");

        protected ApeInputParam(IGH_InstanceDescription gH_InstanceDescription) : base(gH_InstanceDescription) { }

        public ApeInputParam(string category, string subCategory) : base("ApeInputData", "ApeInputData", "", category, subCategory, GH_ParamAccess.item) { }
    }
}
