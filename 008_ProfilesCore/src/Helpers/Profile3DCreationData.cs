/*
 * Holds one profile section together with the transform that places it in the model, and turns a
 * chosen extrusion path into a 3D profile. The constructor moves a world XY plane by that
 * transform and records how far the plane tilts from the three world planes, which the extruder
 * groups on. One of the SetExtrusionPath overloads must run first. After that, GetDisplayBrep
 * previews the path and CreateProfile builds Profile3D from it. AddProfile3DToDocument needs
 * CreateProfile to have run. Paths are kept in world space along this plane's normal, while the
 * profile itself is built in the section's local space by undoing the transform.
 */
using ApeCommon.Elements.Features.DrillRow;
using Profiles.Core.Profile;
using Soltavex.Ape.RhinoUtils.Extensions;
using Rhino.Commands;
using Rhino.Display;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.PlugIns;
using Rhino.UI;
using System;

namespace Profiles.Core.Helpers
{
    public class Profile3DCreationData
    {
        public Profile2D Profile2D { get; private set; }
        /// <summary>
        /// Places the section in the model; its inverse maps world-space paths back into the
        /// section's local space.
        /// </summary>
        internal Transform Transform { get; private set; }
        /// <summary>
        /// A world-space segment on the line through Plane.Origin along Plane.Normal, set by
        /// SetExtrusionPath and read by preview and creation.
        /// </summary>
        internal Line ExtrusionPath { get; private set; }

        private Plane plane = Plane.WorldXY;

        public Plane Plane { get => plane; }

        public double AngleToWorldXY { get; private set; }
        public double AngleToWorldYZ { get; private set; }
        public double AngleToWorldZX { get; private set; }
        public Profile3D Profile3D { get; private set; }

        public Profile3DCreationData(Profile2D profile2D, Transform transform)
        {
            Profile2D = profile2D;
            Transform = transform;
            // Only the private field is moved, so Plane reports the section's placed plane from
            // here on.
            plane.Transform(transform);

            GetAngleToWorldPlanes();
        }

        private void GetAngleToWorldPlanes()
        {
            AngleToWorldXY = GetAngleToPlane(Plane.WorldXY);
            AngleToWorldYZ = GetAngleToPlane(Plane.WorldYZ);
            AngleToWorldZX = GetAngleToPlane(Plane.WorldZX);
        }

        private double GetAngleToPlane(Plane referencePlane)
        {
            // VectorAngle gives 0 to π; the steps below fold it to 0 to π/2 so a normal and its
            // reverse give the same value, e.g. 2.0 rad becomes π − 2 ≈ 1.1416.
            double angle = Vector3d.VectorAngle(referencePlane.Normal, Plane.Normal);
            if (angle >= Math.PI)
            {
                angle -= Math.PI;
            }
            // Normalize angle to be between 0 and π/2 (0° and 90°)
            if (angle > Math.PI / 2)
            {
                angle = Math.PI - angle;
            }
            // Rounding to 7 places lets angles that differ only by floating noise compare equal
            // when the extruder groups sections on them.
            angle = Math.Round(angle, 7);
            return angle;
        }

        internal void SetExtrusionPath(Point3d endPoint, bool bothSides, Plane referencePlane)
        {
            if (!bothSides)
            {
                // ClosestPoint with false projects onto the unbounded line, so the path ends at
                // the picked point dropped onto this section's normal, on either side of the
                // origin.
                Rhino.Geometry.Line ordinateLine = new Rhino.Geometry.Line(Plane.Origin, Plane.Normal);
                Point3d adjustedPoint = ordinateLine.ClosestPoint(endPoint, false);
                ExtrusionPath = new Line(ordinateLine.From, adjustedPoint);
            }
            else
            {
                Rhino.Geometry.Line OrdinateLine = new Rhino.Geometry.Line(Plane.Origin, Plane.Normal);
                // The distance is straight-line and unsigned, so a pick below the reference origin
                // still gives a symmetric span; e.g. reference origin (0,0,0), normal Z, end point
                // (0,0,5) gives (0,0,-5) and (0,0,5), which are then projected onto this section's
                // normal line for a 10-unit path.
                double distance = referencePlane.Origin.DistanceTo(endPoint);
                Point3d startpoint = new Point3d(referencePlane.Origin) + new Vector3d(-referencePlane.Normal) * distance;
                var primaryPoint = new Point3d(referencePlane.Origin) + new Vector3d(referencePlane.Normal) * distance;

                Point3d AdjustedStartPoint = OrdinateLine.ClosestPoint(startpoint, false);
                Point3d adjustedEndPoint = OrdinateLine.ClosestPoint(primaryPoint, false);
                ExtrusionPath = new Line(AdjustedStartPoint, adjustedEndPoint);
            }
        }

