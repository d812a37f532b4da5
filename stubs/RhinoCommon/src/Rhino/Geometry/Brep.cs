// Stand-in for RhinoCommon's Rhino.Geometry.Brep and its components. Real topology (vertices, edges, trims,
// loops, faces with shared edges) for breps built from boxes, planar polygons, surfaces and lofts; faces of
// planar polygons lie on plane surfaces spanning the polygon. Volumes and areas come from the render
// mesh. Booleans and other solid operations are a kernel's work: see BrepKernel.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry.Collections;

namespace Rhino.Geometry
{
  public enum BrepLoopType { Unknown = 0, Outer = 1, Inner = 2, Slit = 3, CurveOnSurface = 4, PointOnSurface = 5 }
  public enum BrepSolidOrientation { None = 0, Outward = 1, Inward = -1, Unknown = 2 }

  [Serializable]
  public partial class Brep : GeometryBase
  {
    internal List<BrepVertex> m_vertices = new List<BrepVertex>();
    internal List<BrepEdge> m_edges = new List<BrepEdge>();
    internal List<BrepTrim> m_trims = new List<BrepTrim>();
    internal List<BrepLoop> m_loops = new List<BrepLoop>();
    internal List<BrepFace> m_faces = new List<BrepFace>();
    internal List<Surface> m_surfaces = new List<Surface>();

    public Brep() { }
    public override ObjectType ObjectType => ObjectType.Brep;
    public override bool HasBrepForm => true;
    public BrepFaceList Faces => new BrepFaceList(this);
    public BrepEdgeList Edges => new BrepEdgeList(this);
    public BrepVertexList Vertices => new BrepVertexList(this);
    public BrepTrimList Trims => new BrepTrimList(this);
    public BrepLoopList Loops => new BrepLoopList(this);
    public BrepSurfaceList Surfaces => new BrepSurfaceList(this);
    /// <summary>
    /// Validity here only asks for at least one face and valid surfaces, while RhinoCommon's
    /// IsValid checks the whole topology and geometry, so a brep with mismatched trims or edges can
    /// pass here and fail there.
    /// </summary>
    public override bool IsValid => m_faces.Count > 0 && m_surfaces.All(s => s.IsValid);
    public bool IsSolid => m_faces.Count > 0 && m_edges.Count > 0 && m_edges.All(e => e.m_trims.Count == 2);
    /// <summary>One face whose only loop runs through the four corners of its surface, so its trims are the surface's own edges.</summary>
    public bool IsSurface
    {
      get
      {
        if (m_faces.Count != 1 || m_faces[0].m_loops.Count != 1 || m_vertices.Count != 4) return false;
        var surface = m_faces[0].UnderlyingSurface(); Interval u = surface.Domain(0), v = surface.Domain(1);
        var corners = new[] { surface.PointAt(u.T0, v.T0), surface.PointAt(u.T1, v.T0), surface.PointAt(u.T1, v.T1), surface.PointAt(u.T0, v.T1) };
        return corners.All(c => m_vertices.Any(x => x.Location.DistanceTo(c) <= 1e-6));
      }
    }
    public BrepSolidOrientation SolidOrientation => !IsSolid ? BrepSolidOrientation.None : (SignedVolume() >= 0 ? BrepSolidOrientation.Outward : BrepSolidOrientation.Inward);

