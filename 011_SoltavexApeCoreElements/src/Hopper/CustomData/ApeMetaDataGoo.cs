/*
 * Wraps an ApeMetaDataObject as a Grasshopper goo value and sorts batches of such values by scope.
 * The goo is valid whenever it holds a non-null object, Value and MetaDataObject are the same
 * storage, and DispatchByType reads each goo's Level to place its IApeMetaData in the instance
 * list, the definition list or both.
 */
using ApeCommon.Grasshopper;
using ApeCommon.MetaData;
using Grasshopper.Kernel.Types;
using System.Collections.Generic;

namespace Soltavex.Ape.Core.Elements.Hopper.CustomData
{
    public class ApeMetaDataGoo : GH_Goo<ApeMetaDataObject>
    {
        public ApeMetaDataObject MetaDataObject
        {
            get;
            set;
        }
        public ApeMetaDataGoo() { }

        public ApeMetaDataGoo(ApeMetaDataObject metaDataObject)
        {
            this.MetaDataObject = metaDataObject;
        }

        public override bool IsValid => MetaDataObject != null;

        public override string TypeName
        {
            get {
                return "Ape MetaData";
            }
        }

        public override string TypeDescription
        {
            get {
                return "An Adaptive Parts Environment MetaData";
            }
        }

        public override ApeMetaDataObject Value
        {
            get { return MetaDataObject; }
            set { MetaDataObject = value; }
        }

        public override IGH_Goo Duplicate()
        {
            // The new goo gets the same ApeMetaDataObject reference, so changes to that object
            // show through both goos.
            return new ApeMetaDataGoo(MetaDataObject);
        }

        public override string ToString()
        {
            // When ReadValue gives null or an empty string, the text shows only type and key;
            // otherwise it adds the value after an equals sign.
            if (string.IsNullOrEmpty(MetaDataObject.MetaData.ReadValue()))
            {
                return $"MetaData<{MetaDataObject.MetaData.Type}> with key: {MetaDataObject.MetaData.Key}";
            }
            
            return $"MetaData<{MetaDataObject.MetaData.Type}> [{MetaDataObject.MetaData.Key}] = {MetaDataObject.MetaData.ReadValue()}";
        }

        /// <summary>
        /// Utility function to split metadata into on Instance level or definition level
        /// </summary>
        /// <param name="metaGoo"></param>
        /// <param name="instanceLevel">Output IEnumerable IApeMetaData found on instance level goo object</param>
        /// <param name="definitionLevel">Output IEnumerable IApeMetaData found on function level goo object</param>
        public static void DispatchByType(IEnumerable<ApeMetaDataGoo> metaGoo,
                                         out IEnumerable<IApeMetaData> instanceLevel,
                                         out IEnumerable<IApeMetaData> definitionLevel)
        {
            var instanceLevelData = new List<IApeMetaData>();
            var definitionLevelData = new List<IApeMetaData>();

            foreach (var tMetaGoo in metaGoo)
            {
                // Null goo entries are skipped; a non-null entry must hold a MetaDataObject, since
                // its MetaData is read next.
                if (tMetaGoo == null)
                {
                    continue;
                }

                var data = tMetaGoo.MetaDataObject.MetaData;
                switch (tMetaGoo.MetaDataObject.Level)
                {
                    case MetaDataLevel.Definition:
                        definitionLevelData.Add(data);
                        break;
                    case MetaDataLevel.Instance:
                        instanceLevelData.Add(data);
                        break;
                    // Both puts the same IApeMetaData reference into both lists; a Level outside
                    // these three cases is left out of both.
                    case MetaDataLevel.Both:
                        instanceLevelData.Add(data);
                        definitionLevelData.Add(data);
                        break;
                }
            }

            // The outputs are never null: with empty input or only null entries both lists are
            // simply empty.
            instanceLevel = instanceLevelData;
            definitionLevel = definitionLevelData;
        }
    }
}
