using Newtonsoft.Json;
using Soltavex.Ape.CommonUtils;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ApeCommon.Elements.Features.DrillRow
{
	/// <summary>
	/// Drill row whose drill planes are derived from a curve on a face, so the plane list is
	/// recomputed rather than set directly.
	/// </summary>
	[Serializable]
	public class DrillRow : DrillSet, ISerializable
	{
		#region Properties
		/// <summary>
		/// Define the surface for the points to lie on
		/// </summary>
		private Brep drillFace; //Target surface
		/// <summary>
		/// The profile curve defining the general shape of the drillrow
		/// </summary>
		private Curve drillRowCurve;
		/// <summary>
		/// Spacing between control points on the rendered pattern
		/// </summary>
		private double spacing;
		/// <summary>
		/// Include drill at DrillRowCurve start point
		/// </summary>
		private bool includeStartPoint;
		/// <summary>
		/// Include drill at DrillRowCurve end point
		/// </summary>
		private bool includeEndPoint;

		/// <summary>
		/// Changing the curve rebuilds both points and cutters, so planes and cutter breps stay in
		/// step with it.
		/// </summary>
		public Curve DrillRowCurve
		{
			get => drillRowCurve;
			set
			{
				drillRowCurve = value;
				SetPoints();
				SetCutterBreps();
			}
		}
		private List<Point3d> Points { get; set; } = new List<Point3d>();
		/// <summary>
		/// The setter is empty on purpose: planes are only ever produced by SetPoints, and outside
		/// assignments are dropped.
		/// </summary>
		public override List<Plane> Planes { get => base.Planes; set { } }
		public virtual Surface DrillFace
		{
			// Only the first face of the stored brep is used; the brep holds the single duplicated
			// face.
			get => drillFace.Faces[0];
			protected set => drillFace = value.ToBrep();
		}
		public double Spacing
		{
			get => spacing;
			set
			{
				spacing = value;
				SetPoints();
				SetCutterBreps();
			}
		}
		public bool IncludeStartPoint
		{
			get => includeStartPoint;
			set
			{
				includeStartPoint = value;
				SetPoints();
				SetCutterBreps();
			}
		}
		public bool IncludeEndPoint
		{
			get => includeEndPoint;
			set
			{
				includeEndPoint = value;
				SetPoints();
				SetCutterBreps();
			}
		}

		#endregion Properties
		#region Constructors
		/// <summary>
		/// Each property setter below runs SetPoints and SetCutterBreps, so the rows are built
		/// several times during construction.
		/// </summary>
		public DrillRow(BrepFace drillFace, Curve rowCurve, double spacing, bool includeStart, bool includeEnd, Hole hole) : base(new List<Plane>(), hole)
		{
			// The face is duplicated so later edits to the source brep do not move the drills.
			this.drillFace = drillFace.DuplicateFace(false);
			this.drillRowCurve = rowCurve;
			Spacing = spacing;
			IncludeStartPoint = includeStart;
			IncludeEndPoint = includeEnd;
			SetPoints();
		}
		/// <summary>
		/// The curve is read back here together with the face and the row settings.
		/// </summary>
		protected DrillRow(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			SerializationInfoEnumerator enumerator = info.GetEnumerator();
			while (enumerator.MoveNext())
			{
				SerializationEntry entry = enumerator.Current;
				switch (entry.Name)
				{
					case "drillFace":
						drillFace = General.GetValue<Brep>(info, entry.Name);
						break;
					case "drillRowCurve":
						drillRowCurve = General.GetValue<Curve>(info, entry.Name);
						break;
					case "spacing":
						spacing = info.GetDouble(entry.Name);
						break;
					case "includeStartPoint":
						includeStartPoint = info.GetBoolean(entry.Name);
						break;
					case "includeEndPoint":
						includeEndPoint = info.GetBoolean(entry.Name);
						break;
				}
			}
		}
		#endregion Constructors
		#region PrivateMethods
		protected override void CheckValidity()
		{
			base.CheckValidity();
		}
		private void SetPoints()
		{
			// DivideByLength without end points returns interior parameters only; start and end
			// are added by the flags. Example: a length of 100 with spacing 30 gives points at 30,
			// 60 and 90.
			double[] t = DrillRowCurve.DivideByLength(Spacing, false);
			Points.Clear();
			if (IncludeStartPoint) Points.Add(DrillRowCurve.PointAtStart);
			if (t != null)
				foreach (double tVal in t)
					Points.Add(DrillRowCurve.PointAt(tVal));
			if (IncludeEndPoint) Points.Add(DrillRowCurve.PointAtEnd);

			// Planes are rebuilt from scratch, so their order follows Points: start, interior,
			// end.
			planes.Clear();
			foreach (Point3d point in Points)
			{
				// Each point is projected onto the face to take the surface normal at the nearest
				// spot.
				drillFace.Faces[0].ClosestPoint(point, out double u, out double v);
				Vector3d normal = drillFace.Faces[0].NormalAt(u, v);
				// Negative surface normal so thickness transform is more output-like
				// (drills from TOP instead of BOTTOM)
				if (!drillFace.Faces[0].OrientationIsReversed) normal.Reverse();

				Plane plane = new Plane(point, normal);
				planes.Add(plane);
			}
		}
		/// <summary>
		/// Cutters are replaced only when the hole yields a cutter brep; otherwise the cleared list
		/// is kept.
		/// </summary>
		protected override void SetCutterBreps()
		{
			if (CutterBreps != null)
				CutterBreps.Clear();

			Hole.CreateCutterBrep();
			if (Hole.CutterBrep != null)
			{
				cutterBreps = new List<Brep>();
				for (int i = 0; i < planes.Count; i++)
				{
					Plane plane = planes[i];

					// The hole cutter is modelled on Hole.Plane and moved onto each drill plane.
					Transform xform = Rhino.Geometry.Transform.PlaneToPlane(Hole.Plane, plane);
					Brep brep = Hole.CutterBrep.DuplicateBrep();
					brep.Transform(xform);
					cutterBreps.Add(brep);
				}
			}
		}
		#endregion PrivateMethods

		#region Serialization
		/// <summary>
		/// The derived planes come from the base; the curve itself is written here.
		/// </summary>
		protected override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			info.AddValue("drillFace", drillFace);
			info.AddValue("drillRowCurve", drillRowCurve);
			info.AddValue("spacing", Spacing);
			info.AddValue("includeStartPoint", IncludeStartPoint);
			info.AddValue("includeEndPoint", IncludeEndPoint);
		}
		#endregion Serialization
	}


}
