/*
 * Wraps Grasshopper surface, transform, vector and integer parameters as inputs that UI control
 * binders and the Rhino command line can edit. GHGooInputBase<T> holds the shared logic. Its
 * AssignValue turns a single item or a flat list into a GH_Structure, built by reflection on the
 * parameter's goo type. It stores that structure as the parameter's persistent data and expires
 * the solution. GetInitialValue reads the first persistent-data branch back into a List<T>. Each
 * concrete class supplies its own binder, data-type hint, goo wrapper and command-line behaviour.
 */
using ApeCommon.Adapters;
using Grasshopper;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Soltavex.Ape.Core.Elements.Hopper.Inputs;
using Soltavex.Ape.Core.Elements.Hopper.Inputs.Params;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Soltavex.Ape.Core.Elements.Hopper.Inputs.Params
{
    /// <summary>
    /// Surface input whose values are held as Brep; a surface can be chosen in the command line by
    /// picking it or by typing an object GUID.
    /// </summary>
    [Serializable]
    public class GHSurfaceParamInput : GHGeometryInput<Brep>
    {
        public GHSurfaceParamInput(Param_Surface param_Surface) : base(param_Surface)
        {
        }

        public GHSurfaceParamInput(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        public override IControlBinder GetControlBinder(int displayOrder, IUIAdapter owner)
        {
            // The list flag comes from the parameter's access, and the Value property is found by
            // reflection on GHInputBase, so the binder writes through that property.
            return new SurfacePickerBinder(Name, Group, valueForBinder, ParamAccess == GH_ParamAccess.list, displayOrder, GlobalParameter, this, IsParent, typeof(GHInputBase).GetProperty("Value"), owner);
        }

        public override CommandLineResult SetFromRhinoCommandLine(RhinoDoc doc, Transform transform)
        {
            // Prompts only for item access or a one-value list; a longer list is left untouched
            // and Default is returned.
            if (ParamAccess == GH_ParamAccess.item || ParamValue.Count == 1)
            {
                GetObject getObject = new();
                getObject.SetCommandPrompt("Select surface " + Name + ", or enter GUID of existing surface");
                getObject.AcceptNothing(true);
                getObject.AcceptString(true);
                // Objects selected before the prompt are not taken, so the surface must be chosen
                // at this prompt.
                getObject.DisablePreSelect();
                getObject.GeometryFilter = ObjectType.Surface;
                getObject.Get();
                if (getObject.CommandResult() != Result.Success)
                    return CommandLineResult.Cancelled;

                Surface surface = null;
                // Typed text is treated as an object id and looked up in the given document.
                if (getObject.Result() == GetResult.String)
                {
                    try
                    {
                        var idString = getObject.StringResult();
                        var id = Guid.Parse(idString);
                        var rhinoObject = doc.Objects.Find(id);
                        if (rhinoObject is null)
                        {
                            RhinoApp.WriteLine($"Object with Id {id} not found in document");
                            return CommandLineResult.Failed;
                        }
                        // A brep with exactly one face yields that face as the surface; other
                        // geometry leaves surface null, so the method ends with Default and prints
                        // nothing.
                        if (rhinoObject.Geometry is Brep brep && brep.Faces.Count == 1)
                            surface = brep.Faces[0];
                        else if (rhinoObject.Geometry is Surface surf)
                            surface = surf;
                    }
                    catch (FormatException)
                    {
                        // Only a malformed id gets a message; any other exception below returns
                        // Failed silently.
                        RhinoApp.WriteLine($"Invalid Guid format");
                        return CommandLineResult.Failed;
                    }
                    catch (Exception)
                    {
                        return CommandLineResult.Failed;
                    }
                }
                else if (getObject.Result() == GetResult.Object)
                    surface = getObject.Object(0).Surface();

                if (surface is not null)
                {
                    // The caller's transform is applied to the surface before it is stored, and
                    // only then is NewValue reported.
                    surface.Transform(transform);
                    AssignValue(surface);
                    return CommandLineResult.NewValue;
                }
            }
            return CommandLineResult.Default;
        }

        public override GHInputDataTypeHint GetDataType()
        {
            return GHInputDataTypeHint.Surface;
        }

        public override IEnumerable<IGH_Goo> GetGooCollection()
        {
            // Wraps each element of ParamValue in a GH_Surface for Grasshopper.
            return ParamValue.Select(pv => new GH_Surface(pv));
        }

        public List<List<Brep>> SurfaceValue
        {
            get
            {
                // The as-cast yields null whenever Value is not a nested list of Breps.
                return Value as List<List<Brep>>;
            }
        }

        public Param_Surface Param_Surface
        {
            get
            {
                // Null when the wrapped component is not a Param_Surface.
                return GrasshopperComponent as Param_Surface;
            }
        }
    }

    /// <summary>
    /// Transform input edited only through its picker binder; it has no command-line prompt.
    /// </summary>
    [Serializable]
    public class GHTransformParamInput : GHGooInputBase<Transform>
    {
        public GHTransformParamInput(Param_Transform param_Transform) : base(param_Transform)
        {
        }

        public GHTransformParamInput(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        public override IControlBinder GetControlBinder(int displayOrder, IUIAdapter owner)
        {
            // This binder receives ParamValue directly rather than a separate binder value.
            return new Soltavex.Ape.Core.Elements.UIAdapters.TransformPickerBinder(Name, Group, ParamValue, ParamAccess == GH_ParamAccess.list, displayOrder, GlobalParameter, this, IsParent, typeof(GHInputBase).GetProperty("Value"), owner);
        }

        public override CommandLineResult SetFromRhinoCommandLine(RhinoDoc doc, Transform transform)
        {
            // Transforms cannot be entered at the command line, so nothing changes.
            return CommandLineResult.Default;
        }

        public override GHInputDataTypeHint GetDataType()
        {
            return GHInputDataTypeHint.Transform;
        }

        public override IEnumerable<IGH_Goo> GetGooCollection()
        {
            return ParamValue.Select(pv => new GH_Transform(pv));
        }

        public List<List<Transform>> TransformValue
        {
            get
            {
                return Value as List<List<Transform>>;
            }
        }

        public Param_Transform Param_Transform
        {
            get
            {
                return GrasshopperComponent as Param_Transform;
            }
        }
    }

    /// <summary>
    /// Vector input that can be transformed and edited through a picker binder, but not from the
    /// command line.
    /// </summary>
    [Serializable]
    public class GHVectorParamInput : GHSimpleGeometryInput<Vector3d>
    {
        public GHVectorParamInput(Param_Vector param_Vector) : base(param_Vector)
        {
        }

        protected GHVectorParamInput(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        public override IControlBinder GetControlBinder(int displayOrder, IUIAdapter owner)
        {
            return new Soltavex.Ape.Core.Elements.UIAdapters.VectorPickerBinder(Name, Group, valueForBinder, ParamAccess == GH_ParamAccess.list, displayOrder, GlobalParameter, this, IsParent, typeof(GHInputBase).GetProperty(nameof(Value)), owner);
        }

        protected override Vector3d GetTransformObject(Vector3d obj, Transform xForm)
        {
            // Vector3d is a struct, so this assignment copies it and the caller's vector stays
            // unchanged.
            Vector3d trans = obj;
            trans.Transform(xForm);
            return trans;
        }

        public override CommandLineResult SetFromRhinoCommandLine(RhinoDoc doc, Transform transform)
        {
            // Vectors are not prompted for, so the value is never changed here.
            return CommandLineResult.Default;
        }

        public override GHInputDataTypeHint GetDataType()
        {
            return GHInputDataTypeHint.Vector;
        }

        public override IEnumerable<IGH_Goo> GetGooCollection()
        {
            return ParamValue.Select(pv => new GH_Vector(pv));
        }

        public List<List<Vector3d>> VectorValue
        {
            get
            {
                return Value as List<List<Vector3d>>;
            }
        }

        public Param_Vector Param_Vector
        {
            get
            {
                return GrasshopperComponent as Param_Vector;
            }
        }
    }

    /// <summary>
    /// Shared base for inputs whose values are plain T items stored in a Grasshopper parameter as
    /// goo of the parameter's own type.
    /// </summary>
    [Serializable]
    public abstract class GHGooInputBase<T> : GHParamInputBase<GH_Goo<T>>
    {
        public List<T> ParamValue
        {
            // The as-cast returns null if Value holds anything other than a flat List<T>.
            get { return Value as List<T>; }
            set
            {
                Value = value;
            }
        }

        public IGH_Param GHParam
        {
            get
            {
                return GrasshopperComponent as IGH_Param;
            }
        }

        public GHGooInputBase(IGH_Param ighParam) : base(ighParam)
        {
            // Copies item or list access from the wrapped parameter so the prompts and binders can
            // branch on it.
            ParamAccess = ighParam.Access;
            InputType = GHInputDataType.Parameter;
        }

        protected GHGooInputBase(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Accepts a single T, which becomes a one-element list, or a flat List&lt;T&gt;. A nested
        /// list or any other type throws, but only after base.AssignValue has already run.
        /// </summary>
        protected override void AssignValue(object val)
        {
            base.AssignValue(val);

            var l = new List<T>();
            if (val is T t)
            {
                l.Add(t);
            }
            else if (val is List<T> lt)
            {
                // The caller's list is adopted by reference, not copied, so later changes to it
                // show in the stored value.
                l = lt;
            }
            else if (val is List<List<T>>)
            {
                throw new ArgumentException("Data Tree is not supported in inputs");
            }
            else
            {
                throw new ArgumentException();
            }

            // GHParam.Type is the parameter's goo type, for example GH_Integer for Param_Integer.
            // T alone does not give that goo type, so GH_Structure of it is built by reflection.
            var typeArgs = GHParam.Type;
            var listType = typeof(GH_Structure<>).MakeGenericType(typeArgs);
            var ghStruct = listType.GetConstructor(Type.EmptyTypes).Invoke(new object[] { });
            for (int i = 0; i < l.Count; i++)
            {
                var item = GetGH_Goo(l[i]);
                // Every item goes into branch {0} at index i, so the list [3, 5] becomes two items
                // on path {0}.
                Utility.InvokeMethod(ghStruct, "Insert", new object[] { item, new GH_Path(0), i });
            }
            // The local value is set before the parameter is expired, so the recomputation
            // triggered below already sees the new list.
            value = l;

            // Replaces the parameter's stored data, then expires the component so Grasshopper
            // recomputes with it.
            Utility.InvokeMethod(GHParam, "SetPersistentData", new object[] { ghStruct });
            GrasshopperComponent.ExpireSolution(true);
        }

        protected override void GetInitialValue()
        {
            base.GetInitialValue();

            // Only the first branch of the persistent data is read and later branches are ignored.
            // Null or empty data leaves an empty list.
            dynamic ghStructure = Utility.InvokeGetter(GHParam, "PersistentData");
            dynamic persistentData = Soltavex.Ape.Core.Elements.Hopper.Helpers.Utilities.GetListFromStructure(ghStructure);
            List<T> gh_Goos = new List<T>();
            if (persistentData != null && persistentData.Count > 0)
            {
                foreach (dynamic g in persistentData[0])
                {
                    // Each goo's Value property is read by reflection and cast to T.
                    gh_Goos.Add((T)Utility.InvokeGetter(g, "Value"));
                }
            }
            value = gh_Goos;
        }

        protected object GetGH_Goo(T t)
        {
            var typeArgs = typeof(T);
            // Requires the goo type to have a public constructor taking a single T, as
            // GH_Integer(int) does.
            return GHParam.Type.GetConstructor(new Type[] { typeArgs }).Invoke(new object[] { t });
        }

        public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
        {
            // Adds nothing beyond the base serialization.
            base.GetObjectData(info, context);
        }
    }

    /// <summary>
    /// Integer input edited with a slider or by typing a number at the command line.
    /// </summary>
    [Serializable]
    public class GHIntegerParamInput : GHGooInputBase<int>
    {
        public GHIntegerParamInput(Param_Integer paramInteger) : base(paramInteger)
        {
        }

        protected GHIntegerParamInput(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        public override IControlBinder GetControlBinder(int displayOrder, IUIAdapter owner)
        {
            // The slider starts at the first stored value, or at 0 when the list is empty, and
            // spans the full int range.
            return new Soltavex.Ape.Core.Elements.UIAdapters.SliderBinder(Name, Group, ParamValue.FirstOrDefault(), int.MinValue, int.MaxValue, 0, Soltavex.Ape.Core.Elements.UIAdapters.SliderDataType.Integer, displayOrder, this, IsParent, typeof(GHInputBase).GetProperty(nameof(Value)), owner);
        }

        // The slider binder hands back a whole double.
        protected override void AssignValue(object val) => base.AssignValue(val is double d ? (int)d : val);

        public override CommandLineResult SetFromRhinoCommandLine(RhinoDoc doc, Transform transform)
        {
            // Only an item parameter or a single-value list is prompted for. An empty list offers
            // the type's default value when the access is item.
            if (ParamAccess == GH_ParamAccess.item || ParamValue.Count == 1)
            {
                // Pre-fills the prompt with the current value, or 0 when there is none. Because
                // acceptNothing is true, pressing Enter keeps that number.
                int i = ParamValue.Count > 0 ? ParamValue[0] : default;
                if (RhinoGet.GetInteger("Enter " + Name + " value", true, ref i) == Result.Cancel)
                    return CommandLineResult.Cancelled;

                // Reassigns only when there was no value or the number changed, so entering the
                // same value returns Default and does not trigger recomputation.
                if (ParamValue.Count == 0 || i != ParamValue[0])
                {
                    // For example, a stored 4 changed to 7 becomes the list {7}, and NewValue is
                    // returned.
                    ParamValue = new List<int>() { i };
                    return CommandLineResult.NewValue;
                }
            }
            return CommandLineResult.Default;
        }

        public override GHInputDataTypeHint GetDataType()
        {
            return GHInputDataTypeHint.Integer;
        }

        public override IEnumerable<IGH_Goo> GetGooCollection()
        {
            // Wraps each stored int in a GH_Integer.
            return ParamValue.Select(pv => new GH_Integer(pv));
        }

        public List<List<int>> IntegerValue
        {
            get
            {
                return Value as List<List<int>>;
            }
        }

        public Param_Integer ParamInteger
        {
            get
            {
                // Null when the component is not a Param_Integer.
                return GrasshopperComponent as Param_Integer;
            }
        }
    }

    /// <summary>
    /// Base for parameter-backed inputs; U is restricted to a reference type implementing IGH_Goo.
    /// </summary>
    [Serializable]
    public abstract class GHParamInputBase<U> : GHInputBase where U : class, IGH_Goo
    {
        public GHParamInputBase(IGH_DocumentObject gH_DocumentObject) : base(gH_DocumentObject)
        {
            // Marks every derived input as a Parameter-type input.
            InputType = GHInputDataType.Parameter;
        }

        public GHParamInputBase(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}
