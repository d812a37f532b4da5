using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using ApeCommon;
using Serilog;
using Rhino.DocObjects;

namespace Soltavex.Ape.Core.Elements.Hopper.CustomData
{
    /// <summary>
    /// Serialized version of Rhino ObjectAttributes
    /// </summary>
    public class ApeObjectAttributesGoo : GH_Goo<ObjectAttributes>
    {
        /// <summary>
        /// Contains actual object attributes
        /// </summary>
        ObjectAttributes apeObjectAttributes { get; set; }

        /// <summary>
        /// A Valid object
        /// </summary>
        public override bool IsValid
        {
            // Validity only checks that attributes are present.
            get => apeObjectAttributes != null;
        }

        /// <summary>
        /// Name of GH_Goo
        /// </summary>
        public override string TypeName
        {
            get {
                return "A.p.e. ObjectAttribute";
            }
        }

        /// <summary>
        /// Description of GH_Goo
        /// </summary>
        public override string TypeDescription
        {
            get {
                return "An A.p.e. ObjectAttribute";
            }
        }

        /// <summary>
        /// Reference of object attributes
        /// </summary>
        public override ObjectAttributes Value
        {
            get
            {
                return apeObjectAttributes;
            }
            set
            {
                this.apeObjectAttributes = value;
            }
        }

        /// <summary>
        /// Constructor storing Rhino object attributes
        /// </summary>
        /// <param name="apeObjectAttributes">Rhino object attributes</param>
        public ApeObjectAttributesGoo(ObjectAttributes apeObjectAttributes)
        {
            this.apeObjectAttributes = apeObjectAttributes;
        }

        /// <summary>
        /// Empty Constructor
        /// </summary>
        public ApeObjectAttributesGoo()
        {
        }

        /// <summary>
        /// Creates a new instance of ApeObjectAttributes
        /// </summary>
        /// <returns>ApeObjectAttributesGoo</returns>
        public override IGH_Goo Duplicate()
        {
            // The copy holds the same ObjectAttributes instance, so changes through either goo are
            // shared.
            return new ApeObjectAttributesGoo(apeObjectAttributes);
        }

        /// <summary>
        /// Gets the string representation
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            // Fixed label; it does not describe the attribute values.
            return "A.p.e. ObjectAttribute";
        }

        /// <summary>
        /// Write method for serialization
        /// </summary>
        /// <param name="writer">GH_IWriter</param>
        /// <returns></returns>
        public override bool Write(GH_IWriter writer)
        {
            // The ObjectAttributes go through the byte helper under "apeObjectAttributes"; Read
            // must use the same key and type.
            writer.SetByteArray("apeObjectAttributes", Soltavex.Ape.Core.Elements.Hopper.Helpers.Utilities.ConvertToBytes<ObjectAttributes>(apeObjectAttributes));
            return base.Write(writer);
        }

        /// <summary>
        /// Read method for deserialization
        /// </summary>
        /// <param name="reader">GH_IReader</param>
        /// <returns></returns>
        public override bool Read(GH_IReader reader)
        {
            byte[] bytes = reader.GetByteArray("apeObjectAttributes");
            // Overwrites the held attributes with the deserialized ones before the base class
            // reads its own data.
            apeObjectAttributes = Soltavex.Ape.Core.Elements.Hopper.Helpers.Utilities.CreateFromBytes<ObjectAttributes>(bytes);
            return base.Read(reader);
        }
    }
}
