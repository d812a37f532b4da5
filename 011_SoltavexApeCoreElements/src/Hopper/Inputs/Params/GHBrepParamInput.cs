/*
 * Lets a polysurface input be set either from a picker control or from the Rhino command line. The
 * command-line path takes a Brep object, either picked in the viewport or found by a typed GUID,
 * applies the command's transform to it and stores it with AssignValue. GetGooCollection then
 * wraps each stored Brep as GH_Brep for Grasshopper.
 */
using ApeCommon.Adapters;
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

namespace Soltavex.Ape.Core.Elements.Hopper.Inputs.Params
{
    [Serializable]
    public class GHBrepParamInput : GHGeometryInput<Brep>
    {
        /// <summary>
        /// Null when Value is not held as a list of Brep lists.
        /// </summary>
        public List<List<Brep>> BrepsValue => Value as List<List<Brep>>;
        public Param_Brep Param_Brep => GrasshopperComponent as Param_Brep;

        /// <summary>
        /// Constructor for GHBrepParamInput, creates a new instance of the class with the specified Param_Brep object.
        /// </summary>
        /// <param name="param_Brep">The Param_Brep object to be used in the constructor.</param>
        public GHBrepParamInput(Param_Brep param_Brep) : base(param_Brep) { }

        /// <summary>
        /// Deserialising constructor for GHBrepParamInput
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public GHBrepParamInput(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

        public override IControlBinder GetControlBinder(int displayOrder, IUIAdapter owner)
        {
            // The list flag lets the picker take several breps only when the parameter has list
            // access.
            return new BrepPickerBinder(Name, Group, valueForBinder, ParamAccess == GH_ParamAccess.list, displayOrder, GlobalParameter, this, IsParent, typeof(GHInputBase).GetProperty(nameof(Value)), owner);
        }

        public override CommandLineResult SetFromRhinoCommandLine(RhinoDoc doc, Transform transform)
        {
            // Prompting happens only for item access or a list with exactly one value; any other
            // count returns Default without asking.
            if (ParamAccess == GH_ParamAccess.item || ParamValue.Count == 1)
            {
                GetObject go = new GetObject();
                go.SetCommandPrompt("Select polysurface " + Name + ", or enter GUID of existing Polysurface");
                go.AcceptNothing(true);
                go.AcceptString(true);
                // Objects already selected before the prompt are not used; the user must pick
                // after it appears.
                go.DisablePreSelect();
                go.GeometryFilter = ObjectType.Brep;
                go.Get();

                // Escape gives Cancelled; pressing Enter with nothing still counts as Success,
                // leaves brep null and ends in Default.
                if (go.CommandResult() != Result.Success) return CommandLineResult.Cancelled;
                Brep brep = null;

                if (go.Result() == GetResult.String)
                {
                    try
                    {
                        Guid guid = Guid.Parse(go.StringResult());
                        RhinoObject obj = doc.Objects.Find(guid);
                        if (obj == null)
                        {
                            RhinoApp.WriteLine($"Object with Id {guid} not found in document");
                            return CommandLineResult.Failed;
                        }

                        // A found object whose geometry is not a Brep leaves brep null, so the
                        // result is Default, not Failed.
                        if (obj.Geometry is Brep b) brep = b;
                    }
                    catch (FormatException) { RhinoApp.WriteLine("Invalid Guid format"); return CommandLineResult.Failed; }
                    catch { return CommandLineResult.Failed; }
                }
                else if (go.Result() == GetResult.Object) brep = go.Object(0).Brep();

                if (brep != null)
                {
                    // Brep.Transform changes this Brep instance, and AssignValue then stores it.
                    brep.Transform(transform);
                    AssignValue(brep);
                    return CommandLineResult.NewValue;
                }
            }

            return CommandLineResult.Default;
        }

        public override GHInputDataTypeHint GetDataType()
        {
            return GHInputDataTypeHint.Brep;
        }

        public override IEnumerable<IGH_Goo> GetGooCollection()
        {
            // Each stored Brep is wrapped lazily as it is enumerated.
            return ParamValue.Select(pv => new GH_Brep(pv));
        }
    }
}
