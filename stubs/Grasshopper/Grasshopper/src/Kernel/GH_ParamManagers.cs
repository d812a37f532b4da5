// Stand-in for Grasshopper's GH_InputParamManager / GH_OutputParamManager (McNeel's
// Grasshopper.dll): what a component's RegisterInputParams / RegisterOutputParams use to add its
// parameters.
using Grasshopper.Kernel.Parameters;
using Rhino.Geometry;
using System.Drawing;

namespace Grasshopper.Kernel
{
    public abstract partial class GH_ParamManager
    {
        protected GH_ParamManager(GH_Component owner)
        {
            Owner = owner;
        }

        protected GH_Component Owner { get; }

        protected abstract System.Collections.Generic.List<IGH_Param> List { get; }

        public IGH_Param this[int index] => List[index];

        protected abstract bool RegisterParam(IGH_Param param);

        /// <summary>Names the parameter and adds it; the result is its index.</summary>
        protected int Add(IGH_Param param, string name, string nickname, string description, GH_ParamAccess access)
        {
            param.Name = name;
            param.NickName = nickname;
            param.Description = description;
            param.Access = access;
            return RegisterParam(param) ? List.Count - 1 : -1;
        }

        public int AddParameter(IGH_Param parameter) => RegisterParam(parameter) ? List.Count - 1 : -1;

        public int AddParameter(IGH_Param parameter, string name, string nickname, string description, GH_ParamAccess access) =>
            Add(parameter, name, nickname, description, access);

        public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Boolean(), name, nickname, description, access);
        public int AddCircleParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Circle(), name, nickname, description, access);
        public int AddColourParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Colour(), name, nickname, description, access);
        public int AddGenericParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_GenericObject(), name, nickname, description, access);
        public int AddGeometryParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Geometry(), name, nickname, description, access);
        public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Integer(), name, nickname, description, access);
        public int AddMeshParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Mesh(), name, nickname, description, access);
        public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Number(), name, nickname, description, access);
        public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Plane(), name, nickname, description, access);
        public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Point(), name, nickname, description, access);
        public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_String(), name, nickname, description, access);
        public int AddVectorParameter(string name, string nickname, string description, GH_ParamAccess access) => Add(new Param_Vector(), name, nickname, description, access);
    }

    public partial class GH_InputParamManager : GH_ParamManager
    {
        public GH_InputParamManager(GH_Component owner) : base(owner) { }

        protected override System.Collections.Generic.List<IGH_Param> List => Owner.Params.Input;

        protected override bool RegisterParam(IGH_Param param) => Owner.Params.RegisterInputParam(param);

        public int AddBooleanParameter(string name, string nickname, string description, GH_ParamAccess access, bool @default) =>
            AddDefault(new Param_Boolean(), name, nickname, description, access, p => p.SetPersistentData(@default));
        public int AddColourParameter(string name, string nickname, string description, GH_ParamAccess access, Color @default) =>
            AddDefault(new Param_Colour(), name, nickname, description, access, p => p.SetPersistentData(@default));
        public int AddIntegerParameter(string name, string nickname, string description, GH_ParamAccess access, int @default) =>
            AddDefault(new Param_Integer(), name, nickname, description, access, p => p.SetPersistentData(@default));
        public int AddNumberParameter(string name, string nickname, string description, GH_ParamAccess access, double @default) =>
            AddDefault(new Param_Number(), name, nickname, description, access, p => p.SetPersistentData(@default));
        public int AddPlaneParameter(string name, string nickname, string description, GH_ParamAccess access, Plane @default) =>
            AddDefault(new Param_Plane(), name, nickname, description, access, p => p.SetPersistentData(@default));
        public int AddPointParameter(string name, string nickname, string description, GH_ParamAccess access, Point3d @default) =>
            AddDefault(new Param_Point(), name, nickname, description, access, p => p.SetPersistentData(@default));
        public int AddTextParameter(string name, string nickname, string description, GH_ParamAccess access, string @default) =>
            AddDefault(new Param_String(), name, nickname, description, access, p => p.SetPersistentData(@default));
        public int AddVectorParameter(string name, string nickname, string description, GH_ParamAccess access, Vector3d @default) =>
            AddDefault(new Param_Vector(), name, nickname, description, access, p => p.SetPersistentData(@default));

        /// <summary>Adds a parameter whose persistent data is the given default.</summary>
        private int AddDefault<TParam>(TParam param, string name, string nickname, string description, GH_ParamAccess access, System.Action<TParam> setDefault)
            where TParam : IGH_Param
        {
            int index = Add(param, name, nickname, description, access);
            setDefault(param);
            return index;
        }
    }

    public partial class GH_OutputParamManager : GH_ParamManager
    {
        public GH_OutputParamManager(GH_Component owner) : base(owner) { }

        protected override System.Collections.Generic.List<IGH_Param> List => Owner.Params.Output;

        protected override bool RegisterParam(IGH_Param param) => Owner.Params.RegisterOutputParam(param);

        public void Register_StringParam(string name, string nickname, string description) => AddTextParameter(name, nickname, description, GH_ParamAccess.item);
        public void Register_StringParam(string name, string nickname, string description, GH_ParamAccess access) => AddTextParameter(name, nickname, description, access);
        public void Register_IntegerParam(string name, string nickname, string description) => AddIntegerParameter(name, nickname, description, GH_ParamAccess.item);
        public void Register_IntegerParam(string name, string nickname, string description, GH_ParamAccess access) => AddIntegerParameter(name, nickname, description, access);
        public void Register_ColourParam(string name, string nickname, string description) => AddColourParameter(name, nickname, description, GH_ParamAccess.item);
        public void Register_ColourParam(string name, string nickname, string description, GH_ParamAccess access) => AddColourParameter(name, nickname, description, access);
    }
}
