/*
 * Wraps a Rhino annotation, text or dimension, as Grasshopper geometric goo. Duplicate, Transform
 * and Morph all work on a copy made by CreateDuplicate, leaving the wrapped annotation unchanged.
 * A null value yields an empty box, or the goo itself from Transform and Morph. Serialization
 * stores the annotation as a byte array through a shared helper, followed by the base data.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Soltavex.Ape.Grasshopper.Blocks.Custom_Data
{
	public class DimensionObjectGoo: GH_GeometricGoo<AnnotationBase>
	{
		public override bool IsValid => ( Value != null && Value.IsValid );
		public override string TypeName => "Annotation";
		public override string TypeDescription => "An annotation, which can be text or dimension";

		/// <summary>
		/// The identity transform gives the box at the annotation's current position.
		/// </summary>
		public override BoundingBox Boundingbox => GetBoundingBox(Rhino.Geometry.Transform.Identity);

		public DimensionObjectGoo()
		{ Value = null; }
		public DimensionObjectGoo (AnnotationBase annotation)
		{ Value = annotation; }


		private DimensionObjectGoo CreateDuplicate()
		{
			return new DimensionObjectGoo(Value.Duplicate () as AnnotationBase);
		}

		public override IGH_Goo Duplicate ()
		{
			return CreateDuplicate();
		}

		public override string ToString ()
		{
			if( Value != null )
			{
				return Value.ToString();
			}

			return "Invalid Dimension";
		}

		public override bool Write ( GH_IO.Serialization.GH_IWriter writer )
		{
			// Write and Read must use the same key and matching helpers for the annotation to
			// round-trip.
			writer.SetByteArray("Value" , Core.Elements.Hopper.Helpers.Utilities.ConvertToBytes<AnnotationBase>(Value));
			return base.Write(writer);
		}

		public override bool Read ( GH_IO.Serialization.GH_IReader reader )
		{
			byte[] b = reader.GetByteArray("Value");
			Value = Core.Elements.Hopper.Helpers.Utilities.CreateFromBytes<AnnotationBase>(b);
			return base.Read(reader);
		}

		public override IGH_GeometricGoo DuplicateGeometry ()
		{
			return CreateDuplicate();
		}

		public override BoundingBox GetBoundingBox ( Transform xform )
		{
			if( Value == null )
			{
				return BoundingBox.Empty;
			}

			return Value.GetBoundingBox(xform);
		}

		public override IGH_GeometricGoo Transform ( Transform xform )
		{
			if( Value == null )
			{
				return this;
			}

			// The caller receives a moved copy and its original stays unchanged.
			var duplicate = CreateDuplicate();
			duplicate.Value.Transform(xform);

			return duplicate;
		}

		public override IGH_GeometricGoo Morph ( SpaceMorph xmorph )
		{
			if( Value == null )
			{
				return this;
			}

			var duplicate = CreateDuplicate();
			xmorph.Morph(duplicate.Value);

			return duplicate;
		} 
	}
}
