/*
 * Wraps Rhino's ObjectColorSource enum so it can flow through Grasshopper wires. The value is kept
 * in its own property, which the overridden Value reads and writes. Write and Read persist it as
 * the enum name under the key "objectColorSource".
 */
using System;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Soltavex.Ape.Grasshopper.CustomData
{
    public class ColorSourceGoo : GH_Goo<ObjectColorSource>
    {
        /// <summary>
        /// The Value override reads and writes this property rather than the base value, which is
        /// why the constructor sets both.
        /// </summary>
        private ObjectColorSource objectColorSource { get; set; }

        /// <summary>
        /// Every enum value, including the default, counts as valid.
        /// </summary>
        public override bool IsValid => true;

        public override string TypeName => "ColorSource";

        public override string TypeDescription => "Object Color Source";

        public override ObjectColorSource Value
        {
            get
            {
                return objectColorSource;
            }

            set
            {
                objectColorSource = value;
            }
        }

        public ColorSourceGoo(ObjectColorSource objectColorSource) : base(objectColorSource)
        {
            this.objectColorSource = objectColorSource;
        }

        public ColorSourceGoo()
        {
        }

        public override IGH_Goo Duplicate()
        {
            // The copy is made from the enum value, so it shares nothing with the original.
            return new ColorSourceGoo(objectColorSource);
        }

        public override string ToString()
        {
            return $"{objectColorSource.ToString()}";
        }

        public override bool Write(GH_IWriter writer)
        {
            writer.SetString("objectColorSource", objectColorSource.ToString());
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            ObjectColorSource outcome;
            // If the stored name is missing or cannot be parsed, the current value is kept.
            if (Enum.TryParse<ObjectColorSource>(reader.GetString("objectColorSource"), out outcome))
            {
                objectColorSource = outcome;
            }
            return base.Read(reader);
        }
    }
}