    internal override IEnumerable<Point3d> BoundingPoints()
    {
      foreach (var v in m_vertices) yield return v.Location;
      foreach (var e in m_edges) foreach (var p in e.EdgeCurve.SamplePoints(32)) yield return p;
      foreach (var f in m_faces) if (!(f.UnderlyingSurface() is PlaneSurface)) foreach (var p in f.UnderlyingSurface().GridPoints(12)) yield return p;
    }
    internal override bool ApplyTransform(Transform xform)
    {
      foreach (var v in m_vertices) v.Location = xform * v.Location;
      foreach (var e in m_edges) e.EdgeCurve.Transform(xform);
      foreach (var s in m_surfaces) s.Transform(xform);
      return true;
    }
    /// <summary>A copy with its own components, curves and surfaces.</summary>
    internal override void OnDuplicated()
    {
      var src = new { V = m_vertices, E = m_edges, T = m_trims, L = m_loops, F = m_faces, S = m_surfaces };
      m_surfaces = src.S.Select(s => (Surface)s.Duplicate()).ToList();
      m_vertices = src.V.Select(v => new BrepVertex(this, v.VertexIndex, v.Location) { m_edges = new List<int>(v.m_edges) }).ToList();
      m_edges = src.E.Select(e => new BrepEdge(this, e.EdgeIndex, e.EdgeCurve.DuplicateCurve(), e.m_v0, e.m_v1) { m_trims = new List<int>(e.m_trims) }).ToList();
      m_trims = src.T.Select(t => new BrepTrim(this, t.TrimIndex, t.m_edge, t.m_loop, t.m_face, t.m_reversed)).ToList();
      m_loops = src.L.Select(l => new BrepLoop(this, l.LoopIndex, l.m_face, l.LoopType) { m_trims = new List<int>(l.m_trims) }).ToList();
      m_faces = src.F.Select(f => new BrepFace(this, f.FaceIndex, f.m_surface, f.OrientationIsReversed) { m_loops = new List<int>(f.m_loops) }).ToList();
    }
    public Brep DuplicateBrep() => (Brep)Duplicate();

    // ----- building -----
    internal int AddVertex(Point3d location, double tolerance = 1e-8)
    {
      for (int i = 0; i < m_vertices.Count; i++) if (m_vertices[i].Location.DistanceTo(location) <= tolerance) return i;
      m_vertices.Add(new BrepVertex(this, m_vertices.Count, location));
      return m_vertices.Count - 1;
    }
    /// <summary>Edge from the curve, shared with an existing edge between the same vertices through the same middle point.</summary>
    internal int AddEdge(Curve curve, out bool reversed, double tolerance = 1e-8)
    {
      int v0 = AddVertex(curve.PointAtStart, tolerance), v1 = AddVertex(curve.PointAtEnd, tolerance);
      var mid = curve.PointAt(curve.Domain.Mid);
      for (int i = 0; i < m_edges.Count; i++)
      {
        var e = m_edges[i];
        if (e.EdgeCurve.PointAt(e.EdgeCurve.Domain.Mid).DistanceTo(mid) > Math.Max(tolerance, 1e-6)) continue;
        if (e.m_v0 == v0 && e.m_v1 == v1) { reversed = false; return i; }
        if (e.m_v0 == v1 && e.m_v1 == v0) { reversed = true; return i; }
      }
      m_edges.Add(new BrepEdge(this, m_edges.Count, curve.DuplicateCurve(), v0, v1));
      m_vertices[v0].m_edges.Add(m_edges.Count - 1);
      if (v1 != v0) m_vertices[v1].m_edges.Add(m_edges.Count - 1);
      reversed = false;
      return m_edges.Count - 1;
    }
    /// <summary>Adds a face on the surface bounded by loops of curves (first loop outer).</summary>
    internal BrepFace AddFace(Surface surface, bool reversed, IEnumerable<IEnumerable<Curve>> loops)
    {
      m_surfaces.Add(surface);
      var face = new BrepFace(this, m_faces.Count, m_surfaces.Count - 1, reversed);
      m_faces.Add(face);
      bool first = true;
      foreach (var loopCurves in loops)
      {
        var loop = new BrepLoop(this, m_loops.Count, face.FaceIndex, first ? BrepLoopType.Outer : BrepLoopType.Inner);
        m_loops.Add(loop); face.m_loops.Add(loop.LoopIndex); first = false;
        foreach (var c in loopCurves)
        {
          int ei = AddEdge(c, out var rev);
          var trim = new BrepTrim(this, m_trims.Count, ei, loop.LoopIndex, face.FaceIndex, rev);
          m_trims.Add(trim); loop.m_trims.Add(trim.TrimIndex); m_edges[ei].m_trims.Add(trim.TrimIndex);
        }
      }
      return face;
    }
    /// <summary>A planar face bounded by the polygon (and holes); the face normal follows the outer loop's direction.</summary>
    internal BrepFace AddPlanarFace(IList<Point3d> outer, IEnumerable<IList<Point3d>> holes = null)
    {
      var pts = outer.ToList();
      if (pts.Count > 1 && pts[0].DistanceTo(pts[pts.Count - 1]) <= 1e-12) pts.RemoveAt(pts.Count - 1);
      var n = Vector3d.Zero;
      for (int i = 0; i < pts.Count; i++) n += Vector3d.CrossProduct((Vector3d)pts[i], (Vector3d)pts[(i + 1) % pts.Count]);
      var x = pts[1] - pts[0];
      var plane = new Plane(pts[0], x, Vector3d.CrossProduct(n, x));
      var box = new BoundingBox(pts, plane.ToLocal());
      var srf = new PlaneSurface(plane, new Interval(box.Min.X, box.Max.X), new Interval(box.Min.Y, box.Max.Y));
      var loops = new List<IEnumerable<Curve>> { Ring(pts) };
      if (holes != null) foreach (var h in holes) loops.Add(Ring(h));
      return AddFace(srf, false, loops);
    }
    static IEnumerable<Curve> Ring(IList<Point3d> points)
    {
      var pts = points.ToList();
      if (pts.Count > 1 && pts[0].DistanceTo(pts[pts.Count - 1]) <= 1e-12) pts.RemoveAt(pts.Count - 1);
      for (int i = 0; i < pts.Count; i++) yield return new LineCurve(pts[i], pts[(i + 1) % pts.Count]);
    }
    internal void AddFaceCopy(BrepFace face)
    {
      var loops = face.m_loops.Select(li => face.Brep.m_loops[li].m_trims.Select(ti => (Curve)face.Brep.m_trims[ti].DuplicateCurve()).ToList()).ToList();
      AddFace((Surface)face.UnderlyingSurface().Duplicate(), face.OrientationIsReversed, loops);
    }

