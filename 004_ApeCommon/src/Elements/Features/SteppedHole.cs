/*
 * Models a hole with a wide head bore of length BoreDepth over a narrower shaft, and builds the
 * cutter as the boolean union of two solid cylinders. Each setter stores its value, rechecks
 * validity, refreshes a circle where needed and rebuilds the cutter, which is null when invalid.
 * The cylinders are built directly from the plane-aligned circles, so those circles must be
 * current before CreateCutterBrep runs. Transform keeps the circles, the plane and the brep in
 * step without rebuilding.
 */
using ApeCommon.Adapters;
using Soltavex.Ape.CommonUtils;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ApeCommon.Elements.Features
{
    [Serializable]
    public class SteppedHole : Hole, ISerializable
    {
        private double diameter;

        private double headDiameter;

        private double boreDepth;

        private Circle holeCircle;

        private Circle headCircle;
        /// <summary>
        /// Validity is rechecked before the circle and cutter are refreshed; a diameter that fails
        /// the checks leaves the cutter null.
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
        /// Changing the bore depth touches neither circle; only the length of the head cylinder
        /// changes.
        /// </summary>
        public double BoreDepth
        {
            get => boreDepth;
            set
            {
                boreDepth = value;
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

        /// <summary>
        /// Fields are assigned directly and the chain runs once. The circles are created before
        /// CreateCutterBrep because the cutter is built from them.
        /// </summary>
        public SteppedHole(
            Plane plane, 
            double diameter,
            double headDiameter,
            double boreDepth,
            double depth,
            bool throughAll) : base(plane, depth, throughAll)
        {
            this.diameter = diameter;
            this.headDiameter = headDiameter;
            this.boreDepth = boreDepth;
            HoleType = HoleType.SteppedHole;
            CreateHoleCircle();
            CreateHeadCircle();
            CheckValidity();
            CreateCutterBrep();
        }

        /// <summary>
        /// Entries are matched by the keys from GetObjectData and unknown keys are ignored. The
        /// stored circles are taken as they are, and the cutter is not rebuilt.
        /// </summary>
        protected SteppedHole(SerializationInfo info, StreamingContext context) : base(info, context)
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
                    case nameof(boreDepth): boreDepth = info.GetDouble(current.Name); break;
                }
            }
            if (!IsValid)
            {
                CheckValidity();
            }
        }

        /// <summary>
        /// Invalid input returns early and keeps the previous circle. IsValid is false in that
        /// case, so CreateCutterBrep does not build from it.
        /// </summary>
        private void CreateHoleCircle()
        {
            if (!plane.IsValid || diameter <= 0)
            {
                return;
            }
            holeCircle = new Circle(Plane, Plane.Origin, Diameter / 2);

        }

        private void CreateHeadCircle()
        {
            if (!plane.IsValid || headDiameter <= 0)
            {
                return;
            }
            headCircle = new Circle(Plane, Plane.Origin, HeadDiameter / 2);
        }

        internal protected override void CreateCutterBrep()
        {
            if (!IsValid)
            {
                CutterBrep = null;
                return;
            }

            // Copies are used so the translation does not move the stored HeadCircle; the head
            // disc is shifted back along the plane normal by headExtension.
            Circle headCustomCircle = new Circle(headCircle.Plane,
                headCircle.Center, headCircle.Radius);
            headCustomCircle.Translate(plane.ZAxis * -headExtension);
            


            Circle holeCustomCircle = new Circle(holeCircle.Plane,
                holeCircle.Center, holeCircle.Radius);

            Curve headCurve = headCustomCircle.ToNurbsCurve();
            Curve holeCurve = holeCustomCircle.ToNurbsCurve();

            // Each circle becomes a planar disc, and the first Brep from CreatePlanarBreps is
            // used.
            Brep headCustomCircleBrep =
                Brep.CreatePlanarBreps(headCurve, 0.001)[0];

            Brep holeCustomCircleBrep =
                Brep.CreatePlanarBreps(holeCurve, 0.001)[0];

            // Offsetting the head disc as a solid gives a cylinder spanning the head extension
            // plus the bore. With boreDepth 5 and headExtension 1 it is 6 long.
            Brep headBrep = Brep.CreateFromOffsetFace(
                headCustomCircleBrep.Faces[0], boreDepth + headExtension, 0.001,
                false, true);
            // The shaft cylinder starts at the plane origin and is depthToUse long.
            Brep holeBrep = Brep.CreateFromOffsetFace(
                holeCustomCircleBrep.Faces[0], depthToUse, 0.001,
                false, true);

            // Both solids are made outward-facing before the union.
            if (headBrep.SolidOrientation == BrepSolidOrientation.Inward)
            {
                headBrep.Flip();
            }
            if (holeBrep.SolidOrientation == BrepSolidOrientation.Inward)
            {
                holeBrep.Flip();
            }

            // The first union result becomes the cutter, and base.CreateCutterBrep then notifies
            // listeners.
            Brep union = Brep.CreateBooleanUnion(new List<Brep>() { headBrep, holeBrep }, 0.001)[0];

            cutterBrep = union;

            base.CreateCutterBrep();
        }

        /// <summary>
        /// Requires a valid plane, positive diameters with the head wider than the shaft, and
        /// positive depthToUse and BoreDepth. BoreDepth is not compared with the hole depth.
        /// </summary>
        protected override void CheckValidity()
        {
            IsValid = Plane.IsValid && HeadDiameter > Diameter && 
                HeadDiameter > 0 && Diameter > 0 && depthToUse > 0 && BoreDepth > 0;
        }

        public override void Transform(Transform xForm)
        {
            plane.Transform(xForm);
            holeCircle.Transform(xForm);
            headCircle.Transform(xForm);
            cutterBrep?.Transform(xForm);
        }

        /// <summary>
        /// The nameof keys must match the deserialization constructor, so renaming a field stops
        /// existing data from being read back.
        /// </summary>
        protected override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue(nameof(diameter), diameter);
            info.AddValue(nameof(headDiameter), headDiameter);
            info.AddValue(nameof(holeCircle),  holeCircle);
            info.AddValue(nameof(headCircle),  headCircle);
            info.AddValue(nameof(boreDepth),  boreDepth);
        }

        public override IControlBinder GetControlBinder(IUIAdapter adapter, int displayOrder)
        {
            return new SteppedHoleBinder("Stepped Hole", "Stepped Hole", this, displayOrder, ControlType.Feature,
                this, false, null, adapter);
        }

        public override string ToString()
        {
            return "Stepped Hole";
        }
    }
}
