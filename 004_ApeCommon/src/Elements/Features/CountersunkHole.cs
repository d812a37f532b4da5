/*
 * Models a countersunk hole from a hole plane, a shaft diameter, a head diameter and an included
 * sink angle. From these it derives the cone depth, two reference circles and a solid cutter made
 * by revolving a profile. Each parameter setter runs the same chain: store the value, recompute
 * IsValid, rebuild any affected circle, then rebuild CutterBrep, which is set to null whenever the
 * parameters are invalid. The cutter is built in world coordinates and mapped onto the hole plane.
 * Transform moves the existing plane, circles and brep in place instead of rebuilding them.
 */
using ApeCommon.Adapters;
using Soltavex.Ape.CommonUtils;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ApeCommon.Elements.Features
{
    [Serializable]
    public class CountersunkHole : Hole, ISerializable
    {
        private double diameter;

        private double headDiameter;

        private double sinkAngle;

        private Circle holeCircle;

        private Circle headCircle;

        /// <summary>
        /// Validity is rechecked before the circle and cutter are rebuilt, so CreateCutterBrep sees
        /// the new state and nulls the cutter when, for example, the new diameter is no longer
        /// smaller than HeadDiameter.
        /// </summary>
        public virtual double Diameter 
        { 
            get => diameter;
            set
            {
                diameter = value;
                CheckValidity();
                CreateHoleCircle();
                CreateCutterBrep();
            }
        }

        public virtual double HeadDiameter 
        { 
            get => headDiameter;
            set
            { 
                headDiameter = value;
                CheckValidity();
                CreateHeadCircle();
                CreateCutterBrep();
            }
        }

        /// <summary>
        /// The included angle is in degrees and is halved in GetSinkDepth. The setter clamps it to
        /// 10–170, so 180 is stored as 170 and 5 as 10. The constructor and deserialization assign
        /// the raw value without this clamp.
        /// </summary>
        public double SinkAngle
        {
            get => sinkAngle;
            set
            {
                sinkAngle = value;
                if (value > 170)
                {
                    sinkAngle = 170;
                }
                if(value < 10)
                {
                    sinkAngle = 10;
                }
                CheckValidity();
                CreateCutterBrep();
            }
        }

        public Circle HoleCircle 
        { 
            get => holeCircle;
            private set => holeCircle = value;
        }

        public Circle HeadCircle 
        { 
            get => headCircle;
            private set => headCircle = value; 
        }

        public double SinkDepth
        {
            get => GetSinkDepth();
        }

        /// <summary>
        /// Fields are assigned directly, bypassing the setters, and the chain runs once at the end.
        /// CheckValidity must run before CreateCutterBrep because the cutter is only built when
        /// IsValid is true.
        /// </summary>
        public CountersunkHole(Plane plane, double diameter, double headDiameter, double sinkAngle, double depth, bool throughAll)
            : base(plane, depth, throughAll)
        {

            this.diameter = diameter;
            this.headDiameter = headDiameter;
            this.sinkAngle = sinkAngle;
            HoleType = HoleType.CountersunkHole;
            CreateHoleCircle();
            CreateHeadCircle();
            CheckValidity();
            CreateCutterBrep();
        }

        /// <summary>
        /// Entries are matched by the keys written in GetObjectData; unknown keys are ignored and a
        /// missing key leaves the field at its default. The stored circles are read back as they
        /// are, and the cutter brep is not rebuilt here.
        /// </summary>
        protected CountersunkHole(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            SerializationInfoEnumerator enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                SerializationEntry current = enumerator.Current;
                switch (current.Name)
                {
                    case nameof(diameter): diameter = info.GetDouble(current.Name); break;
                    case nameof(headDiameter): headDiameter = info.GetDouble(current.Name); break;
                    case nameof(holeCircle): holeCircle = General.GetValue<Circle>(info, current.Name); break;
                    case nameof(headCircle): headCircle = General.GetValue<Circle>(info, current.Name); break;
                    case nameof(sinkAngle): sinkAngle = info.GetDouble(current.Name); break;
                }
            }
            // Validity is recomputed only when the base state reports invalid; a valid state is
            // kept without rechecking.
            if (!IsValid)
            {
                CheckValidity();
            }
        }

        /// <summary>
        /// An invalid plane or a non-positive diameter sets HoleCircle to Circle.Unset rather than
        /// keeping a stale circle.
        /// </summary>
        private void CreateHoleCircle()
        {
            if (!plane.IsValid || diameter <= 0)
            {
                HoleCircle = Circle.Unset;
                return;
            }
            holeCircle = new Circle(Plane, Plane.Origin, Diameter / 2);

        }

        private void CreateHeadCircle()
        {
            if (!plane.IsValid || headDiameter <= 0)
            {
                HeadCircle = Circle.Unset;
                return;
            }
            headCircle = new Circle(Plane, Plane.Origin, HeadDiameter / 2);
        }

        /// <summary>
        /// Gives the cone height between the head radius R and the shaft radius r as (R − r) /
        /// tan(angle / 2). For HeadDiameter 20, Diameter 10 and SinkAngle 90 this is (10 − 5) /
        /// tan(45°) = 5. Non-positive inputs return 0 and also set IsValid to false as a side
        /// effect.
        /// </summary>
        private double GetSinkDepth()
        {
            if (headDiameter <= 0 || diameter <= 0 || sinkAngle <= 0)
            {
                IsValid = false;
                return 0;
            }
            return ((headDiameter / 2) - (diameter / 2)) / Math.Tan(RhinoMath.ToRadians(sinkAngle / 2));
        }

        internal protected override void CreateCutterBrep()
        {
            if (!IsValid)
            {
                CutterBrep = null;
                return;
            }

            // The profile is drawn around the world Z axis and is only mapped onto the hole plane
            // at the end.
            Plane planeToUse = Plane.WorldXY;

            Circle throughCircle = new Circle(planeToUse, planeToUse.Origin, diameter / 2);
            // The half profile lies at x = 0. It runs from the axis at -headExtension out to the
            // head radius, up to z = 0, along the cone to the shaft radius at z = SinkDepth, down
            // to depthToUse and back to the axis.
            Point3d extendPoint = new Point3d(0, 0, -headExtension);
            Point3d headInXZ = new Point3d(0, -headDiameter / 2, -headExtension);
            Point3d opposite = new Point3d(0, -headDiameter / 2, 0);
            Point3d sinkPoint = new Point3d(0, -diameter / 2, SinkDepth);
            Point3d insideDepth = new Point3d(0, -diameter / 2, depthToUse);
            Point3d outsideDepth = new Point3d(0, 0, depthToUse);

            Curve extendLine = new Line(extendPoint, headInXZ).ToNurbsCurve();
            Curve headLine = new Line(headInXZ, opposite).ToNurbsCurve();
            Curve sinkLine = new Line(opposite, sinkPoint).ToNurbsCurve();
            Curve toDepthLine = new Line(sinkPoint, insideDepth).ToNurbsCurve();
            Curve widthLine = new Line(insideDepth, outsideDepth).ToNurbsCurve();

            List<Curve> curves = new List<Curve>()
            {
                extendLine, headLine, sinkLine, toDepthLine, widthLine
            };

            // Consecutive lines share endpoints, so they join into one profile, and the first
            // result from JoinCurves is used.
            Curve joinedCurves = Curve.JoinCurves(curves, 0.0001)[0];
            // The profile is revolved about the world Z axis along the shaft-radius circle to form
            // the solid of extension, cone and shaft.
            Brep brep = NurbsSurface.CreateRailRevolvedSurface(
                joinedCurves, throughCircle.ToNurbsCurve(),
                new Line(Plane.WorldXY.Origin, Plane.WorldXY.ZAxis), false).ToBrep();

            // Flipping an inward-facing solid keeps the cutter's normals pointing outward.
            if (brep.SolidOrientation == BrepSolidOrientation.Inward)
            {
                brep.Flip();
            }

            // Maps world XY onto the hole plane, so the cutter's Z axis follows the plane normal.
            brep.Transform(Rhino.Geometry.Transform.PlaneToPlane(planeToUse, plane));

            cutterBrep = brep;

            // Called last so that the base notifies listeners only after cutterBrep holds the new
            // solid.
            base.CreateCutterBrep();
        }

        /// <summary>
        /// The plane and circles are struct fields transformed in place, so they stay in step with
        /// the brep without a rebuild.
        /// </summary>
        public override void Transform(Transform xForm)
        {
            plane.Transform(xForm);
            holeCircle.Transform(xForm);
            headCircle.Transform(xForm);
            cutterBrep?.Transform(xForm);
        }

        public override void AddToCollection(FeatureCollection collection)
        {
            base.AddToCollection(collection);
        }

        /// <summary>
        /// Keys come from nameof, so renaming a field changes its key and stops existing data from
        /// being read back by the constructor above.
        /// </summary>
        protected override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(nameof(diameter), diameter);
            info.AddValue(nameof(headDiameter), headDiameter);
            info.AddValue(nameof(holeCircle), holeCircle);
            info.AddValue(nameof(headCircle), headCircle);
            info.AddValue(nameof(sinkAngle), sinkAngle);
        }

        /// <summary>
        /// Requires a valid plane, positive diameters with the head wider than the shaft, a
        /// non-zero sink depth and a positive depthToUse. Reading SinkDepth may set IsValid to
        /// false, but this assignment overwrites that.
        /// </summary>
        protected override void CheckValidity()
        {
            IsValid = Plane.IsValid && SinkDepth != 0 && HeadDiameter > Diameter && HeadDiameter > 0 && Diameter > 0 && depthToUse > 0;
        }

        public override IControlBinder GetControlBinder(IUIAdapter adapter, int displayOrder)
        {
            return new CountersunkHoleBinder("Countersunk Hole", "Countersunk Hole", 
                this, displayOrder, ControlType.Feature, this, false, null, adapter);
        }

        public override string ToString()
        {
            return "Countersunk Hole";
        }


    }
}
