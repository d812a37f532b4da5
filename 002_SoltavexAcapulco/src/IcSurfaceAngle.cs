using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using Rhino.Input;
using Rhino.Input.Custom;

using System;

namespace Soltavex.Acapulco
    {
    /// <summary>
    /// Command that finds the elbow angle of 2 selected surfaces. It does not have nested rhino commands. It just runs as a
    /// simple getObject function
    /// </summary>
    [System.Runtime.InteropServices.Guid("da9afb1c-0615-4ea2-97a7-f95bd059230c")]
    public class IcSurfaceAngle : Rhino.Commands.Command
        {
        public IcSurfaceAngle()
            {
            Instance = this;
            }

        ///<summary>The only instance of this command.</summary>
        public static IcSurfaceAngle Instance
            {
            get; private set;
            }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName
            {
            get { return "acSurfaceAngle"; }
            }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
            {

            //if command is run
            if (mode == RunMode.Interactive)
                //now normal run
                {
                string surfaceVal;

                var go = new GetObject();
                go.SetCommandPrompt("Select first surface");
                surfaceVal = "First surface";
                go.GeometryFilter = Rhino.DocObjects.ObjectType.Surface;
                go.SubObjectSelect = true;

                //cull block geometry and block instances from this
                go.SetCustomGeometryFilter(SelectOnlyFace);

                // The Get result is not checked; CommandResult alone decides whether to go on.
                go.Get();

                if (go.CommandResult() != Result.Success) return go.CommandResult();

                var objRef1 = go.Object(0);
                // The frame at the middle of the surface domain stands in for the whole surface.
                var plane1 = GetPlaneFromSurface(objRef1, doc, surfaceVal);

                //new getobject for second
                go = new GetObject();
                go.SetCommandPrompt("Select second surface");
                surfaceVal = "Second surface";
                go.GeometryFilter = Rhino.DocObjects.ObjectType.Surface;
                go.SubObjectSelect = true;

                //cull block geometry and block instances from this
                go.SetCustomGeometryFilter(SelectOnlyFace);

                go.Get();
                if (go.CommandResult() != Result.Success) return go.CommandResult();
                var objRef2 = go.Object(0);
                var plane2 = GetPlaneFromSurface(objRef2, doc, surfaceVal);

                //calculate intersect angle
                var angle = PlanesAngle(plane1, plane2);

                //find plane intersect
                var interPlanePoint = plane2.ClosestPoint(plane1.Origin);
                // Only values of 360 or more, or -360 or less, are reset to 0; PlanesAngle returns
                // at most 180 degrees, so this does not change what is printed.
                if (angle >= 360 || angle <= -360)
                    {
                    angle = 0;
                    }

                // Parallel planes do not intersect, so PlanesAngle returns 0 and the distance is
                // reported instead.
                if (angle == 180 || angle == 0)
                    {
                    // This is the distance from plane1's origin to its projection on plane2, which
                    // is the gap between the two parallel planes.
                    var distances = plane1.Origin.DistanceTo(interPlanePoint);
                    RhinoApp.WriteLine("Surfaces parallel distance: " + Convert.ToString(distances));
                    }

                RhinoApp.WriteLine("Angle between surfaces is " + Convert.ToString(angle) + "°");

                doc.Views.Redraw();
                RhinoApp.Wait();
                }

            else
                {
                RhinoApp.WriteLine("Command Line Control not yet activated");
                }

            return Result.Success;
            }

        bool IsZero(double angle)
            {
            //if the angle is below 0.001 then it's considered 0
            if (angle < 0.001)
                {
                return true;
                }
            return false;
            }

        /// <summary>
        /// Method to get a plane from a planar surface
        /// </summary>
        /// <param name="objRef1"></param>
        /// <param name="RhinoDoc"></param>
        /// <param name="surfaceVal"></param>
        /// <returns></returns>
        public Plane GetPlaneFromSurface(ObjRef objRef1, RhinoDoc RhinoDoc, string surfaceVal)
            {
            var surface = objRef1.Surface();

            //get point of interest. otherwise if non planar surface then will get false plane
            if (surface.IsPlanar() == false)
                {
                // For a non-planar surface the angle holds only at the domain midpoint, so that
                // point is printed for the user.
                surface.FrameAt(surface.Domain(0).Mid, surface.Domain(1).Mid, out Plane pointOfInterest);
                RhinoApp.WriteLine(surfaceVal + " is not planar. Evaluating angle at point x: " + pointOfInterest.OriginX.ToString() +
                    " y: " + pointOfInterest.OriginY.ToString() + " z: " + pointOfInterest.OriginZ.ToString());

                RhinoDoc.Objects.UnselectAll();
                RhinoDoc.Views.Redraw();

                return pointOfInterest;
                }
            else
                {
                surface.FrameAt(surface.Domain(0).Mid, surface.Domain(1).Mid, out Plane pointOfInterest);

                RhinoDoc.Objects.UnselectAll();
                RhinoDoc.Views.Redraw();
                return pointOfInterest;
                }
            }

        public static double PlanesAngle(Plane plane1, Plane plane2, bool returnDegrees = true)
            {
            double result = 0;

            // When the planes are parallel the intersection fails and the result stays 0, which is
            // 0 degrees.
            if (Rhino.Geometry.Intersect.Intersection.PlanePlane(plane1, plane2, out Line intersection))
                {
                //get the angle of the intersection plane and the two planes
                var xPlane1 = Vector3d.CrossProduct(intersection.Direction, plane1.ZAxis);
                var xPlane2 = Vector3d.CrossProduct(intersection.Direction, plane2.ZAxis);
                // Reversing one in-plane direction makes the result the inside joint angle, so two
                // perpendicular planes give 90 degrees.
                xPlane2.Reverse();

                // VectorAngle gives radians from 0 to pi, so the degree result is between 0 and
                // 180.
                result = Vector3d.VectorAngle(xPlane1, xPlane2);
                }

            if (returnDegrees)
                result = RhinoMath.ToDegrees(result);

            return result;
            }

        private bool SelectOnlyFace(RhinoObject rhObject, GeometryBase geometry, ComponentIndex componentIndex)
            {
            if (rhObject.IsInstanceDefinitionGeometry)
                {
                return false;
                }

            if (geometry.ObjectType == Rhino.DocObjects.ObjectType.InstanceReference)
                {
                return false;
                }

            if (geometry.ObjectType == Rhino.DocObjects.ObjectType.Surface)
                {
                return true;
                }

            if (rhObject.Geometry is BrepFace)
                {
                return true;
                }

            return false;
            }
        }
    }