    // ----- creation -----
    public static Brep CreateFromBox(BoundingBox box) => box.IsValid ? CreateFromBox(box.GetCorners()) : null;
    public static Brep CreateFromBox(Box box) => box.IsValid ? CreateFromBox(box.GetCorners()) : null;
    /// <summary>Six outward faces from eight corners (bottom counter-clockwise, then top).</summary>
    public static Brep CreateFromBox(IEnumerable<Point3d> corners)
    {
      var c = corners.ToArray();
      if (c.Length != 8) return null;
      var b = new Brep();
      int[][] faces = { new[] { 0, 3, 2, 1 }, new[] { 4, 5, 6, 7 }, new[] { 0, 1, 5, 4 }, new[] { 1, 2, 6, 5 }, new[] { 2, 3, 7, 6 }, new[] { 3, 0, 4, 7 } };
      foreach (var f in faces) b.AddPlanarFace(f.Select(i => c[i]).ToList());
      if (b.SignedVolume() < 0) b.Flip();
      return b;
    }
    public static Brep CreateFromSurface(Surface surface)
    {
      if (surface == null) return null;
      var b = new Brep();
      var du = surface.Domain(0); var dv = surface.Domain(1);
      var loop = new List<Curve>();
      if (surface is PlaneSurface ps)
      {
        var p = new[] { ps.PointAt(du.T0, dv.T0), ps.PointAt(du.T1, dv.T0), ps.PointAt(du.T1, dv.T1), ps.PointAt(du.T0, dv.T1) };
        for (int i = 0; i < 4; i++) loop.Add(new LineCurve(p[i], p[(i + 1) % 4]));
      }
      else
      {
        var south = surface.IsoCurve(0, dv.T0); var east = surface.IsoCurve(1, du.T1);
        var north = surface.IsoCurve(0, dv.T1); north.Reverse(); var west = surface.IsoCurve(1, du.T0); west.Reverse();
        foreach (var c in new[] { south, east, north, west }) if (c.GetLength() > RhinoMath.ZeroTolerance) loop.Add(c);
      }
      b.AddFace((Surface)surface.Duplicate(), false, new[] { loop });
      return b;
    }
    /// <summary>
    /// The start and end points, the loft type and the closed flag are ignored here, so the
    /// sections always give one open surface in the order given. RhinoCommon adds the points as
    /// extra ends, shapes the surface by the loft type and, when closed is true, joins the last
    /// section back to the first.
    /// </summary>
    public static Brep[] CreateFromLoft(IEnumerable<Curve> curves, Point3d start, Point3d end, LoftType loftType, bool closed)
    {
      var list = curves?.Where(c => c != null).ToList();
      if (list == null || list.Count < 2) return new Brep[0];
      return new[] { CreateFromSurface(new NurbsSurface(list)) };
    }
    public static Brep[] CreatePlanarBreps(Curve inputLoop, double tolerance) => CreatePlanarBreps(new[] { inputLoop }, tolerance);
    /// <summary>One planar face per closed planar polyline-shaped curve (curved loops are sampled).</summary>
    public static Brep[] CreatePlanarBreps(IEnumerable<Curve> inputLoops, double tolerance)
    {
      var result = new List<Brep>();
      foreach (var c in inputLoops)
      {
        if (c == null || !c.IsClosed || !c.IsPlanar(Math.Max(tolerance, RhinoMath.ZeroTolerance))) continue;
        var pts = c.TryGetPolyline(out var pl) ? pl.ToList() : c.SamplePoints(16);
        var b = new Brep(); b.AddPlanarFace(pts); result.Add(b);
      }
      return result.Count > 0 ? result.ToArray() : null;
    }
    /// <summary>
    /// Here every face of every input goes into one brep whether or not they touch. Edges merge
    /// only where the ends match within AddEdge's default 1e-8 and the midpoints within 1e-6, not
    /// within the given tolerance. RhinoCommon joins along naked edges within the tolerance and
    /// returns one brep for each connected group.
    /// </summary>
    public static Brep[] JoinBreps(IEnumerable<Brep> brepsToJoin, double tolerance)
    {
      var list = brepsToJoin?.Where(b => b != null).ToList();
      if (list == null || list.Count == 0) return null;
      var joined = new Brep();
      foreach (var b in list) foreach (var f in b.m_faces) joined.AddFaceCopy(f);
      return new[] { joined };
    }

