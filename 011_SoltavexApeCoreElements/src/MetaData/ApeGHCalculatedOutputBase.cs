/*
 * Exposes a read-only, typed metadata value identified by a string key, whose value is read from a
 * loaded GH element's metadata output rather than set by hand. The base class reaches it through
 * updateFn, which points at CalculateValue. Serialization stores the key under "Key", and the
 * deserialization constructor restores it from that entry or from any entry whose name contains
 * "_key".
 */
using ApeCommon.Elements;
using ApeCommon.MetaData;
using Soltavex.Ape.Core.Elements.Hopper;
using Soltavex.Ape.Core.Elements.Hopper.Outputs;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Soltavex.Ape.Core.Elements.MetaData
{
    [Serializable]
    public abstract class ApeGHCalculatedOutputBase<T> : ApeMetaData<T>, ISerializable
    {
        private readonly string _key = "";
        public override string Key => _key;
        public override bool IsEditable => false;

        protected ApeGHCalculatedOutputBase(string key, T value)
        {
            _key = key;
            Value = value;
        }

        protected ApeGHCalculatedOutputBase()
        {
        }

        protected ApeGHCalculatedOutputBase(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            var schemaEnum = info.GetEnumerator();

            while (schemaEnum.MoveNext())
            {
                var entry = schemaEnum.Current;

                switch (entry.Name)
                {
                    case "Key":
                        _key = info.GetString(entry.Name);
                        break;

                    default:
                        // Other entry names containing "_key" also set the key, so a key stored
                        // under a differently named entry still restores; when several entries
                        // match, the last one enumerated wins.
                        if (entry.Name != null && entry.Name.Contains("_key"))
                        {
                            _key = info.GetString(entry.Name);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Returns false, leaving value at default, when the element is not a loaded GHElement, has
        /// no GHMetaDataOutput, holds no entry with this Key, or that entry can't be read as T.
        /// </summary>
        private bool CalculateValue(ElementBase element, out T value)
        {
            value = default;
            if (!(element is GHElement geoElement))
            {
                return false;
            }

            if (!geoElement.Loaded)
            {
                return false;
            }

            if (!(geoElement.MetaDataOutput is GHMetaDataOutput metaOutput))
            {
                return false;
            }

            // Only the first entry whose Key matches is used; null entries are skipped by the
            // null-conditional check.
            var readData = metaOutput.ReadValues().FirstOrDefault(m => m?.Key == Key);
            if (readData == null)
            {
                return false;
            }

            if (!readData.TryGetValue<T>(out var val))
            {
                return false;
            }

            value = val;
            return true;
        }
        protected override UpdateDelegate updateFn => CalculateValue;

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("Key", _key);
        }
    }
}
