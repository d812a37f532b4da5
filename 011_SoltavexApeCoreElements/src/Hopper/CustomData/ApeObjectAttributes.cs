/*
 * Stores an object's name, layer, colours, wire density and colour source in a serializable form
 * and turns them into Rhino ObjectAttributes for a given RhinoDoc. GetObjectData writes six named
 * entries and the serialization constructor reads back only names it knows, so absent entries keep
 * the property defaults. GetObjectAttributes can add a layer to the document as a side effect.
 */
using Soltavex.Ape.RhinoUtils.Extensions;
using Rhino;
using Rhino.DocObjects;
using System;
using System.Drawing;
using System.Runtime.Serialization;

namespace Soltavex.Ape.Core.Elements.Hopper.CustomData
{
    [Serializable]
    public class ApeObjectAttributes : ISerializable
    {
        public string ObjectName { get; set; } = "";

        public string LayerName { get; set; } = "";

        /// <summary>
        /// Color.Empty is the default for both colours; GetObjectAttributes tests IsEmpty on them
        /// before use.
        /// </summary>
        public Color LayerColor { get; set; } = Color.Empty;

        public Color ObjectColor { get; set; } = Color.Empty;

        /// <summary>
        /// WireDensity defaults to -1 and is copied to ObjectAttributes without range checks.
        /// </summary>
        public int WireDensity { get; set; } = -1;

        public ObjectColorSource ColorSource { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public ApeObjectAttributes(SerializationInfo info, StreamingContext context)
        {
            // Entries are matched by name, so their order in the stream does not matter and extra
            // names are ignored.
            SerializationInfoEnumerator serializationInfo = info.GetEnumerator();
            while (serializationInfo.MoveNext())
            {
                SerializationEntry sEntry = serializationInfo.Current;
                switch (sEntry.Name)
                {
                    case "ObjectName":
                        ObjectName = info.GetString("ObjectName");
                        break;
                    case "LayerName":
                        LayerName = info.GetString("LayerName");
                        break;
                    case "LayerColor":
                        LayerColor = (Color)info.GetValue("LayerColor", typeof(Color));
                        break;
                    case "ObjectColor":
                        ObjectColor = (Color)info.GetValue("ObjectColor", typeof(Color));
                        break;
                    case "WireDensity":
                        WireDensity = info.GetInt32("WireDensity");
                        break;
                    case "ColorSource":
                        ColorSource = (ObjectColorSource)info.GetValue("ColorSource", typeof(ObjectColorSource));
                        break;
                }
            }
        }

        public ApeObjectAttributes()
        {
        }

        public ObjectAttributes GetObjectAttributes(RhinoDoc doc)
        {
            // The current layer is kept when LayerName is blank or when AddLayerByFullPath returns
            // null.
            int currentLayerIndex = doc.Layers.CurrentLayerIndex;
            if (!string.IsNullOrWhiteSpace(LayerName))
            {
                var layer = doc.Layers.AddLayerByFullPath(LayerName,
                                                          LayerColor.IsEmpty ? Color.Empty : LayerColor,
                                                          true,
                                                          false);
                if (layer != null)
                {
                    currentLayerIndex = layer.Index;
                }
            }

            // Set object attributes
            var attributes = new ObjectAttributes
            {
                LayerIndex = currentLayerIndex,
                ObjectColor = ObjectColor.IsEmpty ? Color.Empty : ObjectColor,
                WireDensity = WireDensity,
                ColorSource = ColorSource,
                Name = ObjectName
            };

            // ObjectColor, WireDensity and Name pass through unchanged, and ColorSource decides
            // whether Rhino draws the object in ObjectColor.
            return attributes;
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The entry names must match the case labels in the serialization constructor, or
            // those values fall back to their defaults on reading.
            info.AddValue("ObjectName", ObjectName);
            info.AddValue("LayerColor", LayerColor);
            info.AddValue("WireDensity", WireDensity);
            info.AddValue("ColorSource", ColorSource);
            info.AddValue("ObjectColor", ObjectColor);
            info.AddValue("LayerName", LayerName);
        }
    }
}