    // ----- queries -----
    public Curve[] DuplicateEdgeCurves() => DuplicateEdgeCurves(false);
    public Curve[] DuplicateEdgeCurves(bool nakedOnly) => m_edges.Where(e => !nakedOnly || e.m_trims.Count == 1).Select(e => e.EdgeCurve.DuplicateCurve()).ToArray();
    public Curve[] DuplicateNakedEdgeCurves(bool outer, bool inner)
      => m_edges.Where(e => e.m_trims.Count == 1 && (m_loops[m_trims[e.m_trims[0]].m_loop].LoopType == BrepLoopType.Outer ? outer : inner)).Select(e => e.EdgeCurve.DuplicateCurve()).ToArray();
    internal double SignedVolume()
    {
      double v = 0;
      foreach (var m in Mesh.CreateFromBrep(this, MeshingParameters.Default) ?? new Mesh[0])
        foreach (var f in m.Faces)
          foreach (var (a, b, c) in m.Triangles(f))
            v += (Vector3d)a * Vector3d.CrossProduct((Vector3d)b, (Vector3d)c) / 6.0;
      return v;
    }
    public double GetVolume() => Math.Abs(SignedVolume());
    /// <summary>
    /// Both tolerances are ignored here. The volume is that of the default render mesh, so curved
    /// solids come out approximate, while RhinoCommon integrates to the requested tolerances.
    /// </summary>
    public double GetVolume(double relativeTolerance, double absoluteTolerance) => GetVolume();
    /// <summary>
    /// Here the area is summed over the default render mesh, an approximation for curved faces,
    /// while RhinoCommon integrates over the trimmed surfaces.
    /// </summary>
    public double GetArea()
    {
      double a = 0;
      foreach (var m in Mesh.CreateFromBrep(this, MeshingParameters.Default) ?? new Mesh[0]) a += m.Area();
      return a;
    }
    public void Flip() { foreach (var f in m_faces) f.OrientationIsReversed = !f.OrientationIsReversed; }
  }

  [Serializable]
  public partial class BrepVertex : Point
  {
    internal List<int> m_edges = new List<int>();
    internal BrepVertex(Brep brep, int index, Point3d location) : base(location) { Brep = brep; VertexIndex = index; }
    public Brep Brep { get; }
    public int VertexIndex { get; }
    public int[] EdgeIndices() => m_edges.ToArray();
  }

