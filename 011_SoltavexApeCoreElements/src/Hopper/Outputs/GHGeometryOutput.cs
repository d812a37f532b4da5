/*
 * Reads the volatile data of an ApeGeometryObjectParam into one list of ApeGeometryObject per
 * branch, stored in Value. LoadValues runs the base loading first and then replaces Value.
 * ParamValue gives Value back in its typed form.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Soltavex.Ape.Core.Elements.Hopper.CustomData;
using Soltavex.Ape.Core.Elements.Hopper.CustomParams;
using Soltavex.Ape.Core.Elements.Hopper.Helpers;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Soltavex.Ape.Core.Elements.Hopper.Outputs
{
    [Serializable]
    public class GHGeometryOutput : GHOutputBase
    {
        public List<List<ApeGeometryObject>> ParamValue => Value as List<List<ApeGeometryObject>>;

        public ApeGeometryObjectParam GHParam => GrasshopperComponent as ApeGeometryObjectParam;

        public GHGeometryOutput(IGH_Param gH_Param)
            : base(gH_Param)
        { }

        public GHGeometryOutput(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        internal override void LoadValues()
        {

            base.LoadValues();
            // dynamic lets GetListFromStructure bind its type argument at run time from the actual
            // structure type.
            dynamic treeValue = GHParam.VolatileData;
            var branches = Utilities.GetListFromStructure(treeValue);
            List<List<ApeGeometryObject>> val = new List<List<ApeGeometryObject>>();
            foreach (var branch in branches)
            {
                List<ApeGeometryObject> apeObjs = new List<ApeGeometryObject>();
                foreach (var item in branch)
                {
                    // A null item keeps a null entry, so its position in the branch is held.
                    if(item == null) 
                    {
                        apeObjs.Add(null); continue;
                    }
                    var geometryObject = (ApeGeometryObject)Utility.InvokeGetter(item, "Value");

                    // Only objects whose exact type is ApeGeometryObject are kept. Subclasses and
                    // null getter results are dropped without a placeholder, so such a branch
                    // comes out shorter than its input.
                    if (geometryObject?.GetType() == typeof(ApeGeometryObject))//cant do this with ItemType so easier done like this
                        apeObjs.Add(geometryObject);
                }
                val.Add(apeObjs);
            }
            Value = val;

        }
    }
}
