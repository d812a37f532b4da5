// Stand-in for RhinoCommon's Rhino.Geometry.Mesh and MeshingParameters. Meshing a brep is plain: planar faces
// are triangulated from their outer loop (holes are not cut), curved faces get a grid over their domain.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
  [Serializable]
  public partial struct MeshFace
  {
    public MeshFace(int a, int b, int c) : this(a, b, c, c) { }
    public MeshFace(int a, int b, int c, int d) { A = a; B = b; C = c; D = d; }
    public int A { get; set; }
    public int B { get; set; }
    public int C { get; set; }
    public int D { get; set; }
    public bool IsTriangle => C == D;
    public bool IsQuad => C != D;
    public bool IsValid() => A >= 0 && B >= 0 && C >= 0 && D >= 0 && A != B && B != C && A != C;
    public MeshFace Flip() => IsTriangle ? new MeshFace(A, C, B) : new MeshFace(A, D, C, B);
  }

  public partial class MeshingParameters
  {
    public MeshingParameters() { }
    public MeshingParameters(double density) { RelativeTolerance = density; }
    public MeshingParameters(double density, double minimumEdgeLength) { RelativeTolerance = density; MinimumEdgeLength = minimumEdgeLength; }
    /// <summary>
    /// In this stub Default and Smooth are identical and Minimal only sets SimplePlanes, and
    /// CreateFromBrep reads none of these settings. In RhinoCommon these are distinct presets that
    /// change the mesh produced.
    /// </summary>
    public static MeshingParameters Default => new MeshingParameters();
    public static MeshingParameters Minimal => new MeshingParameters { SimplePlanes = true };
    public static MeshingParameters Smooth => new MeshingParameters();
    public bool SimplePlanes { get; set; }
    public double RelativeTolerance { get; set; }
    public double MinimumEdgeLength { get; set; } = 0.0001;
    public double Tolerance { get; set; }
  }

  [Serializable]
  public partial class Mesh : GeometryBase
  {
    internal List<Point3f> m_vertices = new List<Point3f>();
    internal List<MeshFace> m_faces = new List<MeshFace>();
    public Mesh() { }
    public override ObjectType ObjectType => ObjectType.Mesh;
    public MeshVertexList Vertices => new MeshVertexList(this);
    public MeshFaceList Faces => new MeshFaceList(this);
    /// <summary>
    /// Here a mesh is invalid only when a face index reaches past the vertex count, so negative or
    /// repeated corner indices still pass. RhinoCommon also checks each face.
    /// </summary>
    public override bool IsValid => m_vertices.Count > 0 && m_faces.Count > 0 && m_faces.All(f => Math.Max(Math.Max(f.A, f.B), Math.Max(f.C, f.D)) < m_vertices.Count);
    public bool IsClosed
    {
      get
      {
        var edges = new Dictionary<(int, int), int>();
        foreach (var f in m_faces)
        {
          var idx = f.IsTriangle ? new[] { f.A, f.B, f.C } : new[] { f.A, f.B, f.C, f.D };
          for (int i = 0; i < idx.Length; i++)
          {
            int a = idx[i], b = idx[(i + 1) % idx.Length]; var k = a < b ? (a, b) : (b, a);
            edges[k] = edges.TryGetValue(k, out var c) ? c + 1 : 1;
          }
        }
        // Edges are matched by vertex index, not by position, so separate vertices at the same
        // location leave edges unmatched. A brep meshed by CreateFromBrep and appended has its own
        // vertices on every face, so it never reports closed here, unlike RhinoCommon, whose
        // topology joins vertices at the same location.
        return edges.Count > 0 && edges.Values.All(c => c == 2);
      }
    }
    internal override IEnumerable<Point3d> BoundingPoints() => m_vertices.Select(v => (Point3d)v);
    internal override bool ApplyTransform(Transform xform) { for (int i = 0; i < m_vertices.Count; i++) { var p = m_vertices[i]; p.Transform(xform); m_vertices[i] = p; } return true; }
    internal override void OnDuplicated() { m_vertices = new List<Point3f>(m_vertices); m_faces = new List<MeshFace>(m_faces); }
    public Mesh DuplicateMesh() => (Mesh)Duplicate();
    public void Append(Mesh other)
    {
      if (other == null) return;
      int offset = m_vertices.Count;
      m_vertices.AddRange(other.m_vertices);
      m_faces.AddRange(other.m_faces.Select(f => new MeshFace(f.A + offset, f.B + offset, f.C + offset, f.D + offset)));
    }
    public void Append(IEnumerable<Mesh> meshes) { foreach (var m in meshes) Append(m); }
    /// <summary>
    /// This does nothing, whereas RhinoCommon's Compact removes unused vertices and bad faces.
    /// </summary>
    public bool Compact() => true;
    /// <summary>
    /// Only faceOrientation has any effect, because this stub keeps no normals.
    /// </summary>
    public void Flip(bool vertexNormals, bool faceNormals, bool faceOrientation) { if (faceOrientation) m_faces = m_faces.Select(f => f.Flip()).ToList(); }

    internal IEnumerable<(Point3d, Point3d, Point3d)> Triangles(MeshFace f)
    {
      yield return (m_vertices[f.A], m_vertices[f.B], m_vertices[f.C]);
      if (f.IsQuad) yield return (m_vertices[f.A], m_vertices[f.C], m_vertices[f.D]);
    }
    internal double Area() => m_faces.SelectMany(Triangles).Sum(t => 0.5 * Vector3d.CrossProduct(t.Item2 - t.Item1, t.Item3 - t.Item1).Length);
    public double Volume()
    {
      double v = 0;
      foreach (var t in m_faces.SelectMany(Triangles)) v += (Vector3d)t.Item1 * Vector3d.CrossProduct((Vector3d)t.Item2, (Vector3d)t.Item3) / 6.0;
      return Math.Abs(v);
    }

    public static Mesh CreateFromBox(BoundingBox box, int xCount, int yCount, int zCount) => CreateFromBox(new Box(box), xCount, yCount, zCount);
    /// <summary>
    /// xCount, yCount and zCount are ignored: each side comes from one brep face, not divided into
    /// that many faces as in RhinoCommon.
    /// </summary>
    public static Mesh CreateFromBox(Box box, int xCount, int yCount, int zCount)
    {
      var b = Brep.CreateFromBox(box); if (b == null) return null;
      var m = new Mesh(); m.Append(CreateFromBrep(b, MeshingParameters.Default)); return m;
    }
    public static Mesh[] CreateFromBrep(Brep brep) => CreateFromBrep(brep, MeshingParameters.Default);
    /// <summary>One mesh per face.</summary>
    public static Mesh[] CreateFromBrep(Brep brep, MeshingParameters meshingParameters)
    {
      if (brep == null || brep.m_faces.Count == 0) return null;
      return brep.m_faces.Select(MeshFaceOf).Where(m => m != null).ToArray();
    }
    static Mesh MeshFaceOf(BrepFace face)
    {
      var mesh = new Mesh();
      var srf = face.UnderlyingSurface();
      if (srf is PlaneSurface ps && face.OuterLoop != null)
      {
        var loop = new List<Point3d>();
        foreach (var ti in face.OuterLoop.m_trims)
        {
          var trim = face.Brep.m_trims[ti];
          var pts = trim.SamplePoints(16); pts.RemoveAt(pts.Count - 1);
          loop.AddRange(pts);
        }
        var plane = ps.Plane;
        var uv = loop.Select(p => { plane.ClosestParameter(p, out var s, out var t); return new Point2d(s, t); }).ToList();
        foreach (var p in loop) mesh.m_vertices.Add((Point3f)p);
        foreach (var (a, b, c) in EarClip(uv)) mesh.m_faces.Add(new MeshFace(a, b, c));
      }
      else
      {
        const int n = 12; var du = srf.Domain(0); var dv = srf.Domain(1);
        for (int i = 0; i <= n; i++) for (int j = 0; j <= n; j++) mesh.m_vertices.Add((Point3f)srf.PointAt(du.ParameterAt((double)i / n), dv.ParameterAt((double)j / n)));
        for (int i = 0; i < n; i++) for (int j = 0; j < n; j++)
          {
            int a = i * (n + 1) + j;
            mesh.m_faces.Add(new MeshFace(a, a + n + 1, a + n + 2, a + 1));
          }
      }
      if (face.OrientationIsReversed) mesh.m_faces = mesh.m_faces.Select(f => f.Flip()).ToList();
      return mesh.m_faces.Count > 0 ? mesh : null;
    }
    /// <summary>Ear-clipping of a simple polygon given counter-clockwise in its plane.</summary>
    static IEnumerable<(int, int, int)> EarClip(List<Point2d> poly)
    {
      var idx = Enumerable.Range(0, poly.Count).ToList();
      double area = 0; for (int i = 0; i < poly.Count; i++) { var p = poly[i]; var q = poly[(i + 1) % poly.Count]; area += p.X * q.Y - q.X * p.Y; }
      if (area < 0) idx.Reverse();
      double Cross(Point2d o, Point2d a, Point2d b) => (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);
      int guard = 0;
      while (idx.Count > 3 && guard++ < 10000)
      {
        bool clipped = false;
        for (int i = 0; i < idx.Count; i++)
        {
          int ia = idx[(i + idx.Count - 1) % idx.Count], ib = idx[i], ic = idx[(i + 1) % idx.Count];
          var a = poly[ia]; var b = poly[ib]; var c = poly[ic];
          if (Cross(a, b, c) <= 0) continue;
          bool inside = false;
          foreach (var k in idx)
          {
            if (k == ia || k == ib || k == ic) continue;
            var p = poly[k];
            if (Cross(a, b, p) >= 0 && Cross(b, c, p) >= 0 && Cross(c, a, p) >= 0) { inside = true; break; }
          }
          if (inside) continue;
          yield return area < 0 ? (ic, ib, ia) : (ia, ib, ic);
          idx.RemoveAt(i); clipped = true; break;
        }
        if (!clipped) break;
      }
      if (idx.Count == 3) yield return area < 0 ? (idx[2], idx[1], idx[0]) : (idx[0], idx[1], idx[2]);
    }
  }
}