  [Serializable]
  public partial class BrepEdge : Curve
  {
    internal List<int> m_trims = new List<int>();
    internal int m_v0, m_v1;
    internal BrepEdge(Brep brep, int index, Curve curve, int v0, int v1) { Brep = brep; EdgeIndex = index; EdgeCurve = curve; m_v0 = v0; m_v1 = v1; }
    public Brep Brep { get; }
    public int EdgeIndex { get; }
    public Curve EdgeCurve { get; internal set; }
    public int[] TrimIndices() => m_trims.ToArray();
    public int[] AdjacentFaces() => m_trims.Select(t => Brep.m_trims[t].m_face).ToArray();
    public override Interval Domain => EdgeCurve.Domain;
    public override Point3d PointAt(double t) => EdgeCurve.PointAt(t);
    internal override bool IsPiecewiseLinear => EdgeCurve.IsPiecewiseLinear;
    internal override double[] SpanParameters() => EdgeCurve.SpanParameters();
    internal override List<double> KinkParameters() => EdgeCurve.KinkParameters();
    public override bool TryGetPolyline(out Polyline polyline) => EdgeCurve.TryGetPolyline(out polyline);
    public override GeometryBase Duplicate() => EdgeCurve.DuplicateCurve();
    public override NurbsCurve ToNurbsCurve() => EdgeCurve.ToNurbsCurve();
  }

  [Serializable]
  public partial class BrepTrim : Curve
  {
    internal int m_edge, m_loop, m_face; internal bool m_reversed;
    internal BrepTrim(Brep brep, int index, int edge, int loop, int face, bool reversed) { Brep = brep; TrimIndex = index; m_edge = edge; m_loop = loop; m_face = face; m_reversed = reversed; }
    public Brep Brep { get; }
    public int TrimIndex { get; }
    public BrepEdge Edge => Brep.m_edges[m_edge];
    public BrepLoop Loop => Brep.m_loops[m_loop];
    public BrepFace Face => Brep.m_faces[m_face];
    /// <summary>True when the trim runs against its edge's direction.</summary>
    public bool IsReversed() => m_reversed;
    public override Interval Domain => Edge.Domain;
    /// <summary>
    /// Trims here are 3d curves that follow their edge and are read backwards when reversed: t maps
    /// to T0 + T1 − t, so on a domain [0, 4], t = 1 reads the edge at 3. In RhinoCommon a trim is a
    /// 2d curve in the parameter space of its face's surface.
    /// </summary>
    public override Point3d PointAt(double t) { var d = Edge.Domain; return Edge.PointAt(m_reversed ? d.T0 + d.T1 - t : t); }
    internal override bool IsPiecewiseLinear => Edge.IsPiecewiseLinear;
    internal override double[] SpanParameters() { var d = Edge.Domain; var s = Edge.SpanParameters(); return m_reversed ? s.Select(x => d.T0 + d.T1 - x).Reverse().ToArray() : s; }
    public override GeometryBase Duplicate() { var c = Edge.EdgeCurve.DuplicateCurve(); if (m_reversed) c.Reverse(); return c; }
  }

  [Serializable]
  public partial class BrepLoop
  {
    internal List<int> m_trims = new List<int>();
    internal int m_face;
    internal BrepLoop(Brep brep, int index, int face, BrepLoopType type) { Brep = brep; LoopIndex = index; m_face = face; LoopType = type; }
    public Brep Brep { get; }
    public int LoopIndex { get; }
    public BrepLoopType LoopType { get; }
    public BrepFace Face => Brep.m_faces[m_face];
    public BrepTrimList Trims => new BrepTrimList(Brep, m_trims);
    /// <summary>The loop's trims joined into one 3d curve.</summary>
    public Curve To3dCurve()
    {
      var pieces = m_trims.Select(t => (Curve)Brep.m_trims[t].Duplicate()).ToList();
      var joined = Curve.JoinCurves(pieces, 1e-6, true);
      return joined.Length > 0 ? joined[0] : null;
    }
  }

