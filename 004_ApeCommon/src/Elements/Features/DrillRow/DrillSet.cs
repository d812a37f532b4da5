/*
 * A feature that places one Hole at many planes. Each cutter brep is a copy of the hole's
 * CutterBrep mapped from Hole.Plane to one plane with PlaneToPlane. The list is rebuilt when the
 * hole raises CutterUpdated, when the feature joins a collection or when SetCutterBreps runs, and
 * AddPlane extends it by one. Transforming and UI binding are unsupported, and serialization
 * stores planes, breps and hole.
 */
using ApeCommon.Adapters;
using Soltavex.Ape.CommonUtils;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ApeCommon.Elements.Features.DrillRow
{
	[Serializable]
	public class DrillSet : ApeFeature, ISerializable
	{
		#region Properties
		protected List<Plane> planes = new List<Plane>();
		/// <summary>
		/// Built in plane order; AddPlane can add a plane without a brep when the hole has no
		/// cutter, so the two counts may differ.
		/// </summary>
		protected List<Brep> cutterBreps;

		/// <summary>
		/// Setting swaps the list reference without rebuilding breps; DrillRow overrides this
		/// setter to do nothing.
		/// </summary>
		public virtual List<Plane> Planes { get => planes; set => planes = value; }
		public List<Brep> CutterBreps => cutterBreps;
		/// <summary>
		/// Counts planes, not cutter breps.
		/// </summary>
		public int DrillCount => planes.Count;
		public Hole Hole { get; set; }
		#endregion Properties

		#region Constructor
		/// <summary>
		/// Planes is assigned through the virtual property, so in DrillRow the passed list is
		/// ignored. The hole must be non-null for the subscription.
		/// </summary>
		public DrillSet(List<Plane> planes, Hole hole)
		{
			this.Planes = planes;
			Hole = hole;
			Hole.CutterUpdated += Hole_CutterUpdated;
		}
		/// <summary>
		/// Rebuilds from the hole's current CutterBrep without calling CreateCutterBrep first.
		/// </summary>
		private void Hole_CutterUpdated(object sender, EventArgs e)
		{
			cutterBreps = new List<Brep>();
			for (int i = 0; i < planes.Count; i++)
			{
				Transform xform = Rhino.Geometry.Transform.PlaneToPlane(Hole.Plane, planes[i]);
				Brep brep = Hole.CutterBrep.DuplicateBrep();
				brep.Transform(xform);
				cutterBreps.Add(brep);
			}
		}

		/// <summary>
		/// Entries are matched by name in any order, and missing ones keep defaults. Event
		/// subscriptions are not serialized, so the handler is reattached once Hole is read.
		/// </summary>
		protected DrillSet(SerializationInfo info, StreamingContext context) : base(info, context)
		{
			SerializationInfoEnumerator enumerator = info.GetEnumerator();
			while (enumerator.MoveNext())
			{
				SerializationEntry entry = enumerator.Current;
				switch (entry.Name)
				{
					case "planes":
						planes = General.GetValue<List<Plane>>(info, entry.Name);
						break;
					case "cutterBreps":
						cutterBreps = General.GetValue<List<Brep>>(info, entry.Name);
						break;
					case "hole":
						Hole = General.GetValue<Hole>(info, entry.Name);
						break;
				}
			}
			Hole.CutterUpdated += Hole_CutterUpdated;
		}
		#endregion Constructor

		#region PrivateMethods
		/// <summary>
		/// The cutter is regenerated before the list is replaced, so with a null cutter the list
		/// ends up empty. Three planes give three breps.
		/// </summary>
		protected virtual void SetCutterBreps()
		{
			Hole.CreateCutterBrep();
			cutterBreps = new List<Brep>();
			if (Hole.CutterBrep is null) return;
			for (int i = 0; i < planes.Count; i++)
			{
				Plane plane = planes[i];

				Transform xform = Rhino.Geometry.Transform.PlaneToPlane(Hole.Plane, plane);
				Brep brep = Hole.CutterBrep?.DuplicateBrep();
				brep.Transform(xform);
				cutterBreps.Add(brep);
			}
		}

		public virtual void AddPlane(Plane plane)
		{
			planes.Add(plane);
			if (Hole.CutterBrep != null)
			{
				Transform xform = Rhino.Geometry.Transform.PlaneToPlane(Hole.Plane, plane);
				Brep brep = Hole.CutterBrep.DuplicateBrep();
				brep.Transform(xform);
				if (cutterBreps is null) cutterBreps = new List<Brep>();
				cutterBreps.Add(brep);
			}
		}
		#endregion PrivateMethods

		#region Feature override
		public override void Transform(Transform xForm)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// The hole gets its parent before the breps are built.
		/// </summary>
		public override void AddToCollection(FeatureCollection collection)
		{
			collection.Add(this);
			Hole.FeatureParent = collection.parent;
			SetCutterBreps();
		}
		public override IControlBinder GetControlBinder(IUIAdapter adapter, int displayOrder)
		{
			throw new NotSupportedException();
		}

		#endregion

		/// <summary>
		/// The feature is valid only with a valid hole and all valid planes; the loop stops at the
		/// first invalid plane.
		/// </summary>
		protected override void CheckValidity()
		{
			IsValid = Hole != null && Hole.IsValid;
			foreach (Plane plane in planes)
			{
				if (!plane.IsValid)
				{
					IsValid = false;
					return;
				}
			}
		}

		#region Serialization
		/// <summary>
		/// These names must match the cases read in the deserializing constructor.
		/// </summary>
		protected override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("planes", planes);
			info.AddValue("cutterBreps", cutterBreps);
			info.AddValue("hole", Hole);
		}
		#endregion Serialization
	}
}
