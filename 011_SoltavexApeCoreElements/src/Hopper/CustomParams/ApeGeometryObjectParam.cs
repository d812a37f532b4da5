/*
 * A tree-access Grasshopper parameter that turns many kinds of incoming data into geometry-object
 * goo. PreferredCast tests the input against a fixed chain of types: Ape geometry objects, Rhino
 * geometry, element objects or element goo, and finally geometric goo. For geometric goo,
 * CastFromGeometryGoo reads the inner Value by reflection and hands it to CastFromRhinoGeometry.
 * That method turns plain Rhino geometry and a few struct shapes into geometry objects with fresh,
 * default attributes.
 */
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Soltavex.Ape.Core.Elements.Hopper.CustomData;
using Soltavex.Ape.Core.Elements.Hopper.Helpers;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Drawing;

namespace Soltavex.Ape.Core.Elements.Hopper.CustomParams
{
    public class ApeGeometryObjectParam : GH_Param<ApeGeometryObjectGoo>
    {
        public override Guid ComponentGuid => new Guid("CC186A21-4237-492B-9CCF-3F7885A10047");
        protected override Bitmap Internal_Icon_24x24 => Core.Properties.Resources.ape_object;

        protected ApeGeometryObjectParam(IGH_InstanceDescription gH_InstanceDescription) : base(gH_InstanceDescription) { }

        public ApeGeometryObjectParam(string category, string subCategory) : base("ApeGeometryObject", "ApeGeomegryObject", "", category, subCategory, GH_ParamAccess.tree) { }

        /// <summary>
        /// The order matters: ApeGeometryObject is matched before GeometryBase, and element goo
        /// before the general geometric goo check. Null lets the base parameter try its own casts.
        /// </summary>
        protected override ApeGeometryObjectGoo PreferredCast(object data)
        {
            //Casting these to Ape Geometry Objects
            if (data is ApeGeometryObject apeGeometryObject)
                return new ApeGeometryObjectGoo(apeGeometryObject);

            if (data is GeometryBase geometryBaseObject)
                return new ApeGeometryObjectGoo(new ApeGeometryObject { Geometry = geometryBaseObject, Attributes = new Rhino.DocObjects.ObjectAttributes() });

            if (data is ApeGHElementObject apeElement)
                return new ApeGeometryObjectGoo(new ApeGeometryElementObject { ElementObject = apeElement });

            // The goo is unwrapped through Value, so a goo with a null value still produces an
            // element geometry object holding null.
            if (data is ApeGHElementGoo apeElementGoo)
                return new ApeGeometryObjectGoo(new ApeGeometryElementObject { ElementObject = apeElementGoo.Value });

            if (data is IGH_GeometricGoo geometricGoo)
                return CastFromGeometryGoo(geometricGoo);

            return null;
        }

        ApeGeometryObjectGoo CastFromGeometryGoo(IGH_GeometricGoo gH_GeometricGoo)
        {
            // Only goo derived from the generic GH_GeometricGoo<> base, or a GH_Point, is
            // unwrapped. Other geometric goo yields null.
            if (Utilities.IsSubclassOfRawGeneric(typeof(GH_GeometricGoo<>), gH_GeometricGoo.GetType()) || gH_GeometricGoo is GH_Point)
            {
                // The Value property is read by reflection because the generic argument of the goo
                // isn't known here.
                var value = Utility.InvokeGetter(gH_GeometricGoo, "Value");
                return CastFromRhinoGeometry(value);
            }

            return null;
        }

        /// <summary>
        /// The struct shapes Line, Circle, Point3d and Rectangle3d aren't GeometryBase, so each is
        /// rebuilt as a real geometry object. Each result gets new default attributes.
        /// </summary>
        private ApeGeometryObjectGoo CastFromRhinoGeometry(object val)
        {
            if (val is GeometryBase paramObject)
                return new ApeGeometryObjectGoo(new ApeGeometryObject { Geometry = paramObject, Attributes = new ObjectAttributes() });

            if (val is Line rhinoLine)
                return new ApeGeometryObjectGoo(new ApeGeometryObject { Geometry = new LineCurve(rhinoLine), Attributes = new Rhino.DocObjects.ObjectAttributes() });

            // An ArcCurve built from a Circle covers the full circle.
            if (val is Circle rhinoCircle)
                return new ApeGeometryObjectGoo(new ApeGeometryObject { Geometry = new ArcCurve(rhinoCircle), Attributes = new Rhino.DocObjects.ObjectAttributes() });

            if (val is Point3d rhinoPoint)
                return new ApeGeometryObjectGoo(new ApeGeometryObject { Geometry = new Rhino.Geometry.Point(rhinoPoint), Attributes = new Rhino.DocObjects.ObjectAttributes() });

            // The rectangle becomes a closed polyline through its corners.
            if (val is Rectangle3d rectangle)
                return new ApeGeometryObjectGoo(new ApeGeometryObject { Geometry = new PolylineCurve(rectangle.ToPolyline()), Attributes = new Rhino.DocObjects.ObjectAttributes() });

            return null;
        }
    }
}