  [Serializable]
  public partial class BrepFace : Surface
  {
    internal List<int> m_loops = new List<int>();
    internal int m_surface;
    internal BrepFace(Brep brep, int index, int surfaceIndex, bool reversed) { Brep = brep; FaceIndex = index; m_surface = surfaceIndex; OrientationIsReversed = reversed; }
    public Brep Brep { get; }
    public int FaceIndex { get; }
    public bool OrientationIsReversed { get; set; }
    public Surface UnderlyingSurface() => Brep.m_surfaces[m_surface];
    public BrepLoop OuterLoop => m_loops.Count > 0 ? Brep.m_loops[m_loops[0]] : null;
    public BrepLoopList Loops => new BrepLoopList(Brep, m_loops);
    public int[] AdjacentEdges() => m_loops.SelectMany(l => Brep.m_loops[l].m_trims).Select(t => Brep.m_trims[t].m_edge).Distinct().ToArray();
    public int[] AdjacentFaces() => AdjacentEdges().SelectMany(e => Brep.m_edges[e].AdjacentFaces()).Where(f => f != FaceIndex).Distinct().ToArray();
    public override Interval Domain(int direction) => UnderlyingSurface().Domain(direction);
    public override Point3d PointAt(double u, double v) => UnderlyingSurface().PointAt(u, v);
    public override Vector3d NormalAt(double u, double v) { var n = UnderlyingSurface().NormalAt(u, v); return OrientationIsReversed ? -n : n; }
    public override bool ClosestPoint(Point3d testPoint, out double u, out double v) => UnderlyingSurface().ClosestPoint(testPoint, out u, out v);
    public override bool TryGetPlane(out Plane plane, double tolerance)
    {
      if (!UnderlyingSurface().TryGetPlane(out plane, tolerance)) return false;
      if (OrientationIsReversed) plane.Flip();
      return true;
    }
    internal override IEnumerable<Point3d> BoundingPoints()
    {
      foreach (var e in AdjacentEdges()) foreach (var p in Brep.m_edges[e].EdgeCurve.SamplePoints(16)) yield return p;
    }
    /// <summary>
    /// duplicateMeshes is ignored here, while RhinoCommon copies the face's cached meshes when it
    /// is true.
    /// </summary>
    public Brep DuplicateFace(bool duplicateMeshes) { var b = new Brep(); b.AddFaceCopy(this); return b; }
    public override Brep ToBrep() => DuplicateFace(false);
    public override GeometryBase Duplicate() => DuplicateFace(false);
  }
}

namespace Rhino.Geometry.Collections
{
  public partial class BrepFaceList : IEnumerable<BrepFace>
  {
    readonly Brep m_brep; internal BrepFaceList(Brep brep) { m_brep = brep; }
    public int Count => m_brep.m_faces.Count;
    public BrepFace this[int index] => m_brep.m_faces[index];
    public IEnumerator<BrepFace> GetEnumerator() => m_brep.m_faces.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }
  public partial class BrepEdgeList : IEnumerable<BrepEdge>
  {
    readonly Brep m_brep; internal BrepEdgeList(Brep brep) { m_brep = brep; }
    public int Count => m_brep.m_edges.Count;
    public BrepEdge this[int index] => m_brep.m_edges[index];
    public IEnumerator<BrepEdge> GetEnumerator() => m_brep.m_edges.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }
  public partial class BrepVertexList : IEnumerable<BrepVertex>
  {
    readonly Brep m_brep; internal BrepVertexList(Brep brep) { m_brep = brep; }
    public int Count => m_brep.m_vertices.Count;
    public BrepVertex this[int index] => m_brep.m_vertices[index];
    public IEnumerator<BrepVertex> GetEnumerator() => m_brep.m_vertices.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }
  public partial class BrepTrimList : IEnumerable<BrepTrim>
  {
    readonly Brep m_brep; readonly List<int> m_subset;
    internal BrepTrimList(Brep brep, List<int> subset = null) { m_brep = brep; m_subset = subset; }
    public int Count => m_subset?.Count ?? m_brep.m_trims.Count;
    public BrepTrim this[int index] => m_brep.m_trims[m_subset != null ? m_subset[index] : index];
    public IEnumerator<BrepTrim> GetEnumerator() { for (int i = 0; i < Count; i++) yield return this[i]; }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }
  public partial class BrepLoopList : IEnumerable<BrepLoop>
  {
    readonly Brep m_brep; readonly List<int> m_subset;
    internal BrepLoopList(Brep brep, List<int> subset = null) { m_brep = brep; m_subset = subset; }
    public int Count => m_subset?.Count ?? m_brep.m_loops.Count;
    public BrepLoop this[int index] => m_brep.m_loops[m_subset != null ? m_subset[index] : index];
    public IEnumerator<BrepLoop> GetEnumerator() { for (int i = 0; i < Count; i++) yield return this[i]; }
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }
  public partial class BrepSurfaceList : IEnumerable<Surface>
  {
    readonly Brep m_brep; internal BrepSurfaceList(Brep brep) { m_brep = brep; }
    public int Count => m_brep.m_surfaces.Count;
    public Surface this[int index] => m_brep.m_surfaces[index];
    public IEnumerator<Surface> GetEnumerator() => m_brep.m_surfaces.GetEnumerator();
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
