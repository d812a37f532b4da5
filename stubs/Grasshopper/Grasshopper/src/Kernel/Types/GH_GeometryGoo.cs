// Stand-in for Grasshopper's standard geometry goo (McNeel's Grasshopper.dll): points, vectors,
// planes, lines, circles, arcs, boxes, rectangles and transforms held by value, curves, breps,
// surfaces and meshes held as Rhino geometry (archived in RhinoCommon's serialized form).
// Transforms and bounding boxes use RhinoCommon; morphing is offered for points and Rhino
// geometry only; preview drawing does nothing.
using GH_IO.Serialization;
using GH_IO.Types;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace Grasshopper.Kernel.Types
{
    /// <summary>Goo of a geometry value type (points, lines...).</summary>
    public abstract partial class GH_ValueGeometryGoo<T> : GH_GeometricGoo<T>, IGH_PreviewData, IGH_BakeAwareData where T : struct
    {
        protected GH_ValueGeometryGoo() { }
        protected GH_ValueGeometryGoo(T value) : base(value) { }

        public override bool IsGeometryLoaded => true;

        public BoundingBox ClippingBox => Boundingbox;

        public override BoundingBox GetBoundingBox(Transform xform)
        {
            var box = Boundingbox;
            box.Transform(xform);
            return box;
        }

        public override IGH_GeometricGoo Morph(SpaceMorph xmorph) => null;

        /// <summary>
        /// This stub draws nothing, unlike Grasshopper, which draws the geometry in the viewport
        /// preview.
        /// </summary>
        public void DrawViewportWires(GH_PreviewWireArgs args) { }

        public void DrawViewportMeshes(GH_PreviewMeshArgs args) { }

        public override bool CastFrom(object source) => GH_Convert.TryValue(source, out m_value);

        /// <summary>A plane as an archive item, for the goo of shapes that stand on one.</summary>
        protected static void WritePlane(GH_IWriter writer, Plane p) =>
            writer.SetPlane("plane", new GH_IO.Types.GH_Plane(p.Origin.X, p.Origin.Y, p.Origin.Z, p.XAxis.X, p.XAxis.Y, p.XAxis.Z, p.YAxis.X, p.YAxis.Y, p.YAxis.Z));

        protected static Plane ReadPlane(GH_IReader reader)
        {
            var p = reader.GetPlane("plane");
            return new Plane(new Point3d(p.Origin.x, p.Origin.y, p.Origin.z), new Vector3d(p.XAxis.x, p.XAxis.y, p.XAxis.z), new Vector3d(p.YAxis.x, p.YAxis.y, p.YAxis.z));
        }

        protected static void WriteInterval(GH_IWriter writer, string name, Interval i) => writer.SetInterval1D(name, new GH_IO.Types.GH_Interval1D(i.T0, i.T1));

        protected static Interval ReadInterval(GH_IReader reader, string name) { var i = reader.GetInterval1D(name); return new Interval(i.a, i.b); }

        public override bool CastTo<Q>(out Q target)
        {
            if (typeof(Q).IsAssignableFrom(typeof(T))) return GH_Convert.Finish(m_value, out target);
            if (typeof(Q).IsAssignableFrom(GetType())) return GH_Convert.Finish(this, out target);
            if (typeof(GeometryBase).IsAssignableFrom(typeof(Q))) return GH_Convert.Finish(GH_Convert.ToGeometryBase(m_value), out target);
            return GH_Convert.Finish(null, out target);
        }

        /// <summary>Adds the value as Rhino geometry to the document.</summary>
        public bool BakeGeometry(RhinoDoc doc, ObjectAttributes att, out Guid obj_guid)
        {
            var geometry = GH_Convert.ToGeometryBase(m_value);
            obj_guid = geometry == null ? Guid.Empty : doc.Objects.Add(geometry, att);
            return obj_guid != Guid.Empty;
        }
    }

    public partial class GH_Point : GH_ValueGeometryGoo<Point3d>
    {
        public GH_Point() { m_value = Point3d.Origin; }
        public GH_Point(Point3d point) : base(point) { }
        public GH_Point(GH_Point other) : base(other.m_value) { }

        public override bool IsValid => m_value.IsValid;
        public override string TypeName => "Point";
        public override string TypeDescription => "Contains a collection of three-dimensional points";
        public override BoundingBox Boundingbox => new BoundingBox(m_value, m_value);
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Point(m_value);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{{{0}, {1}, {2}}}", m_value.X, m_value.Y, m_value.Z);

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            var p = m_value;
            p.Transform(xform);
            return new GH_Point(p);
        }

        public override IGH_GeometricGoo Morph(SpaceMorph xmorph) => new GH_Point(xmorph.MorphPoint(m_value));

        public override bool Write(GH_IWriter writer)
        {
            writer.SetPoint3D("Coordinates", new GH_Point3D(m_value.X, m_value.Y, m_value.Z));
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            var p = reader.GetPoint3D("Coordinates");
            m_value = new Point3d(p.x, p.y, p.z);
            return true;
        }
    }

    public partial class GH_Vector : GH_ValueGeometryGoo<Vector3d>
    {
        public GH_Vector() { }
        public GH_Vector(Vector3d vector) : base(vector) { }

        public override bool IsValid => m_value.IsValid;
        public override string TypeName => "Vector";
        public override string TypeDescription => "Contains a collection of three-dimensional vectors";
        public override BoundingBox Boundingbox => new BoundingBox(Point3d.Origin, new Point3d(m_value));
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Vector(m_value);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{{{0}, {1}, {2}}}", m_value.X, m_value.Y, m_value.Z);

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            var v = m_value;
            v.Transform(xform);
            return new GH_Vector(v);
        }

        public override bool Write(GH_IWriter writer)
        {
            writer.SetPoint3D("Coordinates", new GH_Point3D(m_value.X, m_value.Y, m_value.Z));
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            var p = reader.GetPoint3D("Coordinates");
            m_value = new Vector3d(p.x, p.y, p.z);
            return true;
        }
    }

    public partial class GH_Plane : GH_ValueGeometryGoo<Plane>
    {
        public GH_Plane() { m_value = Plane.WorldXY; }
        public GH_Plane(Plane plane) : base(plane) { }

        public override bool IsValid => m_value.IsValid;
        public override string TypeName => "Plane";
        public override string TypeDescription => "Contains a collection of three-dimensional axis-systems";
        public override BoundingBox Boundingbox => new BoundingBox(m_value.Origin, m_value.Origin);
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Plane(m_value);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "O({0}) Z({1})", m_value.Origin, m_value.ZAxis);

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            var p = m_value;
            p.Transform(xform);
            return new GH_Plane(p);
        }

        public override bool Write(GH_IWriter writer)
        {
            var p = m_value;
            writer.SetPlane("plane", new GH_IO.Types.GH_Plane(p.Origin.X, p.Origin.Y, p.Origin.Z, p.XAxis.X, p.XAxis.Y, p.XAxis.Z, p.YAxis.X, p.YAxis.Y, p.YAxis.Z));
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            var p = reader.GetPlane("plane");
            m_value = new Plane(new Point3d(p.Origin.x, p.Origin.y, p.Origin.z), new Vector3d(p.XAxis.x, p.XAxis.y, p.XAxis.z), new Vector3d(p.YAxis.x, p.YAxis.y, p.YAxis.z));
            return true;
        }
    }

    public partial class GH_Line : GH_ValueGeometryGoo<Line>
    {
        public GH_Line() { }
        public GH_Line(Line line) : base(line) { }

        public override bool IsValid => m_value.IsValid;
        public override string TypeName => "Line";
        public override string TypeDescription => "Contains a collection of line segments";
        public override BoundingBox Boundingbox => m_value.BoundingBox;
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Line(m_value);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Line (L:{0})", m_value.Length);

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            var l = m_value;
            l.Transform(xform);
            return new GH_Line(l);
        }

        public override bool Write(GH_IWriter writer)
        {
            writer.SetLine("line", new GH_IO.Types.GH_Line(m_value.FromX, m_value.FromY, m_value.FromZ, m_value.ToX, m_value.ToY, m_value.ToZ));
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            var l = reader.GetLine("line");
            m_value = new Line(l.A.x, l.A.y, l.A.z, l.B.x, l.B.y, l.B.z);
            return true;
        }
    }

    public partial class GH_Circle : GH_ValueGeometryGoo<Circle>
    {
        public GH_Circle() { }
        public GH_Circle(Circle circle) : base(circle) { }

        public override bool IsValid => m_value.IsValid;
        public override string TypeName => "Circle";
        public override string TypeDescription => "Contains a collection of circles";
        public override BoundingBox Boundingbox => m_value.BoundingBox;
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Circle(m_value);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Circle (R:{0})", m_value.Radius);

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            var c = m_value;
            c.Transform(xform);
            return new GH_Circle(c);
        }

        public override bool Write(GH_IWriter writer) { WritePlane(writer, m_value.Plane); writer.SetDouble("radius", m_value.Radius); return true; }

        public override bool Read(GH_IReader reader) { m_value = new Circle(ReadPlane(reader), reader.GetDouble("radius")); return true; }
    }

    public partial class GH_Arc : GH_ValueGeometryGoo<Arc>
    {
        public GH_Arc() { }
        public GH_Arc(Arc arc) : base(arc) { }

        public override bool IsValid => m_value.IsValid;
        public override string TypeName => "Arc";
        public override string TypeDescription => "Contains a collection of arcs";
        public override BoundingBox Boundingbox => m_value.BoundingBox;
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Arc(m_value);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Arc (R:{0})", m_value.Radius);

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            var a = m_value;
            a.Transform(xform);
            return new GH_Arc(a);
        }

        public override bool Write(GH_IWriter writer) { WritePlane(writer, m_value.Plane); writer.SetDouble("radius", m_value.Radius); WriteInterval(writer, "angle", m_value.AngleDomain); return true; }

        public override bool Read(GH_IReader reader) { m_value = new Arc(new Circle(ReadPlane(reader), reader.GetDouble("radius")), ReadInterval(reader, "angle")); return true; }
    }

    public partial class GH_Box : GH_ValueGeometryGoo<Box>
    {
        public GH_Box() { }
        public GH_Box(Box box) : base(box) { }
        public GH_Box(BoundingBox box) : base(new Box(box)) { }

        public override bool IsValid => m_value.IsValid;
        public override string TypeName => "Box";
        public override string TypeDescription => "Contains a collection of boxes";
        public override BoundingBox Boundingbox => m_value.BoundingBox;
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Box(m_value);
        public override string ToString() => "Box";

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            var b = m_value;
            b.Transform(xform);
            return new GH_Box(b);
        }

        public override bool Write(GH_IWriter writer) { WritePlane(writer, m_value.Plane); WriteInterval(writer, "x", m_value.X); WriteInterval(writer, "y", m_value.Y); WriteInterval(writer, "z", m_value.Z); return true; }

        public override bool Read(GH_IReader reader) { m_value = new Box(ReadPlane(reader), ReadInterval(reader, "x"), ReadInterval(reader, "y"), ReadInterval(reader, "z")); return true; }
    }

    public partial class GH_Rectangle : GH_ValueGeometryGoo<Rectangle3d>
    {
        public GH_Rectangle() { }
        public GH_Rectangle(Rectangle3d rectangle) : base(rectangle) { }

        public override bool IsValid => m_value.IsValid;
        public override string TypeName => "Rectangle";
        public override string TypeDescription => "Contains a collection of rectangles";
        public override BoundingBox Boundingbox => m_value.BoundingBox;
        public override IGH_GeometricGoo DuplicateGeometry() => new GH_Rectangle(m_value);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Rectangle ({0} x {1})", m_value.Width, m_value.Height);

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            var r = m_value;
            r.Transform(xform);
            return new GH_Rectangle(r);
        }

        public override bool Write(GH_IWriter writer) { WritePlane(writer, m_value.Plane); WriteInterval(writer, "x", m_value.X); WriteInterval(writer, "y", m_value.Y); return true; }

        public override bool Read(GH_IReader reader) { m_value = new Rectangle3d(ReadPlane(reader), ReadInterval(reader, "x"), ReadInterval(reader, "y")); return true; }
    }

    public partial class GH_Transform : GH_Goo<Transform>
    {
        public GH_Transform() { m_value = Rhino.Geometry.Transform.Identity; }
        public GH_Transform(Transform transform) : base(transform) { }

        public override bool IsValid => m_value.IsValid;
        public override string TypeName => "Transform";
        public override string TypeDescription => "Contains a collection of transformations";
        public override IGH_Goo Duplicate() => new GH_Transform(m_value);
        public override string ToString() => "Transform";

        public override bool Write(GH_IWriter writer)
        {
            var values = new double[16];
            for (int r = 0; r < 4; r++)
                for (int c = 0; c < 4; c++)
                    values[r * 4 + c] = m_value[r, c];
            writer.SetDoubleArray("matrix", values);
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            var values = reader.GetDoubleArray("matrix");
            var t = new Transform();
            for (int i = 0; i < 16; i++)
                t[i / 4, i % 4] = values[i];
            m_value = t;
            return true;
        }
    }

    /// <summary>Goo holding Rhino geometry (curves, breps, meshes).</summary>
    public abstract partial class GH_RhinoGeometryGoo<T> : GH_GeometricGoo<T>, IGH_PreviewData, IGH_BakeAwareData where T : GeometryBase
    {
        protected GH_RhinoGeometryGoo() { }
        protected GH_RhinoGeometryGoo(T value) : base(value) { }

        protected abstract GH_RhinoGeometryGoo<T> Create(T value);

        public override bool IsValid => m_value != null && m_value.IsValid;
        public override BoundingBox Boundingbox => m_value == null ? BoundingBox.Empty : m_value.GetBoundingBox(true);
        public BoundingBox ClippingBox => Boundingbox;
        public override IGH_GeometricGoo DuplicateGeometry() => Create((T)m_value?.Duplicate());

        public override BoundingBox GetBoundingBox(Transform xform)
        {
            var box = Boundingbox;
            box.Transform(xform);
            return box;
        }

        public override IGH_GeometricGoo Transform(Transform xform)
        {
            if (m_value == null)
                return null;
            var copy = (T)m_value.Duplicate();
            copy.Transform(xform);
            return Create(copy);
        }

        public override IGH_GeometricGoo Morph(SpaceMorph xmorph)
        {
            if (m_value == null)
                return null;
            var copy = (T)m_value.Duplicate();
            xmorph.Morph(copy);
            return Create(copy);
        }

        /// <summary>
        /// This stub draws nothing, unlike Grasshopper, which draws the geometry in the viewport
        /// preview.
        /// </summary>
        public void DrawViewportWires(GH_PreviewWireArgs args) { }

        public void DrawViewportMeshes(GH_PreviewMeshArgs args) { }

        public override bool CastFrom(object source)
        {
            var geometry = source is IGH_Goo goo ? goo.ScriptVariable() : source;
            if (geometry is T t)
            {
                m_value = t;
                return true;
            }
            if (GH_Convert.ToGeometryBase(geometry) is T converted)
            {
                m_value = converted;
                return true;
            }
            return false;
        }

        public bool BakeGeometry(RhinoDoc doc, ObjectAttributes att, out Guid obj_guid)
        {
            obj_guid = m_value == null ? Guid.Empty : doc.Objects.Add(m_value, att);
            return obj_guid != Guid.Empty;
        }

        /// <summary>The geometry as a byte array (RhinoCommon's serialized form), as Grasshopper archives it.</summary>
        public override bool Write(GH_IWriter writer)
        {
            if (m_value == null)
                return true;
            using (var stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, m_value);
                writer.SetByteArray("geometry", stream.ToArray());
            }
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            if (!reader.ItemExists("geometry"))
                return true;
            using (var stream = new MemoryStream(reader.GetByteArray("geometry")))
                m_value = (T)new BinaryFormatter().Deserialize(stream);
            return true;
        }
    }

    public partial class GH_Curve : GH_RhinoGeometryGoo<Curve>
    {
        public GH_Curve() { }
        public GH_Curve(Curve curve) : base(curve) { }
        protected override GH_RhinoGeometryGoo<Curve> Create(Curve value) => new GH_Curve(value);
        public override string TypeName => "Curve";
        public override string TypeDescription => "Contains a collection of generic curves";
        public override string ToString() => m_value == null ? "Null Curve" : "Curve";
    }

    public partial class GH_Brep : GH_RhinoGeometryGoo<Brep>
    {
        public GH_Brep() { }
        public GH_Brep(Brep brep) : base(brep) { }
        protected override GH_RhinoGeometryGoo<Brep> Create(Brep value) => new GH_Brep(value);
        public override string TypeName => "Brep";
        public override string TypeDescription => "Contains a collection of Breps (Boundary REPresentations)";
        public override string ToString() => m_value == null ? "Null Brep" : "Brep";
    }

    public partial class GH_Surface : GH_RhinoGeometryGoo<Brep>
    {
        public GH_Surface() { }
        public GH_Surface(Brep brep) : base(brep) { }
        public GH_Surface(Surface surface) : base(surface == null ? null : Brep.CreateFromSurface(surface)) { }
        protected override GH_RhinoGeometryGoo<Brep> Create(Brep value) => new GH_Surface(value);
        public override string TypeName => "Surface";
        public override string TypeDescription => "Contains a collection of generic surfaces";
        public override string ToString() => m_value == null ? "Null Surface" : "Surface";
    }

    public partial class GH_Mesh : GH_RhinoGeometryGoo<Mesh>
    {
        public GH_Mesh() { }
        public GH_Mesh(Mesh mesh) : base(mesh) { }
        protected override GH_RhinoGeometryGoo<Mesh> Create(Mesh value) => new GH_Mesh(value);
        public override string TypeName => "Mesh";
        public override string TypeDescription => "Contains a collection of polygon meshes";
        public override string ToString() => m_value == null ? "Null Mesh" : "Mesh";
    }
}
