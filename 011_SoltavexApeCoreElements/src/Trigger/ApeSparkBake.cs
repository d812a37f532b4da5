using Rhino;
using Rhino.Geometry;
using Serilog;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Soltavex.Ape.Core.Elements.Trigger
{
    /// <summary>
    /// Spark that will bake geometry into the current Rhino document.
    /// </summary>
    [Serializable]
    public class ApeSparkBake : ApeSparkBase
    {
        /// <summary>
        /// The geometry to bake to Rhino.
        /// </summary>
        public List<GeometryBase> Geometry { get; set; } = new List<GeometryBase>();
        /// <summary>
        /// The attributes (such as layers) to apply to the geometry.
        /// </summary>
        public List<Rhino.DocObjects.ObjectAttributes> Attributes { get; set; } = new List<Rhino.DocObjects.ObjectAttributes>();

        /// <summary>
        /// Adds each geometry to the document with the attributes at the same index, so both lists
        /// are matched by position.
        /// </summary>
        protected void ExecuteTrigger(RhinoDoc doc)
        {
            if(Geometry == null || Attributes == null)
            {
                Log.Error("Null values in ApeSparkBake");
                return;
            }

            if (Geometry.Count == 0)
            {
                return;
            }

            for (int i = 0; i < Geometry.Count; i++)
            {
                var geo = Geometry[i];
                Rhino.DocObjects.ObjectAttributes att;
                // When there are fewer attributes than geometries, the extra geometries get
                // default attributes instead of failing on the index.
                if(i < Attributes.Count)
                {
                    att = Attributes[i];
                }
                else
                {
                    att = new Rhino.DocObjects.ObjectAttributes();
                }
                doc.Objects.Add(geo, att);
            }
        }

        /// <summary>
        /// Bake the geometry in Rhino.
        /// </summary>
        /// <returns>Information about the success of the bake.</returns>
        public override string Execute()
        {
            var doc = RhinoDoc.ActiveDoc;
            // Everything added inside the action becomes one undo step named after this spark.
            WrapInUndo(doc, "ApeSparkBake execute", () => ExecuteTrigger(doc));

            string message = "No geometry to bake";
            // The message is based only on the geometry count, so it says "Baked" even if adding
            // objects failed inside the undo wrapper.
            if (Geometry.Count == 0)
            {
                return message;
            }

            if (Geometry.Count == 1)
            {
                message = "Baked one geometry to rhino";
            }
            else
            {
                message = $"Baked {Geometry.Count} geometries to rhino";
            }

            return message;
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
        }
    }
}
