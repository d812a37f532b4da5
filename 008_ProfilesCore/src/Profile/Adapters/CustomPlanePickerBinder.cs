/*
 * Builds the surfaces shown for picked miter planes and writes a picked plane back to its bound
 * property. When the owner is a Profile3D adapter with a referenced block instance, the section
 * rectangle and the axis direction are both moved by the instance transform. The rectangle is then
 * projected along the axis onto a plane surface for each picked plane, and the planar face bounded
 * by that projection stands in for the plane. UpdateValue stores a single picked plane on
 * ConcerningObject, and for non-global parameters it wraps the write in TransformToOrigin and
 * TransformToPlane.
 */
using ApeCommon;
using ApeCommon.Adapters;
using Rhino.Geometry;
using Rhino.Geometry.Intersect;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Profiles.Core.Profile.Adapters
{
    public class CustomPlanePickerBinder : PlanePickerBinder
    {
        public CustomPlanePickerBinder(string name, string controlGroup, List<Plane> value, bool pickMultiple, int displayOrder, bool isGlobal, object concerningObject, bool isParent, System.Reflection.PropertyInfo pInfo, IUIAdapter owner)
            : base(name, controlGroup, value, pickMultiple, displayOrder, isGlobal, concerningObject, isParent, pInfo, owner)
        {

        }

        public override List<Surface> GetRepresentativeSurfaces()
        {
            // This falls back to the base surfaces unless the owner is a Profile3D adapter with a
            // referenced block instance on a valid section rectangle and every picked plane projects cleanly.
            if (this.owner is Profile3DAdapter adapter && adapter.ReferencedObject != null)
            {
                // The rectangle curve and the axis direction both get this same transform, so the
                // projection direction stays tied to the placed section.
                var transform = adapter.ReferencedObject.InstanceXform;

                if (adapter.WrappedObject is Profile3D profile3D)
                {

                    Rectangle3d rectangle = profile3D.ProfileSection.ProfileRectangle;

                    if(rectangle.IsValid)
                    {
                        var curve = rectangle.ToNurbsCurve();
                        curve.Transform(transform);
                        var vector = profile3D.Axis.Direction;
                        vector.Transform(transform);
                        var results = new List<Surface>();
                        foreach (var plane in this.value)
                        {
                            // The square plane surface spans twice the rectangle's circumference
                            // on each side. A 100 by 50 rectangle has a circumference of 300,
                            // which gives a 600 by 600 surface centred on the plane origin.
                            var interval = new Interval(-rectangle.Circumference, rectangle.Circumference);
                           
                           var planesurface = new PlaneSurface(plane, interval, interval);

                            var brep = planesurface.ToBrep();
                            if (brep == null) return results;

                            var projectedCurves = Curve.ProjectToBrep(new List<Curve> { curve }, new List<Brep> { brep }, vector, Instances.Doc.ModelAbsoluteTolerance);
                            // A projection that finds nothing along the axis is tried once more
                            // along the reversed axis before the plane is given up.
                            if (projectedCurves == null || projectedCurves.Length == 0)
                            {
                                Vector3d opposite = vector;
                                opposite.Reverse();
                                projectedCurves = Curve.ProjectToBrep(new List<Curve> { curve }, new List<Brep> { brep }, opposite, Instances.Doc.ModelAbsoluteTolerance);
                            }
                         
                            // Only exactly one projected curve is accepted, and it must make
                            // exactly one planar brep. Its first face is then used. Any other
                            // outcome leaves this plane without a surface.
                            if (projectedCurves != null && projectedCurves.Length == 1)
                            {
                                var obj = Brep.CreatePlanarBreps(projectedCurves[0], Instances.Doc.ModelAbsoluteTolerance);
                                if(obj != null && obj.Length ==1)
                                {
                                results.Add(obj[0].Faces[0]);

                                }

                            }

                        }

                        // The result is all or nothing. If three planes are picked and two
                        // project, 2 is not 3, so the base surfaces are returned. An empty value
                        // gives 0 == 0 and returns an empty list instead of the base surfaces.
                        if(results.Count == this.value.Count)
                        {

                        return results;

                        }
                    }
                }
                
                

            }


            return base.GetRepresentativeSurfaces();
        }

        public override void UpdateValue()
        {
            // For non-global parameters the planes are moved to origin before the write and moved
            // back afterwards, so the property receives the origin-side plane.
            if(!IsGlobalParameter)
                TransformToOrigin();
            // A plane is written only when exactly one is picked. With several planes, nothing is
            // written and NeedsUpdate stays set.
            if (this.NeedsUpdate && value.Count == 1)
            {
                this.PropertyInfo.SetValue(this.ConcerningObject, value[0], null);
                this.NeedsUpdate = false;
            }

            if (!IsGlobalParameter)
                TransformToPlane();
        }
    }
}
