// Stand-in for RhinoCommon geometry members the Acapulco plug-in calls: trimming a curve by a length, sub-curve
// lengths, perpendicular frames, surface frames and sizes, spheres, curve/plane and curve/sphere intersections
// (found from dense samples, then refined by bisection), NURBS control-point and knot lists, and the mesh
// normal lists. Meshing a surface samples it on a grid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.Geometry.Collections;
using Rhino.Geometry.Intersect;

namespace Rhino.Geometry
{
  public partial class Curve
  {
    /// <summary>The curve with the given length taken off one end (or both); null when nothing would be left.</summary>
    public Curve Trim(CurveEnd side, double length)
    {
      double total = GetLength();
      var d = Domain; double t0 = d.T0, t1 = d.T1;
      if ((side == CurveEnd.Start || side == CurveEnd.Both) && !LengthParameter(length, out t0)) return null;
      if ((side == CurveEnd.End || side == CurveEnd.Both) && !LengthParameter(total - length, out t1)) return null;
      return Trim(t0, t1);
    }

    /// <summary>Length of the part of the curve over a sub-domain.</summary>
    public double GetLength(Interval subdomain)
    {
      var part = Trim(Math.Max(subdomain.Min, Domain.T0), Math.Min(subdomain.Max, Domain.T1));
      return part?.GetLength() ?? 0;
    }

    /// <summary>The plane at the curve point whose normal is the tangent there.</summary>
    public bool PerpendicularFrameAt(double t, out Plane plane)
    {
      plane = new Plane(PointAt(t), TangentAt(t));
      return plane.IsValid;
    }
  }

  public partial class Surface
  {
    /// <summary>Width and height of the surface as lengths of its middle iso-curves.</summary>
    public bool GetSurfaceSize(out double width, out double height)
    {
      var du = Domain(0); var dv = Domain(1);
      width = IsoCurve(0, dv.Mid)?.GetLength() ?? 0;
      height = IsoCurve(1, du.Mid)?.GetLength() ?? 0;
      return width > 0 && height > 0;
    }

    /// <summary>The frame at (u, v): x along the u direction, z the surface normal.</summary>
    public bool FrameAt(double u, double v, out Plane frame)
    {
      var du = Domain(0); double h = Math.Max(Math.Abs(du.Length) * 1e-6, 1e-12);
      double u0 = Math.Max(du.Min, u - h), u1 = Math.Min(du.Max, u + h);
      var x = PointAt(u1, v) - PointAt(u0, v);
      var n = NormalAt(u, v);
      frame = new Plane(PointAt(u, v), x, Vector3d.CrossProduct(n, x));
      return frame.IsValid;
    }
  }

  public partial struct Transform
  {
    /// <summary>True if all values are 0, except for M33 which is 1.</summary>
    public bool IsZeroTransformation
    {
      get
      {
        for (int r = 0; r < 4; r++)
          for (int c = 0; c < 4; c++)
            if (this[r, c] != (r == 3 && c == 3 ? 1 : 0)) return false;
        return true;
      }
    }
  }

  public partial struct Sphere
  {
    public Sphere(Point3d center, double radius) { Center = center; Radius = radius; }
    public Point3d Center { get; set; }
    public double Radius { get; set; }
    public bool IsValid => Center.IsValid && Radius > 0;
    public Brep ToBrep() => Brep.CreateFromSphere(this);
  }

  /// <summary>A sphere as a surface: u is longitude (0 to 2 pi), v latitude (-pi/2 to pi/2).</summary>
  [Serializable]
  public partial class SphereSurface : Surface
  {
    Sphere m_sphere;
    internal SphereSurface(Sphere sphere) { m_sphere = sphere; }
    public Sphere Sphere => m_sphere;
    public override Interval Domain(int direction) => direction == 0 ? new Interval(0, 2 * Math.PI) : new Interval(-Math.PI / 2, Math.PI / 2);
    public override bool IsValid => m_sphere.IsValid;
    public override bool IsClosed(int direction) => direction == 0;
    public override Point3d PointAt(double u, double v)
      => m_sphere.Center + m_sphere.Radius * new Vector3d(Math.Cos(u) * Math.Cos(v), Math.Sin(u) * Math.Cos(v), Math.Sin(v));
    internal override bool ApplyTransform(Transform xform)
    {
      var c = xform * m_sphere.Center; var r = (xform * (m_sphere.Center + new Vector3d(m_sphere.Radius, 0, 0))).DistanceTo(c);
      m_sphere = new Sphere(c, r);
      return true;
    }
  }

  public partial class Brep
  {
    public static Brep CreateFromSphere(Sphere sphere) => sphere.IsValid ? CreateFromSurface(new SphereSurface(sphere)) : null;
  }

