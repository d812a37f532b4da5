/*
 * Wraps a Rhino TextDot as Grasshopper geometric data so it can flow between components, be
 * previewed, transformed and saved. Transform and Morph work on a duplicate and leave the wrapped
 * dot unchanged. The bounding box, text and transform members tolerate a null Value. Write and
 * Read store the dot as a byte array under the key "Value" before delegating to the base class.
 */
using Grasshopper.Kernel.Types;
using Rhino.Geometry;

namespace Soltavex.Ape.Grasshopper.Blocks.Custom_Data
{
    public class TextDotObjectGoo : GH_GeometricGoo<TextDot>
    {

        public override bool IsValid
        {
            // A goo is valid only when it holds a dot and that dot reports itself valid.
            get { return (Value != null) && Value.IsValid; }
        }

        public override string TypeName
        {
            get { return "Annotation"; }
        }

        public override string TypeDescription
        {
            get { return "An annotation, which can be text or dimension"; }
        }

        public override BoundingBox Boundingbox
        {
            get { return GetBoundingBox(Rhino.Geometry.Transform.Identity); }
        }

        public TextDotObjectGoo()
        {
            Value = null;
        }

        public TextDotObjectGoo(TextDot dot)
        {
            Value = dot;
        }

        /// <summary>
        /// Shared by Duplicate, DuplicateGeometry, Transform and Morph; it dereferences Value, so
        /// Transform and Morph check for a null Value before calling it.
        /// </summary>
        private TextDotObjectGoo CreateDuplicate()
        {
            return new TextDotObjectGoo(Value.Duplicate() as TextDot);
        }

        public override IGH_Goo Duplicate()
        {
            return CreateDuplicate();
        }

        public override string ToString()
        {
            if(Value != null)
            {
                return Value.ToString();
            }

            return "Invalid Dimension";
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            writer.SetByteArray("Value", Core.Elements.Hopper.Helpers.Utilities.ConvertToBytes<TextDot>(Value));
            return base.Write(writer);
        }

        /// <summary>
        /// Read must use the same key and byte format as Write for saved definitions to load.
        /// </summary>
        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            var data = reader.GetByteArray("Value");
            Value = Core.Elements.Hopper.Helpers.Utilities.CreateFromBytes<TextDot>(data);
            return base.Read(reader);
        }

        public override IGH_GeometricGoo DuplicateGeometry()
        {
            return CreateDuplicate();
        }

        public override BoundingBox GetBoundingBox(Transform xform)
        {
            if(Value == null)
            {
                return BoundingBox.Empty;
            }

            return Value.GetBoundingBox(xform);
        }

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            if (Value == null)
            {
                return this;
            }

            var dup = CreateDuplicate();
            dup.Value.Transform(xform);
            return dup;
        }

        public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            if (Value == null)
            {
                return this;
            }

            var dup = CreateDuplicate();
            xmorph.Morph(dup.Value);
            return dup;
        }
    }
}
