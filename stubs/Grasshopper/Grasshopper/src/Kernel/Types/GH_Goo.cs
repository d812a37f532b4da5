// Stand-in for Grasshopper's goo (McNeel's Grasshopper.dll): IGH_Goo / GH_Goo<T>, the wrapper
// every value travelling through a Grasshopper document is held in, and the geometric kind.
using GH_IO;
using GH_IO.Serialization;
using Rhino;
using Rhino.Geometry;
using System;

namespace Grasshopper.Kernel.Types
{
    public partial interface IGH_Goo : GH_ISerializable
    {
        bool IsValid { get; }
        string IsValidWhyNot { get; }
        string TypeName { get; }
        string TypeDescription { get; }
        IGH_Goo Duplicate();
        bool CastFrom(object source);
        /// <summary>
        /// Takes target by out in this stub, unlike Grasshopper, whose IGH_Goo.CastTo&lt;T&gt;
        /// takes it by ref.
        /// </summary>
        bool CastTo<T>(out T target);
        object ScriptVariable();
        string ToString();
    }

    public abstract partial class GH_Goo<T> : IGH_Goo
    {
        protected T m_value;

        protected GH_Goo() { }

        protected GH_Goo(T internal_data)
        {
            m_value = internal_data;
        }

        protected GH_Goo(GH_Goo<T> other)
        {
            if (other == null)
                throw new ArgumentNullException(nameof(other));
            m_value = other.m_value;
        }

        public virtual T Value
        {
            get => m_value;
            set => m_value = value;
        }

        public virtual bool IsValid => true;

        public virtual string IsValidWhyNot => IsValid ? string.Empty : "Invalid " + TypeName;

        public abstract string TypeName { get; }

        public abstract string TypeDescription { get; }

        public abstract IGH_Goo Duplicate();

        public abstract override string ToString();

        /// <summary>Takes a value of type T, or the value inside goo of type T.</summary>
        public virtual bool CastFrom(object source)
        {
            if (source is T t)
            {
                m_value = t;
                return true;
            }
            if (source is IGH_Goo goo && goo.ScriptVariable() is T inner)
            {
                m_value = inner;
                return true;
            }
            return false;
        }

        /// <summary>Hands out the value (or this goo) when the target type can hold it.</summary>
        public virtual bool CastTo<Q>(out Q target)
        {
            if (m_value is Q q)
            {
                target = q;
                return true;
            }
            if (this is Q self)
            {
                target = self;
                return true;
            }
            target = default;
            return false;
        }

        public virtual object ScriptVariable() => m_value;

        public virtual bool Write(GH_IWriter writer) => true;

        public virtual bool Read(GH_IReader reader) => true;
    }

    public partial interface IGH_GeometricGoo : IGH_Goo
    {
        BoundingBox Boundingbox { get; }
        Guid ReferenceID { get; set; }
        bool IsReferencedGeometry { get; }
        bool IsGeometryLoaded { get; }
        void ClearCaches();
        IGH_GeometricGoo DuplicateGeometry();
        BoundingBox GetBoundingBox(Transform xform);
        IGH_GeometricGoo Transform(Transform xform);
        IGH_GeometricGoo Morph(SpaceMorph xmorph);
        bool LoadGeometry();
        bool LoadGeometry(RhinoDoc doc);
    }

    public abstract partial class GH_GeometricGoo<T> : GH_Goo<T>, IGH_GeometricGoo
    {
        private Guid referenceId = Guid.Empty;

        protected GH_GeometricGoo() { }

        protected GH_GeometricGoo(T internal_data) : base(internal_data) { }

        public abstract BoundingBox Boundingbox { get; }

        public virtual Guid ReferenceID
        {
            get => referenceId;
            set => referenceId = value;
        }

        public virtual bool IsReferencedGeometry => ReferenceID != Guid.Empty;

        public virtual bool IsGeometryLoaded => m_value != null;

        public virtual void ClearCaches() { }

        public override IGH_Goo Duplicate() => DuplicateGeometry();

        public abstract IGH_GeometricGoo DuplicateGeometry();

        public abstract BoundingBox GetBoundingBox(Transform xform);

        public abstract IGH_GeometricGoo Transform(Transform xform);

        /// <summary>Morphing is not offered unless a goo type does it.</summary>
        public virtual IGH_GeometricGoo Morph(SpaceMorph xmorph) => null;

        public virtual bool LoadGeometry() => LoadGeometry(RhinoDoc.ActiveDoc);

        /// <summary>Referenced geometry is not resolved from the Rhino document by default.</summary>
        public virtual bool LoadGeometry(RhinoDoc doc) => false;
    }
}