  public partial class NurbsCurve
  {
    /// <summary>An empty curve of the given order: pointCount control points and pointCount + order - 2 knots.</summary>
    public NurbsCurve(int dimension, bool rational, int order, int pointCount)
      : this(order - 1, new Point3d[pointCount], Enumerable.Repeat(1.0, pointCount).ToList(), UniformKnots(order - 1, pointCount))
    {
      Dimension = dimension;
    }
    public NurbsCurvePointList Points => new NurbsCurvePointList(this);
    public NurbsCurveKnotList Knots => new NurbsCurveKnotList(this);
    internal Point3d[] ControlPoints => m_cv;
    internal double[] KnotValues => m_knots;
  }

  public partial class NurbsSurface
  {
    int m_degreeU, m_degreeV; Point3d[,] m_grid; double[] m_knotsU, m_knotsV;

    /// <summary>
    /// An empty surface of the given orders and control-point counts. Here it is drawn as the ruled surface
    /// through its rows of control points (each row a NURBS curve in u), rebuilt when points or knots change.
    /// </summary>
    public static NurbsSurface Create(int dimension, bool isRational, int orderU, int orderV, int controlPointCountU, int controlPointCountV)
    {
      if (orderU < 2 || orderV < 2 || controlPointCountU < orderU || controlPointCountV < orderV) return null;
      var s = new NurbsSurface(new Curve[0])
      {
        m_degreeU = orderU - 1, m_degreeV = orderV - 1, m_grid = new Point3d[controlPointCountU, controlPointCountV],
        m_knotsU = UniformKnots(orderU - 1, controlPointCountU), m_knotsV = UniformKnots(orderV - 1, controlPointCountV),
      };
      s.RebuildSections();
      return s;
    }
    static double[] UniformKnots(int degree, int count)
    {
      var k = new double[count + degree - 1];
      for (int i = 0; i < k.Length; i++) k[i] = Math.Max(0, Math.Min(i - degree + 1, count - degree));
      return k;
    }
    internal void RebuildSections()
    {
      int nu = m_grid.GetLength(0), nv = m_grid.GetLength(1);
      m_sections = Enumerable.Range(0, nv)
        .Select(j => (Curve)new NurbsCurve(m_degreeU, Enumerable.Range(0, nu).Select(i => m_grid[i, j]).ToList(), Enumerable.Repeat(1.0, nu).ToList(), m_knotsU))
        .ToList();
    }
    internal Point3d[,] Grid => m_grid;
    public NurbsSurfacePointList Points => new NurbsSurfacePointList(this);
    public NurbsSurfaceKnotList KnotsU => new NurbsSurfaceKnotList(this, 0);
    public NurbsSurfaceKnotList KnotsV => new NurbsSurfaceKnotList(this, 1);
    internal double[] KnotArray(int direction) => direction == 0 ? m_knotsU : m_knotsV;
  }

  public partial class Mesh
  {
    /// <summary>The surface sampled on a 16 by 16 grid of quads.</summary>
    public static Mesh CreateFromSurface(Surface surface) => CreateFromSurface(surface, MeshingParameters.Default);
    public static Mesh CreateFromSurface(Surface surface, MeshingParameters meshingParameters)
    {
      if (surface == null || !surface.IsValid) return null;
      const int n = 16;
      var mesh = new Mesh();
      var du = surface.Domain(0); var dv = surface.Domain(1);
      for (int i = 0; i <= n; i++)
        for (int j = 0; j <= n; j++) mesh.Vertices.Add(surface.PointAt(du.ParameterAt((double)i / n), dv.ParameterAt((double)j / n)));
      for (int i = 0; i < n; i++)
        for (int j = 0; j < n; j++) mesh.Faces.AddFace(i * (n + 1) + j, (i + 1) * (n + 1) + j, (i + 1) * (n + 1) + j + 1, i * (n + 1) + j + 1);
      return mesh;
    }
    public MeshFaceNormalList FaceNormals => new MeshFaceNormalList(this);
    public MeshVertexNormalList Normals => new MeshVertexNormalList(this);
  }
}

namespace Rhino.Geometry.Collections
{
  public partial class NurbsCurvePointList
  {
    readonly NurbsCurve m_curve;
    internal NurbsCurvePointList(NurbsCurve curve) { m_curve = curve; }
    public int Count => m_curve.ControlPoints.Length;
    public bool SetPoint(int index, Point3d point) => m_curve.SetControlPoint(index, point);
  }

  public partial class NurbsCurveKnotList
  {
    readonly NurbsCurve m_curve;
    internal NurbsCurveKnotList(NurbsCurve curve) { m_curve = curve; }
    public int Count => m_curve.KnotValues.Length;
    public double this[int index] { get => m_curve.KnotValues[index]; set => m_curve.KnotValues[index] = value; }
  }

  public partial class NurbsSurfacePointList
  {
    readonly NurbsSurface m_surface;
    internal NurbsSurfacePointList(NurbsSurface surface) { m_surface = surface; }
    public int CountU => m_surface.Grid.GetLength(0);
    public int CountV => m_surface.Grid.GetLength(1);
    public bool SetPoint(int u, int v, Point3d point) { m_surface.Grid[u, v] = point; m_surface.RebuildSections(); return true; }
  }

