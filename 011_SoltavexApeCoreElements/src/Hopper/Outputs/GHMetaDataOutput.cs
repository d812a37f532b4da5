/*
 * Turns the volatile data of an ApeMetaDataObjectParam into one list of ApeMetaDataObject per
 * branch, stored in Value. ReadValues then exposes their metadata as one flat sequence. LoadValues
 * returns early when there is no component. ReadValues gives null until LoadValues, or
 * deserialization, has set Value.
 */
using ApeCommon.MetaData;
using Grasshopper;
using Grasshopper.Kernel;
using Soltavex.Ape.Core.Elements.Hopper.CustomData;
using Soltavex.Ape.Core.Elements.Hopper.CustomParams;
using Soltavex.Ape.Core.Elements.Hopper.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Soltavex.Ape.Core.Elements.Hopper.Outputs
{
    [Serializable]
    public class GHMetaDataOutput : GHOutputBase, ISerializable
    {
        public List<List<ApeMetaDataObject>> ParamValue => Value as List<List<ApeMetaDataObject>>;
        public ApeMetaDataObjectParam GHParam => GrasshopperComponent as ApeMetaDataObjectParam;

        public GHMetaDataOutput(IGH_DocumentObject gH_DocumentObject)
            : base(gH_DocumentObject) { }

        public GHMetaDataOutput(SerializationInfo info, StreamingContext context)
            : base(info, context) { }

        internal override void LoadValues()
        {
            if (GrasshopperComponent is null)
                return;


            base.LoadValues();
            dynamic treeValue = GHParam.VolatileData;
            var branches = Utilities.GetListFromStructure(treeValue);
            List<List<ApeMetaDataObject>> val = new List<List<ApeMetaDataObject>>();
            foreach (var branch in branches)
            {
                List<ApeMetaDataObject> apeObjs = new List<ApeMetaDataObject>();
                foreach (var item in branch)
                {
                    // Nulls are kept to hold positions. A non-null getter result that is not an
                    // ApeMetaDataObject makes the cast throw InvalidCastException.
                    apeObjs.Add(item is null ? null : (ApeMetaDataObject)Utility.InvokeGetter(item, "Value"));
                }
                val.Add(apeObjs);
            }
            Value = val;

        }

        public IEnumerable<IApeMetaData> ReadValues()
        {
            if (Value is null)
                return null;

            
            // Branches are flattened in order and null entries are skipped. The query is lazy, so
            // it reads the lists as they are when it is enumerated.
            return ParamValue.SelectMany(l => l).Where(o => o != null).Select(o => o.MetaData);
        }

        /// <summary>
        /// Adds nothing to the base data, so only what the base class writes is serialized.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
    }
}
