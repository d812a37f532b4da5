/*
 * Gathers geometry and attributes from Grasshopper trees into the ApeSparkBake trigger held by the
 * base class. SolveInstance lets the base handle its own inputs first, then reads the two trees
 * placed after PARAM_OFFSET and pairs them by branch and item index with a last-branch and
 * last-item fallback. Each converted geometry is appended to _trigger.Geometry together with its
 * attributes in _trigger.Attributes, so the two lists grow in step. ExecuteAware runs the trigger
 * on transformed copies of that geometry and then puts untransformed geometry back.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Soltavex.Ape.Core.Elements.Trigger;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Soltavex.Ape.Grasshopper.Properties;
using System.Collections.Generic;
using System.Drawing;
using System;
using System.Linq;
using Soltavex.Ape.Core.Elements.Hopper.CustomData;
using Soltavex.Ape.Core.Elements.Hopper.CustomParams;

namespace Soltavex.Ape.Grasshopper.Components
{
    /// <summary>
    /// ISparkWorldAwareComponent is met by ExecuteAware, which runs the trigger under a given
    /// transform.
    /// </summary>
    public class ApeSparkBakeComponent : ApeSparkComponentBase<ApeSparkBake>, ISparkWorldAwareComponent
    {
        public override Guid ComponentGuid => new Guid("C14FE98C-3050-435D-A8F1-D921B890C85C");
        protected override Bitmap Icon => Resources.release_sparkbake;

        public ApeSparkBakeComponent()
          : base("Spark Bake", "Spark Bake",
              "Adaptive Parts Environment Spark Bake (Ape Spark Bake) \n" +
                "Spark a trigger to bake from grasshopper",
              "Adaptive Parts")
        {

        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // The base registers its inputs first, so this component's inputs begin at index
            // PARAM_OFFSET, which SolveInstance relies on.
            base.RegisterInputParams(pManager);

            pManager.AddGeometryParameter("Geometry", "G", "Geometry representation of Adaptive Part in Rhino", GH_ParamAccess.tree);
            pManager.AddParameter(new ApeObjectAttributeParam(Category, SubCategory), "Attributes", "A", "Attributes of the geometry representation of the Adaptive Part", GH_ParamAccess.tree);
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            base.RegisterOutputParams(pManager);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // The base runs before any geometry or attributes are appended to _trigger.
            base.SolveInstance(DA);

            GH_Structure<IGH_GeometricGoo> gh_geometries = new GH_Structure<IGH_GeometricGoo>();
            GH_Structure<ApeObjectAttributesGoo> gh_attributes = new GH_Structure<ApeObjectAttributesGoo>();

            // An unreadable input ends the solution before _isValid is set and before the
            // execution log is written.
            if (!DA.GetDataTree(PARAM_OFFSET, out gh_geometries)) { return; }
            if (!DA.GetDataTree(PARAM_OFFSET + 1, out gh_attributes)) { return; }

            RhinoDoc doc = RhinoDoc.ActiveDoc;

            for (int i = 0; i < gh_geometries.Branches.Count; i++)
            {
                List<IGH_GeometricGoo> geometries = gh_geometries.Branches[i];

                // Example: with 3 geometry branches and 1 attribute branch, every geometry branch
                // uses attribute branch 0.
                int attributesPathIndex = (i < gh_attributes.Branches.Count) ? i : gh_attributes.Branches.Count - 1;
                List<ApeObjectAttributesGoo> attributes = gh_attributes.Branches[attributesPathIndex];

                for (int j = 0; j < geometries.Count; j++)
                {
                    int attributeTreeIndex = (j < attributes.Count) ? j : attributes.Count - 1;

                    IGH_GeometricGoo geo = geometries[j];

                    // Missing attributes, whether from an empty branch or a null item, become a
                    // fresh default ObjectAttributes, so Attributes never receives null.
                    ObjectAttributes attr = (attributeTreeIndex >= 0 ? attributes[attributeTreeIndex]?.Value : null) ?? new ObjectAttributes();

                    object value = global::Grasshopper.Utility.InvokeGetterSafe(geo, "Value");

                    if (value != null)
                    {
                        // Only the raw value types handled by GetGeometryBase are accepted here;
                        // the goo's own CastTo is not tried first.
                        var baseGeo =  GetGeometryBase(value);

                        // A value that can't be converted only raises an error while a canvas is
                        // open, and it is skipped along with its attributes, so the geometry and
                        // attribute lists stay the same length and index-aligned.
                        if(value != null && baseGeo == null)
                        {
                            if (global::Grasshopper.Instances.ActiveCanvas != null)
                            {
                                AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Cannot convert {value?.GetType()} to {typeof(GeometryBase)}");
                            }
                            continue;
                        }

                        // Geometry and Attributes are added together, so index k in both lists
                        // describes the same object.
                        _trigger.Geometry.Add(baseGeo);
                        _trigger.Attributes.Add(attr);
                    }
                }
            }

            // _isValid is only set once both trees have been read and processed.
            _isValid = true;
            DA.SetData(OUT_OUTPUT_NAME, WriteExecutionLog());
        }

        private GeometryBase GetGeometryBase(object obj)
        {
            if(obj is GeometryBase geometry)
            {
                // already a geometry base, just return it
                return geometry;
            }
            else if(obj is Arc arc)
            {
                // convert arc -> ArcCurve
                return new ArcCurve(arc);
            }
            else if(obj is Circle circle)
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
            return null;
        }

        /// <summary>
        /// Reports how much geometry the trigger holds, for example "Exporting 3 geometries" after
        /// three items were added.
        /// </summary>
        protected override string WriteExecutionLog()
        {
            string transferLog = string.Empty;
            if (_trigger == null)
            {
                transferLog = "Failed to initialize component";
            }
            else
            {
                transferLog = $"Exporting {_trigger.Geometry.Count} geometries";
            }

            return transferLog;
        }

        /// <summary>
        /// Duplicates every stored geometry, transforms the copies, installs them on the trigger,
        /// runs Execute, then restores the untransformed geometry and returns Execute's result.
        /// </summary>
        public string ExecuteAware(Transform xform)
        {
            // IMPORTANT!!!! make sure the base geometry is not effected by the xform!
            // thus we apply transforms on duplications of the base geometry;

            var initialGeometryList = _trigger.Geometry.Select(g=>g.Duplicate());

            // apply transform to the geometry
            var list = _trigger.Geometry.Select(g => g.Duplicate()).ToList();
            foreach(var geometry in list)
            {
                // Transform changes each duplicate in place; the originals in _trigger.Geometry
                // are untouched.
                geometry.Transform(xform);
            }
            _trigger.Geometry = list;

            // Execute runs while _trigger.Geometry holds the transformed copies.
            string result = ((ISparkComponent)this).Execute();

            // The deferred query runs here and makes fresh duplicates of the pre-transform
            // geometry that was in place before the swap above. This works because the swap replaces
            // the list rather than changing its items.
            _trigger.Geometry = initialGeometryList.ToList(); 
            
            return result;
        }
    }
}
