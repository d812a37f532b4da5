/*
 * Finds a small oriented bounding box for a curve, mesh or brep by boxing the geometry against
 * candidate planes and keeping the box with the least volume. Candidate planes come from the world
 * planes, the active viewport's clipping planes and the geometry itself: face planes, mesh
 * triangles or planes derived from curves. A constructor picks the search for its geometry type
 * and stores the winner in MinimalBoundingBox. Each search then rotates around the winning plane
 * at a fixed step of 5 and keeps any smaller box. When computeHeavy is set it repeats that with
 * RotationStep, so both must be assigned before the search starts, as every constructor does.
 */
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Geometry;
using Rhino.DocObjects;
using Rhino.Collections;
using Rhino.FileIO;

namespace Soltavex.Ape.RhinoUtils.Utilities
{
    public class MinimalBBox
    {
        /// <summary>
        /// Public and mutable; each new instance copies it into step when the instance is created,
        /// so changing it affects only instances built afterwards.
        /// </summary>
        public static int DefaultStep = 5;
        private double step = DefaultStep;

        /// <summary>
        /// computeHeavy and RotationStep are set before GetMeshBBox runs because that method reads
        /// both; the light argument is what switches the extra RotationStep pass on.
        /// </summary>
        public MinimalBBox(Rhino.Geometry.Mesh newMesh, 
            bool light = false, double newStep = 0)
        {
            computeHeavy = light;
            RotationStep = newStep;
            mesh = newMesh;
            MinimalBoundingBox = GetMeshBBox(mesh);
        }
        /// <summary>
        /// The brep search goes through TryGetMinimalBoundingBox, which reads clipping planes from
        /// RhinoDoc.ActiveDoc's active view, so it needs an open document with an active view.
        /// </summary>
        public MinimalBBox(Rhino.Geometry.Brep newBrep, 
            bool light = false, double newStep = 0)
        {

            computeHeavy = light;
            RotationStep = newStep;
            brep = newBrep;
            MinimalBoundingBox = TryGetMinimalBoundingBox(brep);
        }
        /// <summary>
        /// Dispatches by runtime type to the matching typed constructor and copies its result;
        /// geometry that is none of Curve, Mesh or Brep leaves MinimalBoundingBox at the default
        /// Box.
        /// </summary>
        public MinimalBBox(GeometryBase geometry, bool light, double newStep)
        {

            computeHeavy = light;
            RotationStep = newStep;
            Rhino.Geometry.Curve curveObject = geometry as Curve;
            if (curveObject != null)
            {
                var mb = new MinimalBBox(curveObject, light, newStep);
                this.MinimalBoundingBox = mb.MinimalBoundingBox;
                
            }
            var meshObject = geometry as Mesh;
            if (meshObject != null)
            {
                var mb = new MinimalBBox(meshObject, light, newStep);
                this.MinimalBoundingBox = mb.MinimalBoundingBox;
            }
            var brepObject = geometry as Brep;
            if (brepObject != null)
            {
                var mb = new MinimalBBox(brepObject, light, newStep);
                this.MinimalBoundingBox = mb.MinimalBoundingBox;
            }
        }
        /// <summary>
        /// Boxes the curve directly in the constructor rather than through GetCurveBoundingBox,
        /// with one candidate pass and an optional heavy pass.
        /// </summary>
        public MinimalBBox(Curve newCurve,
            bool light = false, double newStep = 0)
        {
            computeHeavy = light;
            curve = newCurve;
            RotationStep = newStep;
            bool arcConvert = false;
            // Any exception from TryGetArc is swallowed and leaves arcConvert false, which sends
            // the curve through the box search.
            try
            {
                Arc arc;
                arcConvert = newCurve.TryGetArc(out arc);
            }
            catch
            {

            }

            if (newCurve.IsPlanar())
            {
                RhinoApp.WriteLine("Curve is planar. Resulting Bounding Box will have 0 height.");
                arcConvert = false;
            }

            // Planar curves, arcs included, are reset above and go through the search, so
            // MinimalBoundingBox gets a flat box.
            if (!arcConvert)
            {
                // GetCurveBBoxes returns candidate boxes and, through refBBox, a reference box
                // that becomes the starting answer.
                var bboxes = MinimalBBoxMethods.GetCurveBBoxes(newCurve, out var refBBox);
                this.MinimalBoundingBox = refBBox;
                // An empty candidate list makes sortedList[0] throw; the empty catch then keeps
                // refBBox as the result.
                try
                {
                    var sortedList = bboxes
                        .OrderBy(o => o.Volume)
                        .ToList();
                    // The comparison is strict, so a flat reference box with volume 0, as a planar
                    // curve gives, is never replaced: 0 < 0 is false.
                    if (sortedList[0].Volume < refBBox.Volume)
                    {
                        this.MinimalBoundingBox = sortedList[0];

                    }
                }
                catch
                {
                }

                // Rotates around the plane of the box chosen so far using RotationStep and keeps
                // the result only if its volume is smaller.
                if (computeHeavy)
                {
                    var rotPlanes = Planes.GetRotatedPlanes(MinimalBoundingBox.Plane, RotationStep);
                    var mingeos = Boxes.GetMinimumBoundingBoxFromPlanes(newCurve, rotPlanes);
                    if (mingeos.Volume < MinimalBoundingBox.Volume)
                    {
                        MinimalBoundingBox = mingeos;
                    }
                }
            }
        }


