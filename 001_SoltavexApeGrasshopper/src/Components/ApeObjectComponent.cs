/*
 * Turns a tree of geometry and a tree of object attributes into a tree of ApeGeometryObjectGoo
 * items, pairing each geometry with its attributes by position. SolveInstance reads both whole
 * trees, walks the geometry branches and items, and takes the attributes at the same branch and
 * item index, falling back to the last branch or last item when the attribute tree is shorter.
 * Each item's wrapped value is converted first by the goo's own CastTo and then, if that fails, by
 * GetGeometryBase, which maps RhinoCommon value types such as arcs, lines and boxes to
 * GeometryBase objects. Nothing is kept between solutions.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Soltavex.Ape.Core.Elements.Hopper.CustomData;
using Soltavex.Ape.Core.Elements.Hopper.CustomParams;
using Soltavex.Ape.Grasshopper.Properties;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Soltavex.Ape.Grasshopper.Components
{
    public class ApeObjectComponent : GH_Component
    {
        /// <summary>
        /// Grasshopper finds this component in saved definitions by this Guid, so it has to stay
        /// the same across builds.
        /// </summary>
        public override Guid ComponentGuid => new Guid("BF71C04E-9438-4CD2-A43D-BF66263C5C78");
        protected override Bitmap Icon => Resources.release_Geometry;

        /// <summary>
        /// Secondary exposure places the component in the second group of its subcategory panel.
        /// </summary>
        public override GH_Exposure Exposure => GH_Exposure.secondary;

        /// <summary>
        /// Initializes a new instance of the ApeObjectComponent class.
        /// </summary>
        public ApeObjectComponent()
          : base("Ape Object", "Ape Object",
              "Adaptive Parts Environment Object (Ape Object) \n" +
                "Takes the Geometry and attributes which will be the representation of the Adaptive Part in Rhino.",
              "Adaptive Parts", "Elements")
        {

        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Tree access means SolveInstance runs once per solution with the whole trees, so
            // branch and item pairing is done by hand below.
            pManager.AddGeometryParameter("Geometry", "G", "Geometry representation of Adaptive Part in Rhino", GH_ParamAccess.tree);
            pManager.AddParameter(new ApeObjectAttributeParam(Category, SubCategory), "Attributes", "A", "Attributes of the geometry representation of the Adaptive Part", GH_ParamAccess.tree);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddParameter(new ApeGeometryObjectParam(Category, SubCategory), "Objects", "O", "Adaptive Part objects ready to be baked to Rhino", GH_ParamAccess.tree);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            GH_Structure<IGH_GeometricGoo> gH_Geometries = new GH_Structure<IGH_GeometricGoo>();
            GH_Structure<ApeObjectAttributesGoo> gH_Attributes = new GH_Structure<ApeObjectAttributesGoo>();

            // If either tree can't be read, the method returns before SetDataTree and no output is
            // set for this solution.
            if( !DA.GetDataTree(0, out gH_Geometries)) { return; }
            if( !DA.GetDataTree(1, out gH_Attributes)) { return; }

            GH_Structure<ApeGeometryObjectGoo> gH_outputObjects = new GH_Structure<ApeGeometryObjectGoo>();

            for (int i = 0; i < gH_Geometries.Branches.Count; i++)
            {
                List<IGH_GeometricGoo> geometries = gH_Geometries.Branches[i];

                // A shorter attribute tree reuses its last branch: with 3 geometry branches and 2
                // attribute branches, branches 0 and 1 pair directly and branch 2 uses attribute
                // branch 1.
                int attributesPathIndex = (i < gH_Attributes.Branches.Count) ? i : gH_Attributes.Branches.Count - 1;
                List<ApeObjectAttributesGoo> attributes = gH_Attributes.Branches[attributesPathIndex];

                for (int j = 0; j < geometries.Count; j++)
                {
                    // The same fallback applies inside a branch: 4 geometries and 2 attributes
                    // give indices 0, 1, 1, 1. An empty attribute branch gives -1, which leads to
                    // null attributes on the next line.
                    int attributeTreeIndex = (j < attributes.Count) ? j : attributes.Count - 1;

                    IGH_GeometricGoo geo = geometries[j];
                    GeometryBase geometry;

                    ObjectAttributes attr = attributeTreeIndex >= 0 ? attributes[attributeTreeIndex].Value : null;

                    // The Value property is read by name, so any goo type can be unwrapped without
                    // knowing its concrete class; items whose value is null are skipped.
                    object value = global::Grasshopper.Utility.InvokeGetterSafe(geo, "Value");

                    if (value != null)
                    {
                        // convert value to geo
                        if(!geo.CastTo(out geometry))
                        {
                            geometry = GetGeometryBase(value);
                        }

                        if(value != null && geometry == null)
                        {
                            // The error is only reported while a canvas is open. The object is
                            // still built below with a null Geometry, so the item keeps its slot.
                            if (global::Grasshopper.Instances.ActiveCanvas != null)
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Cannot convert {value?.GetType()} to {typeof(GeometryBase)}");
                            }
                        }

                        ApeGeometryObject apeObj = new ApeGeometryObject() { Attributes = attr, Geometry = geometry };
                        ApeGeometryObjectGoo apeCompObject = new ApeGeometryObjectGoo(apeObj);
                        // The output keeps the geometry tree's layout: the branch path is the
                        // geometry branch's own path, and the item index is j. Items with a null
                        // value leave their slot unset.
                        gH_outputObjects.Insert(apeCompObject, gH_Geometries.Paths[i], j);
                    }
                }
            }

            DA.SetDataTree(0, gH_outputObjects);
        }
        /// <summary>
        /// Maps a raw value to a GeometryBase. A value that already is a GeometryBase is returned
        /// as the same instance; every other match builds a new object; anything unmatched returns
        /// null.
        /// </summary>
        private GeometryBase GetGeometryBase(object obj)
        {
            if (obj is GeometryBase geometry)
            {
                // already a geometry base, just return it
                return geometry;
            }
            else if (obj is Arc arc)
            {
                // convert arc -> ArcCurve
                return new ArcCurve(arc);
            }
            else if (obj is Circle circle)
            {
                // convert circle -> ArcCurve
                return new ArcCurve(circle);
            }
            else if (obj is Line line)
            {
                // convert line -> LineCurve
                return new LineCurve(line);
            }
            else if (obj is Polyline polyline)
            {
                // Convert polyline -> PolyLineCurve
                return new PolylineCurve(polyline);
            }
            else if (obj is Cylinder cylinder)
            {
                // Convert Cylinder -> Brep
                return cylinder.ToBrep(true, true);
            }
            else if (obj is Point3d)
            {
                // Convert point3d -> Point
                var point = (Point3d)obj;
                return new Rhino.Geometry.Point(point);
            }
            else if (obj is Cone)
            {
                // Convert Cone -> Brep
                return ((Cone)obj).ToBrep(true);
            }
            else if (obj is Sphere)
            {
                // Convert Sphere -> Brep
                return ((Sphere)obj).ToBrep();
            }
            else if (obj is Box)
            {
                // Convert Box -> Extrusion
                return ((Box)obj).ToExtrusion();
            }
            else if (obj is Rectangle3d)
            {
                // Convert Rectangle -> PolylineCurve
                return new PolylineCurve(((Rectangle3d)obj).ToPolyline());
            }
            else if (obj is IGH_GeometricGoo goo)
            {
                // attempt convert the type to base
                if(goo.CastTo(out GeometryBase baseGeo))
                {
                    return baseGeo;
                }
            }

            // Null tells the caller that no conversion was found, which SolveInstance reports as
            // an error.
            return null;
        }
    }
}