        internal void SetExtrusionPath(double distance, bool bothSides)
        {
            if (!bothSides)
            {
                // Line(Point3d, Vector3d) ends at origin plus span, so a negative distance
                // extrudes against the normal.
                ExtrusionPath = new Rhino.Geometry.Line(Plane.Origin, Plane.Normal * distance);
            }
            else
            {
                var profilePath = new Rhino.Geometry.Line(Plane.Origin, Plane.Normal * distance);
                var otherSideProfilePath = new Rhino.Geometry.Line(Plane.Origin, -Plane.Normal * distance);
                // Runs from origin − normal·distance to origin + normal·distance, e.g. distance 5
                // gives a 10-unit path centred on the section.
                ExtrusionPath = new Rhino.Geometry.Line(otherSideProfilePath.To, profilePath.To);
            }
        }

        internal void SetExtrusionPath(Curve curve)
        {
            Rhino.Geometry.Line ordinateLine = new Rhino.Geometry.Line(Plane.Origin, Plane.Normal);
            // Only the curve's endpoints are used, projected onto the normal line, so the curve's
            // direction sets the path direction.
            Point3d adjustedStartPoint = ordinateLine.ClosestPoint(curve.PointAtStart, false);
            Point3d adjustedEndPoint = ordinateLine.ClosestPoint(curve.PointAtEnd, false);
            ExtrusionPath = new Rhino.Geometry.Line(adjustedStartPoint, adjustedEndPoint);
        }

        internal Brep GetDisplayBrep()
        {
            var outlineCurveToDisplay = Profile2D.CurrentMember.OutlineCurve.DuplicateCurve();

            // Adjust path based on member transform
            var extrusionPath = ExtrusionPath;
            // Line is a value type, so this moves only the local copy into the section's local
            // space; ExtrusionPath keeps its world coordinates.
            extrusionPath.Transform(Transform.GetInverse());

            // The outline is defined on world XY and is mapped onto a plane at the path start that
            // has the block plane's X and Y axes.
            Plane basePlane = new Plane(extrusionPath.From, Profile2D.BaseBlockPlane.XAxis, Profile2D.BaseBlockPlane.YAxis);
            Transform transform = Transform.PlaneToPlane(Plane.WorldXY, basePlane);
            outlineCurveToDisplay.Transform(transform);

            var extrusionSrf = Surface.CreateExtrusion(outlineCurveToDisplay, extrusionPath.Direction);

            if (extrusionSrf == null)
            {
                // Returning null lets the preview skip drawing when the extrusion cannot be made.
                return null;
            }

            // The brep is in local space; the caller applies Transform to draw it where the
            // section sits.
            return extrusionSrf.ToBrep();
        }

        public void CreateProfile(Rhino.RhinoDoc doc)
        {
            // Plane is a struct, so these copies can be moved to the path's start and end without
            // changing the field.
            Plane plane1 = Plane;
            Plane plane2 = Plane;

            plane1.Translate(ExtrusionPath.From - plane1.Origin);
            plane2.Translate(ExtrusionPath.To - plane2.Origin);

            // Both end planes go into local space to match the WorldXY base plane passed to
            // Profile3D.Create.
            Transform transform = TranformExtension.GetInverse(Transform);

            plane1.Transform(transform);
            plane2.Transform(transform);

            Profile3D = Profile3D.Create(Profile2D, Plane.WorldXY, plane1, plane2, doc.ModelUnitSystem);
        }

        public void AddProfile3DToDocument(Rhino.RhinoDoc doc)
        {
            // Transform places the locally built profile back where the section sits; Profile3D is
            // null until CreateProfile has run.
            Profile3D.AddToDocument(doc, Transform, doc.CreateDefaultAttributes(), null);
        }
    }
}
