/*
 * Lets a Grasshopper mesh parameter be set either from a UI picker control or from the Rhino
 * command line. GetControlBinder gives the picker the untransformed meshes for global parameters
 * and the current ones otherwise, and allows several picks only for list access.
 * SetFromRhinoCommandLine prompts for one mesh, picked in a viewport or named by a typed GUID,
 * transforms it and stores it through AssignValue, which also refreshes the snapshot kept by the
 * geometry base class. GetGooCollection wraps each stored mesh as Grasshopper goo.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Soltavex.Ape.Core.Elements.Hopper.Inputs.Params
{
    [Serializable]
    public class GHMeshParamInput : GHGeometryInput<Mesh>
    {
        /// <summary>
        /// Null when Value is not a list of mesh lists, because the cast uses as.
        /// </summary>
        public List<List<Mesh>> MeshValue => Value as List<List<Mesh>>;
        public Param_Mesh Param_Mesh => GrasshopperComponent as Param_Mesh;

        public GHMeshParamInput(Param_Mesh param_Mesh) : base(param_Mesh)
        {
        }

        public GHMeshParamInput(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public override ApeCommon.Adapters.IControlBinder GetControlBinder(int displayOrder, ApeCommon.Adapters.IUIAdapter owner)
        {
            return new ApeCommon.Adapters.MeshPickerBinder(
                name: this.Name,
                controlGroup: this.Group,
                value: this.valueForBinder,
                pickMultiple: this.ParamAccess == GH_ParamAccess.list,
                displayOrder: displayOrder,
                isGlobal: this.GlobalParameter,
                concerningObject: this,
                isParent: this.IsParent,
                pInfo: typeof(GHInputBase).GetProperty(nameof(this.Value)), // Can't use this.getPropertyInfo as 'set' is not accessible
                owner: owner
                );
        }

        public override CommandLineResult SetFromRhinoCommandLine(RhinoDoc doc, Transform transform)
        {
            // Prompts only for item access or for a list holding exactly one mesh; other counts
            // return Default without prompting.
            if (this.ParamAccess == GH_ParamAccess.item || this.ParamValue.Count == 1)
            {
                // Initial get object
                var go = new GetObject();
                go.SetCommandPrompt("Select mesh " + this.Name + ", or enter GUID of existing Mesh object");

                go.AcceptNothing(true);
                go.AcceptString(true); // Allow GUID input
                // Objects already selected before the prompt are not taken as the answer, so the
                // user has to pick or type one.
                go.DisablePreSelect();
                go.GeometryFilter = ObjectType.Mesh;

                // Get the input
                go.Get();

                // Check if the user cancelled
                if (go.CommandResult() != Result.Success)
                {
                    return CommandLineResult.Cancelled;
                }

                // A get result that is neither a string nor an object leaves mesh null, which ends
                // in Default.
                Mesh mesh = null;

                // Check if we have already a result from the GetObject (if input directly a GUID)
                if (go.Result() == GetResult.String)
                {
                    try
                    {
                        Guid guid = Guid.Parse(go.StringResult());
                        var obj = doc.Objects.Find(guid);
                        if (obj == null)
                        {
                            RhinoApp.WriteLine($"Object with Id {guid} not found in document");
                            return CommandLineResult.Failed;
                        }
                        var geom = obj.Geometry;
                        // A GUID that names an object that is not a mesh leaves mesh null, so the
                        // method returns Default rather than Failed.
                        if (geom is Mesh m)
                        {
                            mesh = m;
                        }
                    }
                    catch (FormatException)
                    {
                        RhinoApp.WriteLine("Invalid Guid format");
                        return CommandLineResult.Failed;
                    }
                    catch
                    {
                        // Any other exception during the lookup gives Failed with no message
                        // written.
                        return CommandLineResult.Failed;
                    }
                }
                else if (go.Result() == GetResult.Object)
                {
                    //Otherwise the GetObject has retrieved the Mesh from viewport
                    mesh = go.Object(0).Mesh();
                }

                // Finished with selecting in rhino viewport, return back to window
                if (mesh != null)
                {
                    // The transform is applied in place before storing, so AssignValue receives
                    // the transformed mesh.
                    mesh.Transform(transform);
                    this.AssignValue(mesh);
                    return CommandLineResult.NewValue;
                }
            }
            return CommandLineResult.Default;
        }


        public override GHInputDataTypeHint GetDataType() => GHInputDataTypeHint.Mesh;

        /// <summary>
        /// Yields one GH_Mesh for each stored mesh, in ParamValue order.
        /// </summary>
        public override IEnumerable<IGH_Goo> GetGooCollection() => ParamValue.Select(pv => new GH_Mesh(pv));
    }
}
