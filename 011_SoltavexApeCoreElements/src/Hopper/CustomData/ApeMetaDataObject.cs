/*
 * Pairs one IApeMetaData with the MetaDataLevel that scopes it and controls its own ISerializable
 * form. GetObjectData writes the entries MetaData and Level, and the protected constructor reads
 * them back; when the MetaData entry does not yield an IApeMetaData, a JToken value is handed to
 * JsonUtilities.AssignJtoken instead.
 */
using ApeCommon.MetaData;
using Newtonsoft.Json.Linq;
using Soltavex.Ape.CommonUtils;
using System;
using System.Runtime.Serialization;

namespace Soltavex.Ape.Core.Elements.Hopper.CustomData
{
    /// <summary>
    /// Serialized version of A.p.e. MetaData
    /// </summary>
    [Serializable]
    public class ApeMetaDataObject : ISerializable
    {
        /// <summary>
        /// Object containing A.p.e. metadata
        /// </summary>
        public IApeMetaData MetaData { get; set; }

        /// <summary>
        /// A.p.e. MetaData object scoping
        /// </summary>
        public MetaDataLevel Level { get; set; }

        /// <summary>
        /// Empty constructor
        /// </summary>
        public ApeMetaDataObject()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        protected ApeMetaDataObject(SerializationInfo info, StreamingContext context)
        {
            // Walking the entries by name, instead of asking for fixed names, leaves a property at
            // its default when its entry is absent and ignores unknown names.
            SerializationInfoEnumerator serializationInfo = info.GetEnumerator();
            while (serializationInfo.MoveNext())
            {
                SerializationEntry sEntry = serializationInfo.Current;
                switch (sEntry.Name)
                {
                    case "MetaData":
                        MetaData = (IApeMetaData)info.GetValue(sEntry.Name, typeof(IApeMetaData));
                        // continue moves on to the next entry, skipping the JToken fallback below
                        // once MetaData has been set.
                        if (MetaData != null)
                        {
                            continue;
                        }
                        else if (sEntry.Value is IApeMetaData)
                        {
                            MetaData = sEntry.Value as IApeMetaData;
                            continue;
                        }

                        // An entry that is neither IApeMetaData nor a JToken leaves MetaData null.
                        JToken value = sEntry.Value as JToken;
                        if (value == null)
                        {
                            continue;
                        }

                        JsonUtilities.AssignJtoken(this, sEntry.Name, value);

                        break;
                    case "Level":
                        // Level is cast from the stored value; when the entry is absent the
                        // property keeps the enum's default.
                        Level = (MetaDataLevel)info.GetValue(sEntry.Name, typeof(MetaDataLevel));
                        break;

                }
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("MetaData", MetaData);
            info.AddValue("Level", Level);
        }
    }
}
