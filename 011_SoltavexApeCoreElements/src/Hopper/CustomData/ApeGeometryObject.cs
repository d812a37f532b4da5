/*
 * A serializable record that pairs Rhino geometry with object attributes. GetObjectData stores
 * both under fixed names. The deserializing constructor walks the stored entries and restores each
 * one by name, ignoring names it doesn't know. Attributes are restored only when the stored value
 * arrives as a JObject whose "$type" text identifies either the Ape attribute wrapper or Rhino's
 * ObjectAttributes. Any other shape leaves Attributes null.
 */
using Newtonsoft.Json.Linq;
using Soltavex.Ape.CommonUtils;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace Soltavex.Ape.Core.Elements.Hopper.CustomData
{
    [Serializable]
    public class ApeGeometryObject : ISerializable
    {
        public GeometryBase Geometry { get; set; }
        public ObjectAttributes Attributes { get; set; }

        public ApeGeometryObject() { }

        internal ApeGeometryObject(SerializationInfo info, StreamingContext context)
        {
            // Walking the entries, rather than asking for each name, lets an entry that is absent
            // be skipped instead of throwing.
            var enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var value = enumerator.Current;
                switch (value.Name)
                {
                    case "Geometry":
                        Geometry = General.GetValue<GeometryBase>(info, value.Name);
                        break;

                    case "Attributes":
                        //Deserialiser couldn't find type, so we use the name in the object to try and identify the type
                        if (value.Value is JObject jObject)
                        {
                            foreach (var item in jObject.Properties())
                            {
                                if (item.Name == "$type")
                                {
                                    if (item.Value is JValue jval)
                                    {
                                        if (jval.Value is string valueType)
                                        {
                                            // This is a case-insensitive substring test on the
                                            // type name, so any type name containing
                                            // "apeobjectattributes" takes this branch before the
                                            // Rhino check is tried.
                                            if (valueType.ToLower().Contains("apeobjectattributes"))
                                            {
                                                var apeObjectAttributes = General.GetValue<ApeObjectAttributes>(info, value.Name);

                                                // Without an active Rhino document the wrapper can't
                                                // be converted. Attributes then stays unset and the
                                                // loop moves on to the next JSON property.
                                                if (apeObjectAttributes == null || RhinoDoc.ActiveDoc == null)
                                                    continue;

                                                Attributes = apeObjectAttributes.GetObjectAttributes(RhinoDoc.ActiveDoc);
                                            }
                                            else if (valueType.ToLower().Contains("docobjects.objectattributes"))
                                            {
                                                // This covers plain Rhino attributes that were
                                                // stored directly, which need no document to
                                                // convert.
                                                Attributes = General.GetValue<ObjectAttributes>(info, value.Name);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;
                }
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These names must match the switch cases in the deserializing constructor, or the
            // values are silently dropped on load.
            info.AddValue("Geometry", Geometry);
            info.AddValue("Attributes", Attributes);
        }
    }
}
