// Stand-in for Grasshopper's persistent parameters (McNeel's Grasshopper.dll): a parameter that
// keeps its own data (set by the user or by code) when nothing is wired into it, and stores that
// data in the archive; the geometric kind previews (plainly) and bakes its goo.
using GH_IO.Serialization;
using Grasshopper.Kernel.Data;
using Grasshopper.Kernel.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grasshopper.Kernel
{
    public abstract partial class GH_PersistentParam<T> : GH_Param<T> where T : class, IGH_Goo
    {
        private GH_Structure<T> persistentData = new GH_Structure<T>();

        protected GH_PersistentParam(IGH_InstanceDescription tag) : base(tag) { }

        protected GH_PersistentParam(IGH_InstanceDescription tag, GH_ParamAccess access) : base(tag, access) { }

        protected GH_PersistentParam(string name, string nickname, string description, string category, string subcategory)
            : base(name, nickname, description, category, subcategory, GH_ParamAccess.item)
        {
        }

        public GH_Structure<T> PersistentData => persistentData;

        public int PersistentDataCount => persistentData.DataCount;

        /// <summary>Asks the user for one value (there is no canvas to ask from here).</summary>
        protected abstract GH_GetterResult Prompt_Singular(ref T value);

        /// <summary>Asks the user for several values (there is no canvas to ask from here).</summary>
        protected abstract GH_GetterResult Prompt_Plural(ref List<T> values);

        /// <summary>Each value is converted to T and kept in branch {0}.</summary>
        public void SetPersistentData(params object[] values)
        {
            persistentData.Clear();
            if (values == null)
                return;
            var branch = persistentData.EnsurePath(new GH_Path(0));
            foreach (var value in values)
                branch.Add(ConvertToT(value));
            OnObjectChanged(GH_ObjectEventType.PersistentData);
        }

        public void SetPersistentData(IEnumerable<T> values)
        {
            persistentData.Clear();
            if (values != null)
                persistentData.AppendRange(values, new GH_Path(0));
            OnObjectChanged(GH_ObjectEventType.PersistentData);
        }

        public void SetPersistentData(GH_Structure<T> values)
        {
            persistentData = values == null ? new GH_Structure<T>() : values.ShallowDuplicate();
            OnObjectChanged(GH_ObjectEventType.PersistentData);
        }

        public void SetPersistentData(IGH_Structure values)
        {
            persistentData = new GH_Structure<T>();
            if (values != null)
            {
                for (int p = 0; p < values.PathCount; p++)
                {
                    var branch = persistentData.EnsurePath(values.get_Path(p));
                    foreach (var item in values.get_Branch(p))
                        branch.Add(ConvertToT(item));
                }
            }
            OnObjectChanged(GH_ObjectEventType.PersistentData);
        }

        protected override void CollectVolatileData_Custom()
        {
            m_data = persistentData.ShallowDuplicate();
        }

        public override bool Write(GH_IWriter writer)
        {
            base.Write(writer);
            if (persistentData.PathCount == 0)
                return true;
            var data = writer.CreateChunk("PersistentData");
            data.SetInt32("Count", persistentData.PathCount);
            for (int p = 0; p < persistentData.PathCount; p++)
            {
                var branch = persistentData.get_Branch(p);
                var branchChunk = data.CreateChunk("Branch", p);
                branchChunk.SetString("Path", persistentData.get_Path(p).ToString());
                branchChunk.SetInt32("Count", branch.Count);
                for (int i = 0; i < branch.Count; i++)
                {
                    var itemChunk = branchChunk.CreateChunk("Item", i);
                    if (branch[i] == null)
                        continue;
                    itemChunk.SetString("TypeName", branch[i].GetType().AssemblyQualifiedName);
                    branch[i].Write(itemChunk);
                }
            }
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            base.Read(reader);
            persistentData = new GH_Structure<T>();
            var data = reader.FindChunk("PersistentData");
            if (data == null)
                return true;
            int paths = data.GetInt32("Count");
            for (int p = 0; p < paths; p++)
            {
                var branchChunk = data.FindChunk("Branch", p);
                if (branchChunk == null || !GH_Path.TryParse(branchChunk.GetString("Path"), out var path))
                    continue;
                var branch = persistentData.EnsurePath(path);
                int count = branchChunk.GetInt32("Count");
                for (int i = 0; i < count; i++)
                {
                    var itemChunk = branchChunk.FindChunk("Item", i);
                    string typeName = null;
                    if (itemChunk == null || !itemChunk.TryGetString("TypeName", ref typeName))
                    {
                        branch.Add(null);
                        continue;
                    }
                    var type = Type.GetType(typeName, false);
                    var goo = type != null && typeof(T).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null
                        ? (T)Activator.CreateInstance(type)
                        : InstantiateT();
                    if (goo != null && !goo.Read(itemChunk))
                        goo = null;
                    branch.Add(goo);
                }
            }
            return true;
        }
    }

    public abstract partial class GH_PersistentGeometryParam<T> : GH_PersistentParam<T>, IGH_PreviewObject, IGH_BakeAwareObject
        where T : class, IGH_GeometricGoo
    {
        protected GH_PersistentGeometryParam(IGH_InstanceDescription tag) : base(tag) { }

        protected GH_PersistentGeometryParam(IGH_InstanceDescription tag, GH_ParamAccess access) : base(tag, access) { }

        protected GH_PersistentGeometryParam(string name, string nickname, string description, string category, string subcategory)
            : base(name, nickname, description, category, subcategory)
        {
        }

        public bool Hidden { get; set; }

        public bool IsPreviewCapable => true;

        public virtual BoundingBox ClippingBox
        {
            get
            {
                var box = BoundingBox.Empty;
                foreach (var goo in m_data.AllTyped(true))
                    box.Union(goo.Boundingbox);
                return box;
            }
        }

        /// <summary>
        /// Draws nothing in this stub, unlike Grasshopper, where a geometry parameter draws the
        /// wires of its data in the Rhino viewport when its preview is on.
        /// </summary>
        public virtual void DrawViewportWires(IGH_PreviewArgs args) { }

        public virtual void DrawViewportMeshes(IGH_PreviewArgs args) { }

        public bool IsBakeCapable => !m_data.IsEmpty;

        public virtual void BakeGeometry(RhinoDoc doc, List<Guid> obj_ids) => BakeGeometry(doc, null, obj_ids);

        /// <summary>Goo that knows how to bake does so; other goo holding geometry is added as is.</summary>
        public virtual void BakeGeometry(RhinoDoc doc, ObjectAttributes att, List<Guid> obj_ids)
        {
            foreach (var goo in m_data.AllTyped(true))
            {
                Guid id = Guid.Empty;
                if (goo is IGH_BakeAwareData bakeAware)
                    bakeAware.BakeGeometry(doc, att ?? doc.CreateDefaultAttributes(), out id);
                else if (goo.CastTo(out GeometryBase geometry) && geometry != null)
                    id = doc.Objects.Add(geometry, att ?? doc.CreateDefaultAttributes());
                if (id != Guid.Empty)
                    obj_ids?.Add(id);
            }
        }
    }
}