        /// <summary>
        /// Zero, NaN and other values RhinoMath does not treat as valid are ignored and the
        /// previous step is kept. For example, the constructors' default newStep of 0 leaves step
        /// at DefaultStep, which is 5.
        /// </summary>
        public double RotationStep
        {
            get { return step; }
            set
            {
                if (RhinoMath.IsValidDouble(value) && value != 0)
                {
                    step = value;
                }
            }
        }

        public Box MinimalBoundingBox { get; set; }

        public Rectangle3d MinimalRectangle { get; set; }

        public Plane DocRefPlane { get; set; } = Rhino.Geometry.Plane.WorldXY;

        private Brep brep { get; set; }
        private Mesh mesh { get; set; }
        private Curve curve { get; set; }
        private bool computeHeavy { get; set; }
        public Plane DocClipPlane { get; set; }

        /// <summary>
        /// Same search as TryGetMinimalBoundingBox, but the clipping planes come from
        /// MinimalBBoxMethods and non-planar faces add planes from TryGetCurveBBoxPlanes. This
        /// method is public and reads computeHeavy and RotationStep from the instance.
        /// </summary>
        public Box GetBrepBoundingBox(Brep brep)
        {
            // Starts from the accurate world-aligned box, so any later candidate must beat the
            // world-axis volume to be used.
            var bbox = new Box(brep.GetBoundingBox(true));

            var planes = new List<Plane>() { Plane.WorldXY, Plane.WorldYZ, Plane.WorldZX };
            if (MinimalBBoxMethods.TryGetClippingPlanes(out var clippingPlanes))
            {
                planes.AddRange(clippingPlanes);
            }
            
            foreach (var face in brep.Faces.ToList())
            {
                // Planar faces add their own plane. Other faces add planes fitted to their outer
                // trim loop as a 3D curve; these can let a curved face still suggest a good
                // orientation.
                if (face.UnderlyingSurface().IsPlanar())
                {
                    face.UnderlyingSurface().TryGetPlane(out var surfacePlane);
                    if (surfacePlane.IsValid)
                    {
                        planes.Add(surfacePlane);
                    }
                }
                else
                {
                    if (MinimalBBoxMethods.TryGetCurveBBoxPlanes(face.OuterLoop.To3dCurve(), out var curveBoundingBoxPlanes))
                    {
                        planes.AddRange(curveBoundingBoxPlanes);
                    }
                }
            }
            

            
            var newBBox = new List<Box>();
            foreach (var plane in planes)
            {
                brep.GetBoundingBox(plane, out var planeBBox);
                if (planeBBox.IsValid)
                {
                    newBBox.Add(planeBBox);
                }
            }
            // If no plane produced a valid box, indexing the empty list throws and the catch keeps
            // the world-aligned box.
            try
            {
                var sortedList = newBBox
                    .OrderBy(o => o.Volume)
                    .ToList();
                if (sortedList[0].Volume < bbox.Volume)
                {
                    bbox = sortedList[0];

                }
            }
            catch
            {
            }

            // This refinement always uses step 5, whatever RotationStep holds; only the heavy pass
            // below uses RotationStep.
            var planesRot = Planes.GetRotatedPlanes(bbox.Plane, 5);
            var minBBoxNew = MinimalBBoxMethods.GetAlignedBBoxListThreaded(brep, planesRot)
                .OrderBy(o => o.Volume)
                .ToList();
            if (minBBoxNew[0].IsValid)
            {
                if (minBBoxNew[0].Volume < bbox.Volume)
                {
                    bbox = minBBoxNew[0];

                }
            }

            if (computeHeavy)
            {
                var rotPlanes = Planes.GetRotatedPlanes(bbox.Plane, RotationStep);
                var minBBox = MinimalBBoxMethods.GetAlignedBBoxListThreaded(brep, rotPlanes)
                    .OrderBy(o => o.Volume)
                    .ToList();
                if (minBBox[0].IsValid)
                {
                    if (minBBox[0].Volume < bbox.Volume)
                    {
                        bbox = minBBox[0];
                    }
                }
            }
            


            return bbox;
        }
        /// <summary>
        /// Runs several stages in turn: reference boxes from GetCurveBBoxes, an optional heavy
        /// pass, a second GetCurveBBoxes pass, a step-5 rotation and a second optional heavy pass.
        /// Each stage replaces boundingBox only with a valid, smaller box.
        /// </summary>
        private Box GetCurveBoundingBox(Curve inputCurve)
        {
            var boundingBox = new Box(inputCurve.GetBoundingBox(true));
            var planes = new List<Plane>() { Plane.WorldXY, Plane.WorldYZ, Plane.WorldZX };
            if (MinimalBBoxMethods.TryGetClippingPlanes(out var clippingPlanes))
            {
                planes.AddRange(clippingPlanes);
            }

            if (MinimalBBoxMethods.TryGetCurveBBoxPlanes(inputCurve, out var curvePlanes))
            {
                planes.AddRange(curvePlanes);
            }

            var newBBox = new List<Box>();
            try
            {
                var sortedList = newBBox
                    .OrderBy(o => o.Volume)
                    .ToList();
                if (sortedList[0].Volume < boundingBox.Volume)
                {
                    boundingBox = sortedList[0];
                }
            }
            catch
            {
            }

            var curveBBoxes = MinimalBBoxMethods.GetCurveBBoxes(inputCurve, out var filterBbox);
            try
            {
                var sortedList = curveBBoxes
                    .OrderBy(o => o.Volume)
                    .ToList();
                if (sortedList[0].Volume < filterBbox.Volume)
                {
                    boundingBox = sortedList[0];
                }
            }
            catch
            {
            }

            if (computeHeavy)
            {
                // Rotates around the instance's MinimalBoundingBox plane, not the local
                // boundingBox, so the result depends on what a constructor has already stored
                // there.
                var rotPlanes = Planes.GetRotatedPlanes(MinimalBoundingBox.Plane, RotationStep);
                var mingeos = Boxes.GetMinimumBoundingBoxFromPlanes(inputCurve, rotPlanes);
                if (mingeos.Volume < boundingBox.Volume)
                {
                    boundingBox = mingeos;
                }
            }

            // Indexes [0] without an emptiness check, so this stage assumes GetCurveBBoxes returns
            // at least one box.
            var sortedCurveBBoxes = MinimalBBoxMethods.GetCurveBBoxes(inputCurve, out var referenceBBox)
                .OrderBy(o => o.Volume)
                .ToList();
            if (sortedCurveBBoxes[0].IsValid)
            {
                if (sortedCurveBBoxes[0].Volume < boundingBox.Volume)
                {
                    boundingBox = sortedCurveBBoxes[0];
                }
            }

            var planesRot = Planes.GetRotatedPlanes(boundingBox.Plane, 5);
            var minBBoxNew = MinimalBBoxMethods.GetAlignedBBoxListThreaded(inputCurve, planesRot)
                .OrderBy(o => o.Volume)
                .ToList();
            if (minBBoxNew[0].IsValid)
            {
                if (minBBoxNew[0].Volume < boundingBox.Volume)
                {
                    boundingBox = minBBoxNew[0];
                }
            }

            if (computeHeavy)
            {
                var rotPlanes = Planes.GetRotatedPlanes(boundingBox.Plane, RotationStep);
                var minBBox = MinimalBBoxMethods.GetAlignedBBoxListThreaded(inputCurve, rotPlanes)
                    .OrderBy(o => o.Volume)
                    .ToList();
                if (minBBox[0].IsValid)
                {
                    if (minBBox[0].Volume < boundingBox.Volume)
                    {
                        boundingBox = minBBox[0];
                    }
                }
            }

            return boundingBox;
        }
        /// <summary>
        /// Adds one candidate plane per mesh face, which can be many planes on dense meshes. The
        /// best of these is then refined by rotation as in the other searches.
        /// </summary>
        private Box GetMeshBBox(Mesh mesh)
        {
            var boundingBox = new Box(mesh.GetBoundingBox(true));

            var newBBox = new List<Box>();
            var planes = new List<Plane>() { Plane.WorldXY, Plane.WorldYZ, Plane.WorldZX };
            if (MinimalBBoxMethods.TryGetClippingPlanes(out var clippingPlanes))
            {
                planes.AddRange(clippingPlanes);
            }

            foreach (var face in mesh.Faces.ToList())
            {
                // Only vertices A, B and C are read, so a quad face contributes the plane of its
                // first three corners; the implicit Point3f to Point3d conversion lets them feed
                // the Plane constructor.
                var p0 = mesh.Vertices[face.A];
                var p1 = mesh.Vertices[face.B];
                var p2 = mesh.Vertices[face.C];

                // Create a plane based on those three points
                var perimeterPlane = new Plane(
                    p1,
                    p0,
                    p2);
                if (perimeterPlane.IsValid)
                {
                    planes.Add(perimeterPlane);
                }
            }
            foreach (var plane in planes)
            {
                if (plane.IsValid)
                {
                    mesh.GetBoundingBox(plane, out var planeBBox);
                    // Only boxes smaller than the world-aligned start are collected, so the list
                    // can end up empty; the Count check below handles that case.
                    if (planeBBox.IsValid && planeBBox.Volume < boundingBox.Volume)
                    {
                        newBBox.Add(planeBBox);
                    }
                }
            }
            
            var sortedList = newBBox
                .OrderBy(o => o.Volume)
                .ToList();
            if (sortedList.Count > 0 && sortedList[0].IsValid)
            {
                if (sortedList[0].Volume < boundingBox.Volume)
                {
                    boundingBox = sortedList[0];
                }
            }

            var planesRot = Planes.GetRotatedPlanes(boundingBox.Plane, 5);
            var minBBoxNew = MinimalBBoxMethods.GetAlignedBBoxListThreaded(mesh, planesRot)
                .OrderBy(o => o.Volume)
                .ToList();
            if (minBBoxNew[0].IsValid)
            {
                if (minBBoxNew[0].Volume < boundingBox.Volume)
                {
                    boundingBox = minBBoxNew[0];

                }
            }

            if (computeHeavy)
            {
                var rotPlanes = Planes.GetRotatedPlanes(boundingBox.Plane, RotationStep);
                var minBBox = MinimalBBoxMethods.GetAlignedBBoxListThreaded(mesh, rotPlanes)
                    .OrderBy(o => o.Volume)
                    .ToList();
                if (minBBox[0].IsValid)
                {
                    if (minBBox[0].Volume < boundingBox.Volume)
                    {
                        boundingBox = minBBox[0];
                    }
                }
            }


            return boundingBox;
        }
        private Box TryGetMinimalBoundingBox(Brep brep)
        {
            var bbox = new Box(brep.GetBoundingBox(true));
            // Clipping planes are read straight from the active viewport, so the result depends on
            // which view is active when the constructor runs.
            var clippingPlanes = RhinoDoc.ActiveDoc.Objects.FindClippingPlanesForViewport(RhinoDoc.ActiveDoc.Views.ActiveView.ActiveViewport);
            var newBbox = new List<Box>();
            var planes = new List<Plane>() { Plane.WorldXY, Plane.WorldYZ, Plane.WorldZX };
            if (clippingPlanes.Length != 0)
            {
                foreach (var plane in clippingPlanes)
                {
                    planes.Add(plane.ClippingPlaneGeometry.Plane);
                }
            }

            foreach (var face in brep.Faces.ToList())
            {
                // A planar face's box is added to the candidates directly, and its plane is not
                // added to planes.
                if (face.UnderlyingSurface().IsPlanar())
                {
                    face.UnderlyingSurface().TryGetPlane(out var surfacePlane);
                    if (surfacePlane.IsValid)
                    {
                        brep.GetBoundingBox(surfacePlane, out var surfaceBBox);
                        if (surfaceBBox.IsValid)
                        {
                            newBbox.Add(surfaceBBox);
                        }
                    }
                }
                else
                {
                    // For a curved face, the outer loop is boxed with GetCurveBBoxes. The plane of
                    // whichever box is smaller, the best candidate or curveResult, becomes a
                    // candidate plane. Failures, including an empty candidate list, are swallowed
                    // so that one bad face does not stop the search.
                    var lfaceCurve = face.OuterLoop.To3dCurve();
                    try
                    {
                        var curveBBoxes = MinimalBBoxMethods.GetCurveBBoxes(lfaceCurve, out var curveResult)
                            .OrderBy(o => o.Volume)
                            .ToList();
                        if (curveBBoxes[0].Volume < curveResult.Volume)
                        {
                            planes.Add(curveBBoxes[0].Plane);
                        }
                        else
                        {
                            planes.Add(curveResult.Plane);
                        }

                    }
                    catch
                    {
                    }
                }
            }
            foreach (var plane in planes)
            {
                brep.GetBoundingBox(plane, out var planeBBox);
                if (planeBBox.IsValid)
                {
                    newBbox.Add(planeBBox);
                }

            }
            var sortedList = newBbox
                .OrderBy(o => o.Volume)
                .ToList();
            // The world XY, YZ and ZX planes are always in planes, so the list normally holds
            // valid boxes here.
            if (sortedList[0].Volume < bbox.Volume)
            {
                bbox = sortedList[0];
            }

            var planesRot = Planes.GetRotatedPlanes(bbox.Plane, 5);
            var minBBoxNew = MinimalBBoxMethods.GetAlignedBBoxListThreaded(brep, planesRot)
                .OrderBy(o => o.Volume)
                .ToList();
            if (minBBoxNew[0].IsValid)
            {
                if (minBBoxNew[0].Volume < bbox.Volume)
                {
                    bbox = minBBoxNew[0];
                }
            }

            // The heavy pass uses Boxes.GetMinimumBoundingBoxFromPlanes over the RotationStep
            // rotations rather than the threaded aligned-box helper.
            if (computeHeavy)
            {
                var rotPlanes = Planes.GetRotatedPlanes(bbox.Plane, RotationStep);
                var clipped = Boxes.GetMinimumBoundingBoxFromPlanes(brep, rotPlanes);
                if (clipped.Volume < bbox.Volume)
                {
                    bbox = clipped;
                }
            }

            return bbox;
        }
        /// <summary>
        /// Builds a rectangle in the box's plane, moved so its origin sits on the first corner from
        /// GetCorners. Its sides are the lengths of the box's X and Y intervals, and the Z extent
        /// is dropped.
        /// </summary>
        private Rectangle3d GetMinimumRectangle(Box bbox)
        {
            var corners = bbox.GetCorners();
            var plane = new Plane(bbox.Plane)
            {
                Origin = corners[0]
            };
            return new Rectangle3d(plane, bbox.X.Length, bbox.Y.Length);
        }
    }
}