namespace Rhino.Geometry.Collections
{
  public partial class MeshVertexList : IEnumerable<Point3f>
  {
    readonly Mesh m_mesh; internal MeshVertexList(Mesh mesh) { m_mesh = mesh; }
    public int Count => m_mesh.m_vertices.Count;
    public Point3f this[int index] { get => m_mesh.m_vertices[index]; set => m_mesh.m_vertices[index] = value; }
    public int Add(float x, float y, float z) { m_mesh.m_vertices.Add(new Point3f(x, y, z)); return Count - 1; }
    public int Add(double x, double y, double z) => Add((float)x, (float)y, (float)z);
    public int Add(Point3d vertex) => Add(vertex.X, vertex.Y, vertex.Z);
    public int Add(Point3f vertex) { m_mesh.m_vertices.Add(vertex); return Count - 1; }
    public void Clear() => m_mesh.m_vertices.Clear();
    public IEnumerator<Point3f> GetEnumerator() => m_mesh.m_vertices.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }
  public partial class MeshFaceList : IEnumerable<MeshFace>
  {
    readonly Mesh m_mesh; internal MeshFaceList(Mesh mesh) { m_mesh = mesh; }
    public int Count => m_mesh.m_faces.Count;
    public MeshFace this[int index] { get => m_mesh.m_faces[index]; set => m_mesh.m_faces[index] = value; }
    public int AddFace(int a, int b, int c) => AddFace(new MeshFace(a, b, c));
    public int AddFace(int a, int b, int c, int d) => AddFace(new MeshFace(a, b, c, d));
    public int AddFace(MeshFace face) { m_mesh.m_faces.Add(face); return Count - 1; }
    public void Clear() => m_mesh.m_faces.Clear();
    public IEnumerator<MeshFace> GetEnumerator() => m_mesh.m_faces.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
