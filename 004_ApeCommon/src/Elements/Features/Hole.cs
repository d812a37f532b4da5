/*
 * Hole is an abstract, serializable cutter defined by a plane, a depth and a through-all flag.
 * Setting Depth, HeadExtension or ThroughAll rebuilds the cutter Brep straight away, and Depth and
 * ThroughAll run CheckValidity before the rebuild. depthToUse returns the stored depth, or, when
 * ThroughAll is set, a depth measured against the parent feature's geometry. The serialization
 * constructor reads back the same five entry names that GetObjectData writes.
 */
using Soltavex.Ape.CommonUtils;
using Rhino.Collections;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace ApeCommon.Elements.Features
{
    [Serializable]
    public abstract class Hole : Cutter, ISerializable
    {        
        protected double depth;

        protected double headExtension = 0.5;

        protected bool throughAll;

        double throughAllDepth;

        /// <summary>
        /// This is recomputed on every read while ThroughAll is set, so it follows the parent's
        /// current geometry and also overwrites throughAllDepth whenever the projection finds a
        /// hit.
        /// </summary>
        protected double depthToUse
        {
            get
            {
                if (!ThroughAll)
                {
                    return depth;
                }

                return GetThroughAllDepth();
            }
        }

        public double Depth 
        { 
            get => depth;
            set
            {
                depth = value;
                CheckValidity();
                CreateCutterBrep();
            }
        }

        public double HeadExtension 
        { 
            get => headExtension;
            set
            {
                headExtension = value;
                CreateCutterBrep();
            }
        }

        public bool ThroughAll 
        { 
            get => throughAll;
            set
            {
                throughAll = value;
                CheckValidity();
                CreateCutterBrep();
            }
        }

        public HoleType HoleType { get; protected set; }

        /// <summary>
        /// The fields are assigned directly here, so unlike the setters no validity check or Brep
        /// rebuild runs.
        /// </summary>
        public Hole(Plane plane, double depth, bool throughAll) 
            : base(plane)
        {
            this.depth = depth;
            this.throughAll = throughAll;
        }

        protected Hole(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Entries are matched by name, so an entry absent from the stream leaves its field at
            // the initializer value; for example, headExtension stays 0.5.
            SerializationInfoEnumerator enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                SerializationEntry current = enumerator.Current;
                switch (current.Name)
                {
                    case nameof(depth): depth = info.GetDouble(current.Name); break;
                    case nameof(headExtension):
                        headExtension = info.GetDouble(current.Name); break;
                    // The literal "holeType" must match the name written in GetObjectData, because
                    // the property name differs from it in case.
                    case "holeType": HoleType = General.GetValue<HoleType>(info, current.Name); break;
                    case nameof(throughAll):
                        throughAll = General.GetValue<bool>(info, current.Name); break;
                    case nameof(throughAllDepth):
                        throughAllDepth = General.GetValue<double>(info, current.Name); break;
                }
            }

        }

        /// <summary>
        /// This falls back to depth when there is no parent, no geometry, or no projection hit.
        /// Only Brep and Extrusion geometry are considered; other types are skipped.
        /// </summary>
        protected double GetThroughAllDepth()
        {
            List<GeometryBase> geometries = FeatureParent?.GetRawGeometry();
            if (geometries == null || geometries.Count == 0) 
            {
                return depth; 
            }

            List<Brep> breps = new List<Brep>();

            foreach (GeometryBase geo in geometries)
            {
                if (geo is Brep brepGeo)
                {
                    breps.Add(brepGeo);
                }
                else if (geo is Extrusion extGeo)
                {
                    breps.Add(extGeo.ToBrep());
                }
            }

            Point3d[] projectedPoints = Intersection.ProjectPointsToBreps(breps, new List<Point3d>(){plane.Origin}, plane.Normal, 0.001);

            if( projectedPoints == null || projectedPoints.Length == 0)
            {
                return depth;
            }

            // Ordering is descending, so closest actually holds the farthest hit. With hits at 4
            // and 12, the depth becomes 12 + 10 = 22.
            Point3d closest = projectedPoints.OrderByDescending(x => x.DistanceTo(plane.Origin)).First();
            // The extra 10 units carry the cutter past the last surface hit.
            throughAllDepth = closest.DistanceTo(plane.Origin) + 10;
            
            return throughAllDepth;
        }

        protected override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(nameof(depth), depth);
            info.AddValue(nameof(headExtension), headExtension);
            info.AddValue("holeType", HoleType);
            info.AddValue(nameof(throughAll), ThroughAll);
            info.AddValue(nameof(throughAllDepth), throughAllDepth);
        }
    }
}
