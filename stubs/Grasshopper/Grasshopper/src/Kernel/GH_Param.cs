// Stand-in for Grasshopper's parameters (McNeel's Grasshopper.dll): IGH_Param and GH_Param<T>,
// which hold the volatile data of a solution, collect it from their wired sources (solving those
// first) converting each item to their own goo type, and keep their wires in the archive.
using GH_IO.Serialization;
using Grasshopper.Kernel.Attributes;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Grasshopper.Kernel
{
    public partial interface IGH_Param : IGH_ActiveObject
    {
        GH_ParamKind Kind { get; }
        Type Type { get; }
        string TypeName { get; }
        GH_ParamAccess Access { get; set; }
        bool Optional { get; set; }
        GH_DataMapping DataMapping { get; set; }
        bool Simplify { get; set; }
        bool Reverse { get; set; }
        GH_ParamWireDisplay WireDisplay { get; set; }
        IList<IGH_Param> Sources { get; }
        IList<IGH_Param> Recipients { get; }
        int SourceCount { get; }
        IGH_Structure VolatileData { get; }
        int VolatileDataCount { get; }
        void AddSource(IGH_Param source);
        void AddSource(IGH_Param source, int index);
        void RemoveSource(IGH_Param source);
        void RemoveSource(Guid sourceId);
        void RemoveAllSources();
        void ReplaceSource(IGH_Param oldSource, IGH_Param newSource);
        void ReplaceSource(Guid oldSourceId, IGH_Param newSource);
        bool AddVolatileData(GH_Path path, int index, object data);
        bool AddVolatileDataList(GH_Path path, IEnumerable list);
        bool AddVolatileDataTree(IGH_Structure tree);
    }

    public abstract partial class GH_Param<T> : GH_ActiveObject, IGH_Param, IGH_OwnedParam where T : class, IGH_Goo
    {
        protected GH_Structure<T> m_data = new GH_Structure<T>();
        private readonly List<IGH_Param> sources = new List<IGH_Param>();
        private readonly List<IGH_Param> recipients = new List<IGH_Param>();
        /// <summary>Source ids read from an archive, linked once the whole document is read.</summary>
        internal readonly List<Guid> SourceIdsToLink = new List<Guid>();

        protected GH_Param(IGH_InstanceDescription tag) : base(tag) { }

        protected GH_Param(IGH_InstanceDescription tag, GH_ParamAccess access) : base(tag)
        {
            Access = access;
        }

        protected GH_Param(string name, string nickname, string description, string category, string subcategory, GH_ParamAccess access)
            : base(name, nickname, description, category, subcategory)
        {
            Access = access;
        }

        /// <summary>The component this parameter belongs to; null for a parameter on its own.</summary>
        internal IGH_Component OwnerComponent { get; set; }

        internal GH_ParameterSide Side { get; set; }

        IGH_Component IGH_OwnedParam.OwnerComponent { get => OwnerComponent; set => OwnerComponent = value; }

        GH_ParameterSide IGH_OwnedParam.Side { get => Side; set => Side = value; }

        List<Guid> IGH_OwnedParam.SourceIdsToLink => SourceIdsToLink;

        public GH_ParamKind Kind => OwnerComponent == null ? GH_ParamKind.floating : Side == GH_ParameterSide.Input ? GH_ParamKind.input : GH_ParamKind.output;

        public Type Type => typeof(T);

        public virtual string TypeName => InstantiateT()?.TypeName ?? typeof(T).Name;

        public GH_ParamAccess Access { get; set; }

        public bool Optional { get; set; }

        public GH_DataMapping DataMapping { get; set; }

        public bool Simplify { get; set; }

        public bool Reverse { get; set; }

        public GH_ParamWireDisplay WireDisplay { get; set; }

        public IList<IGH_Param> Sources => sources;

        public IList<IGH_Param> Recipients => recipients;

        public int SourceCount => sources.Count;

        public GH_Structure<T> VolatileData => m_data;

        IGH_Structure IGH_Param.VolatileData => m_data;

        public int VolatileDataCount => m_data.DataCount;

        public override void CreateAttributes()
        {
            Attributes = OwnerComponent == null
                ? new GH_FloatingParamAttributes(this)
                : new GH_LinkedParamAttributes(this, OwnerComponent.Attributes);
        }

        #region Wires

        public void AddSource(IGH_Param source) => AddSource(source, sources.Count);

        public void AddSource(IGH_Param source, int index)
        {
            if (source == null || source == this || sources.Contains(source))
                return;
            sources.Insert(Math.Max(0, Math.Min(index, sources.Count)), source);
            if (!source.Recipients.Contains(this))
                source.Recipients.Add(this);
            OnObjectChanged(GH_ObjectEventType.Sources);
        }

        public void RemoveSource(IGH_Param source)
        {
            if (source == null || !sources.Remove(source))
                return;
            source.Recipients.Remove(this);
            OnObjectChanged(GH_ObjectEventType.Sources);
        }

        public void RemoveSource(Guid sourceId) => RemoveSource(sources.FirstOrDefault(s => s.InstanceGuid == sourceId));

        /// <summary>Puts the new source in the old one's place in the source list.</summary>
        public void ReplaceSource(IGH_Param oldSource, IGH_Param newSource)
        {
            int index = sources.IndexOf(oldSource);
            if (index < 0 || newSource == null)
                return;
            RemoveSource(oldSource);
            AddSource(newSource, index);
        }

        public void ReplaceSource(Guid oldSourceId, IGH_Param newSource) => ReplaceSource(sources.FirstOrDefault(s => s.InstanceGuid == oldSourceId), newSource);

        public void RemoveAllSources()
        {
            foreach (var source in sources.ToList())
                RemoveSource(source);
        }

        #endregion

        #region Solution

        /// <summary>Where the solution goes on from this parameter: the recipients' components.</summary>
        internal override IEnumerable<IGH_ActiveObject> DownstreamObjects() =>
            recipients.Select(r => (IGH_ActiveObject)GH_ParamOwner.Of(r) ?? r);

        public override void ExpireSolution(bool recompute)
        {
            if (OwnerComponent != null)
                OwnerComponent.ExpireSolution(recompute);
            else
                base.ExpireSolution(recompute);
        }

        public override void ClearData()
        {
            base.ClearData();
            m_data.Clear();
        }

        /// <summary>As in Grasshopper, only a Blank or Failed parameter collects; ComputeData runs only on Collected.</summary>
        public override void CollectData()
        {
            if (Phase != GH_SolutionPhase.Blank && Phase != GH_SolutionPhase.Failed)
                return;
            Phase = GH_SolutionPhase.Collecting;
            m_data.Clear();
            if (sources.Count > 0)
                CollectVolatileData_FromSources();
            else
                CollectVolatileData_Custom();
            switch (DataMapping)
            {
                case GH_DataMapping.Flatten: m_data.Flatten(new GH_Path(0)); break;
                case GH_DataMapping.Graft: m_data.Graft(false); break;
            }
            Phase = GH_SolutionPhase.Collected;
        }

        public override void ComputeData()
        {
            if (Phase != GH_SolutionPhase.Collected)
                return;
            if (Simplify)
                m_data.Simplify(GH_SimplificationMode.CollapseAllOverlaps);
            if (Reverse)
            {
                foreach (var branch in m_data.Branches)
                    branch.Reverse();
            }
            Phase = RuntimeMessageLevel == GH_RuntimeMessageLevel.Error ? GH_SolutionPhase.Failed : GH_SolutionPhase.Computed;
        }

        /// <summary>Data of a parameter with no sources (persistent data, a slider value...).</summary>
        protected virtual void CollectVolatileData_Custom() { }

        /// <summary>
        /// Takes the data of every source, path by path (the same path from several sources is
        /// merged). A source whose object has not been solved in this solution is solved first.
        /// </summary>
        protected virtual void CollectVolatileData_FromSources()
        {
            foreach (var source in sources)
            {
                var upstream = GH_ParamOwner.Of(source) as GH_ActiveObject ?? source as GH_ActiveObject;
                upstream?.SolveIfBlank();
                var data = source.VolatileData;
                for (int p = 0; p < data.PathCount; p++)
                {
                    var path = data.get_Path(p);
                    var target = m_data.EnsurePath(path);
                    foreach (var item in data.get_Branch(p))
                        target.Add(ConvertToT(item));
                }
            }
        }

        #endregion

        #region Preview (there is no viewport: drawing does nothing)

        /// <summary>The box around the volatile geometry.</summary>
        protected BoundingBox Preview_ComputeClippingBox()
        {
            var box = BoundingBox.Empty;
            foreach (var goo in m_data.AllTyped(true))
            {
                if (goo is IGH_GeometricGoo geometric)
                    box.Union(geometric.Boundingbox);
                else if (goo is IGH_PreviewData preview)
                    box.Union(preview.ClippingBox);
            }
            return box;
        }

        protected void Preview_DrawWires(IGH_PreviewArgs args)
        {
            foreach (var goo in m_data.AllTyped(true).OfType<IGH_PreviewData>())
                goo.DrawViewportWires(new GH_PreviewWireArgs(args.WireColour, 1));
        }

        protected void Preview_DrawMeshes(IGH_PreviewArgs args)
        {
            foreach (var goo in m_data.AllTyped(true).OfType<IGH_PreviewData>())
                goo.DrawViewportMeshes(new GH_PreviewMeshArgs(args.ShadeMaterial?.Diffuse ?? args.WireColour));
        }

        #endregion

        #region Conversion

        /// <summary>A new empty goo of this parameter's type, or null when T cannot be created.</summary>
        protected virtual T InstantiateT()
        {
            if (typeof(T).IsAbstract || typeof(T).IsInterface || typeof(T).GetConstructor(Type.EmptyTypes) == null)
                return null;
            return (T)Activator.CreateInstance(typeof(T));
        }

        /// <summary>A conversion a parameter may prefer over the standard ones.</summary>
        protected virtual T PreferredCast(object data) => null;

        /// <summary>
        /// Goo of type T for any value: T as is, then the preferred cast, then T's CastFrom, then
        /// the goo's own CastTo. Failing all, an error message and a null item.
        /// </summary>
        protected T ConvertToT(object data)
        {
            if (data == null)
                return null;
            if (data is T t)
                return t;
            var preferred = PreferredCast(data);
            if (preferred != null)
                return preferred;
            var instance = InstantiateT();
            if (instance != null && instance.CastFrom(data))
                return instance;
            if (data is IGH_Goo goo)
            {
                if (goo.CastTo(out T cast) && cast != null)
                    return cast;
                var inner = goo.ScriptVariable();
                if (inner != null && !ReferenceEquals(inner, goo))
                {
                    instance = InstantiateT();
                    if (instance != null && instance.CastFrom(inner))
                        return instance;
                }
            }
            string from = data is IGH_Goo g ? g.TypeName : data.GetType().Name;
            AddRuntimeMessage(GH_RuntimeMessageLevel.Error, $"Data conversion failed from {from} to {TypeName}");
            return null;
        }

        public bool AddVolatileData(GH_Path path, int index, object data)
        {
            var goo = ConvertToT(data);
            m_data.Insert(goo, path, index);
            return goo != null || data == null;
        }

        public bool AddVolatileDataList(GH_Path path, IEnumerable list)
        {
            bool ok = true;
            var branch = m_data.EnsurePath(path);
            if (list == null)
                return true;
            foreach (var item in list)
            {
                var goo = ConvertToT(item);
                ok &= goo != null || item == null;
                branch.Add(goo);
            }
            return ok;
        }

        public bool AddVolatileDataTree(IGH_Structure tree)
        {
            if (tree == null)
                return true;
            bool ok = true;
            for (int p = 0; p < tree.PathCount; p++)
                ok &= AddVolatileDataList(tree.get_Path(p), tree.get_Branch(p));
            return ok;
        }

        #endregion

        #region Archive

        /// <summary>
        /// Simplify and Reverse are not written here, so an object read back from the archive has
        /// them at their defaults; Grasshopper keeps both flags in the file.
        /// </summary>
        public override bool Write(GH_IWriter writer)
        {
            base.Write(writer);
            writer.SetBoolean("Optional", Optional);
            writer.SetInt32("Access", (int)Access);
            if (DataMapping != GH_DataMapping.None)
                writer.SetInt32("Mapping", (int)DataMapping);
            writer.SetInt32("SourceCount", sources.Count);
            for (int i = 0; i < sources.Count; i++)
                writer.SetGuid("Source", i, sources[i].InstanceGuid);
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            base.Read(reader);
            bool optional = false;
            if (reader.TryGetBoolean("Optional", ref optional))
                Optional = optional;
            int value = 0;
            if (reader.TryGetInt32("Access", ref value))
                Access = (GH_ParamAccess)value;
            if (reader.TryGetInt32("Mapping", ref value))
                DataMapping = (GH_DataMapping)value;
            SourceIdsToLink.Clear();
            int count = 0;
            reader.TryGetInt32("SourceCount", ref count);
            for (int i = 0; i < count; i++)
            {
                if (reader.ItemExists("Source", i))
                    SourceIdsToLink.Add(reader.GetGuid("Source", i));
            }
            return true;
        }

        #endregion
    }
}

namespace Grasshopper.Kernel
{
    /// <summary>What the stand-in keeps about a parameter's place: its component and side.</summary>
    internal partial interface IGH_OwnedParam
    {
        IGH_Component OwnerComponent { get; set; }
        GH_ParameterSide Side { get; set; }
        List<Guid> SourceIdsToLink { get; }
    }

    internal static partial class GH_ParamOwner
    {
        /// <summary>The component a parameter belongs to, or null for a parameter on its own.</summary>
        public static IGH_Component Of(IGH_Param param) => (param as IGH_OwnedParam)?.OwnerComponent;
    }
}
