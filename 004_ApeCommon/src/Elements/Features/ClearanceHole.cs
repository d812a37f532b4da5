/*
 * A hole feature of a given diameter that keeps a circle on the hole plane and a solid cutter Brep
 * built from that circle. The hole is valid only with a valid plane, a positive diameter and a
 * positive depth, and an invalid hole gets no cutter. Setting Diameter revalidates the hole and
 * rebuilds both the circle and the cutter, and Transform moves the plane, circle and cutter
 * together.
 */
using ApeCommon.Adapters;
using Soltavex.Ape.CommonUtils;
using Rhino.Geometry;
using System;
using System.Runtime.Serialization;

namespace ApeCommon.Elements.Features
{
	[Serializable]
	public class ClearanceHole : Hole, ISerializable
	{



		private double diameter;

		public virtual double Diameter 
		{ 
			get => diameter;
			set
			{
				diameter = value;
				// CheckValidity must run before CreateCutterBrep, because the cutter is built only
				// when IsValid is true.
				CheckValidity();
				this.CreateHoleCircle();
				this.CreateCutterBrep();
			}
		}
		private Circle holeCircle;
		public Circle HoleCircle
		{
			get => holeCircle;
			private set
			{
				holeCircle = value;
			}
		}

		public ClearanceHole(Plane plane, double diameter, double depth, bool throughAll) : base(plane, depth, throughAll)
		{
			this.diameter = diameter;

			this.HoleType = HoleType.ClearanceHole;

			this.CreateHoleCircle();
			
			this.CheckValidity();

			this.CreateCutterBrep();
		}

		protected ClearanceHole(SerializationInfo info, StreamingContext context) : base(info, context)   
		{
			SerializationInfoEnumerator enumerator = info.GetEnumerator();

			while (enumerator.MoveNext())
			{
				var current = enumerator.Current;

				switch (current.Name)
				{
					case "diameter":
						this.diameter = info.GetDouble(current.Name);
						break;
					case "holeCircle":
						this.holeCircle = info.GetValue<Circle>(current.Name);
						break;
				}
			}

			// When the stored flag is false or absent, validity is recomputed from the restored
			// plane, diameter and depth.
			if(!IsValid)
			{
				//backward compatibility
				CheckValidity();
			}
		}


		private void CreateHoleCircle()
		{
			if (this.Plane.IsValid && diameter > 0)
			{
				// The radius is half the diameter; for example, diameter 6 gives a radius of 3,
				// centred on the plane origin.
				this.holeCircle = new Circle(Plane, Plane.Origin, Diameter/2);
			}
			else
			{
				this.holeCircle = Circle.Unset;
			}
		}

		protected internal override void CreateCutterBrep()
		{
			if (this.IsValid)
			{

				var circle = new Circle(this.holeCircle.Plane, this.holeCircle.Center, this.holeCircle.Radius);
				// The circle is moved headExtension along the negative Z axis of the plane, and
				// the disc is then offset by depthToUse plus headExtension. For example, an
				// extension of 1 and a depth of 5 give an offset distance of 6.
				circle.Translate(this.plane.ZAxis * -this.headExtension);

				var brep = Brep.CreateFromOffsetFace(Brep.CreatePlanarBreps(circle.ToNurbsCurve(), 0.001)[0].Faces[0], this.depthToUse + this.headExtension, 0.001, false, true);

				// Flipping an inward-oriented solid gives the cutter an outward orientation.
				if (brep.SolidOrientation == BrepSolidOrientation.Inward)
				{
					brep.Flip();
				}

				this.cutterBrep = brep;

				base.CreateCutterBrep();
			}

			else
			{
				CutterBrep = null;
			}
		}

		#region ISerializable Members
		/// <summary>
		/// The keys are lowercase and must match the case labels in the deserializing constructor.
		/// </summary>
		protected override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("diameter", this.diameter);
			info.AddValue("holeCircle", this.holeCircle);
		}

		#endregion

		public override void Transform(Transform xForm)
		{
			this.plane.Transform(xForm);
			this.holeCircle.Transform(xForm);
			this.cutterBrep?.Transform(xForm);
		}

		protected override void CheckValidity()
		{
			this.IsValid = this.plane.IsValid && this.diameter > 0 && this.depthToUse > 0;
		}

		public override IControlBinder GetControlBinder(IUIAdapter adapter, int displayOrder)
		{
			return new ClearanceHoleBinder("Clearance Hole", "Clearance Holes", this, displayOrder, Adapters.ControlType.Feature, this, false, null, adapter);
		}

		public override string ToString()
		{
			return "Clearance Hole";
		}

	}
}
