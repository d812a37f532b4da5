/*
 * Wraps an element-and-transform object as Grasshopper goo, so it can pass through parameters, be
 * copied and be saved inside a definition. IsValid only needs a non-null wrapped object, while
 * IsValidWhyNot also reports an unset transform. Saving and loading use one byte array under the
 * "element" key. Utilities helpers build and read that array, and then the base goo state is
 * written or read.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using GH_IO.Serialization;
using Soltavex.Ape.Core.Elements.Hopper.Helpers;

namespace Soltavex.Ape.Core.Elements.Hopper.CustomData
{
    public class ApeGHElementGoo : GH_Goo<ApeGHElementObject>
    {
        public ApeGHElementObject element { get; set; }
        public override bool IsValid => element != null;
        public override string TypeName => "Ape Geometry";
        public override string TypeDescription => "An Adaptive Parts Environment Geometry Object";

        public override ApeGHElementObject Value { get => element; set => element = value; }
        public override string IsValidWhyNot => _whyNotValid();

        public ApeGHElementGoo(ApeGHElementObject element) => this.element = element;

        public ApeGHElementGoo(GHElement element, Rhino.Geometry.Transform transform) => this.element = new ApeGHElementObject { Element = element, Transform = transform };

        public ApeGHElementGoo() { }

        string _whyNotValid()
        {
            if (element == null)
                return "Object is null";

            // A wrapped object whose Transform equals Transform.Unset still counts as valid
            // through IsValid; only this reason text reports it.
            if (element.Transform == Rhino.Geometry.Transform.Unset)
                return "Transform invalid";
            return null;
        }

        public override IGH_Goo Duplicate()
        {
            // Copies the inner element through its Copy method. Transform is a struct, so the copy
            // gets its own value. This needs a non-null wrapped object.
            return new ApeGHElementGoo(element.Element.Copy() as GHElement, element.Transform);
        }

        public override string ToString() => element?.ToString();

        public override bool Write(GH_IWriter writer)
        {
            // The key "element" must match the one Read looks up, or loading finds no bytes.
            writer.SetByteArray("element", Utilities.ConvertToBytes(element));
            return base.Write(writer);
        }

        public override bool Read(GH_IReader reader)
        {
            byte[] bytes = reader.GetByteArray("element");
            // Replaces the wrapped object entirely with the one rebuilt from the stored bytes.
            element = Utilities.CreateFromBytes<ApeGHElementObject>(bytes);
            return base.Read(reader);
        }
    }
}