  public partial class NurbsSurfaceKnotList
  {
    readonly NurbsSurface m_surface; readonly int m_direction;
    internal NurbsSurfaceKnotList(NurbsSurface surface, int direction) { m_surface = surface; m_direction = direction; }
    public int Count => m_surface.KnotArray(m_direction).Length;
    public double this[int index]
    {
      get => m_surface.KnotArray(m_direction)[index];
      set { m_surface.KnotArray(m_direction)[index] = value; m_surface.RebuildSections(); }
    }
  }

  /// <summary>Face normals are worked out from the vertices when asked for; computing them always succeeds.</summary>
  public partial class MeshFaceNormalList
  {
    internal MeshFaceNormalList(Mesh mesh) { }
    public bool ComputeFaceNormals() => true;
  }

  public partial class MeshVertexNormalList
  {
    internal MeshVertexNormalList(Mesh mesh) { }
    public bool ComputeNormals() => true;
  }
}

namespace Rhino.Geometry.Intersect
{
  public enum IntersectionEventType { Point = 1, Overlap = 2 }

  /// <summary>One crossing of a curve with another object, at curve parameter ParameterA.</summary>
  public partial class IntersectionEvent
  {
    internal IntersectionEvent(double t, Point3d point) { ParameterA = t; PointA = point; PointB = point; }
    public bool IsPoint => true;
    public double ParameterA { get; }
    public Point3d PointA { get; }
    public Point3d PointB { get; }
  }

  public partial class CurveIntersections : IEnumerable<IntersectionEvent>
  {
    readonly List<IntersectionEvent> m_events;
    internal CurveIntersections(List<IntersectionEvent> events) { m_events = events; }
    public int Count => m_events.Count;
    public IntersectionEvent this[int index] => m_events[index];
    public IEnumerator<IntersectionEvent> GetEnumerator() => m_events.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public static partial class Intersection
  {
    /// <summary>Parameters where f changes sign (or is within tolerance) along the curve, refined by bisection.</summary>
    static List<double> CurveRoots(Curve curve, Func<Point3d, double> f, double tolerance)
    {
      var ts = curve.SampleParameters(128).ToList();
      var roots = new List<double>();
      for (int i = 0; i < ts.Count; i++)
      {
        double fi = f(curve.PointAt(ts[i]));
        if (Math.Abs(fi) <= tolerance) { if (roots.Count == 0 || curve.PointAt(roots[roots.Count - 1]).DistanceTo(curve.PointAt(ts[i])) > tolerance) roots.Add(ts[i]); continue; }
        if (i == 0) continue;
        double fa = f(curve.PointAt(ts[i - 1]));
        if (Math.Abs(fa) <= tolerance || Math.Sign(fa) == Math.Sign(fi)) continue;
        double a = ts[i - 1], b = ts[i];
        for (int k = 0; k < 60; k++)
        {
          double m = (a + b) / 2, fm = f(curve.PointAt(m));
          if (Math.Sign(fm) == Math.Sign(fa)) { a = m; fa = fm; } else b = m;
        }
        roots.Add((a + b) / 2);
      }
      return roots;
    }

    /// <summary>Points where the curve crosses the plane; null when there are none.</summary>
    public static CurveIntersections CurvePlane(Curve curve, Plane plane, double tolerance)
    {
      var roots = CurveRoots(curve, p => plane.DistanceTo(p), Math.Max(tolerance, RhinoMath.ZeroTolerance));
      return roots.Count == 0 ? null : new CurveIntersections(roots.Select(t => new IntersectionEvent(t, curve.PointAt(t))).ToList());
    }

    /// <summary>Curve parameters where the curve crosses the brep; spheres exactly, planar faces as CurveBrep finds them.</summary>
    public static bool CurveBrep(Curve curve, Brep brep, double tolerance, double angleTolerance, out double[] t)
    {
      var roots = new List<double>();
      tolerance = Math.Max(tolerance, RhinoMath.ZeroTolerance);
      foreach (var face in brep.Faces)
      {
        if (face.UnderlyingSurface() is SphereSurface ss)
          roots.AddRange(CurveRoots(curve, p => p.DistanceTo(ss.Sphere.Center) - ss.Sphere.Radius, tolerance));
      }
      if (CurveBrep(curve, brep, tolerance, out _, out Point3d[] points))
        foreach (var p in points) if (curve.ClosestPoint(p, out double tp)) roots.Add(tp);
      t = roots.Distinct().OrderBy(x => x).ToArray();
      return true;
    }

    public static bool CurveBrep(Curve curve, Brep brep, double tolerance, out Curve[] overlapCurves, out Point3d[] intersectionPoints, out double[] curveParameters)
    {
      overlapCurves = new Curve[0];
      var ok = CurveBrep(curve, brep, tolerance, 0, out curveParameters);
      intersectionPoints = curveParameters.Select(curve.PointAt).ToArray();
      return ok;
    }
  }
}
