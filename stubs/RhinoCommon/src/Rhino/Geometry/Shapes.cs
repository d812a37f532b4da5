// Stand-in for RhinoCommon's Rhino.Geometry.Rectangle3d, Circle, Arc and Box: real planar and box math.
using System;
using System.Collections.Generic;

namespace Rhino.Geometry
{
  [Serializable]
  public partial struct Rectangle3d
  {
    Plane m_plane; Interval m_x, m_y;
    public Rectangle3d(Plane plane, double width, double height) : this(plane, new Interval(0, width), new Interval(0, height)) { }
    public Rectangle3d(Plane plane, Interval width, Interval height) { m_plane = plane; m_x = width; m_y = height; }
    public Rectangle3d(Plane plane, Point3d cornerA, Point3d cornerB)
    {
      m_plane = plane;
      plane.ClosestParameter(cornerA, out var s0, out var t0);
      plane.ClosestParameter(cornerB, out var s1, out var t1);
      m_x = new Interval(s0, s1); m_y = new Interval(t0, t1);
    }
    public static Rectangle3d Unset => new Rectangle3d(Plane.Unset, Interval.Unset, Interval.Unset);
    public Plane Plane { get => m_plane; set => m_plane = value; }
    public Interval X { get => m_x; set => m_x = value; }
    public Interval Y { get => m_y; set => m_y = value; }
    public double Width => Math.Abs(m_x.Length);
    public double Height => Math.Abs(m_y.Length);
    public double Area => Width * Height;
    public double Circumference => 2 * (Width + Height);
    public bool IsValid => m_plane.IsValid && m_x.IsValid && m_y.IsValid && m_x.Length != 0 && m_y.Length != 0;
    public Point3d Center => m_plane.PointAt(m_x.Mid, m_y.Mid);
    public BoundingBox BoundingBox => new BoundingBox(new[] { Corner(0), Corner(1), Corner(2), Corner(3) });
    /// <summary>Corners counter-clockwise: (x0,y0), (x1,y0), (x1,y1), (x0,y1).</summary>
    public Point3d Corner(int index)
    {
      switch (index)
      {
        case 0: return m_plane.PointAt(m_x.T0, m_y.T0);
        case 1: return m_plane.PointAt(m_x.T1, m_y.T0);
        case 2: return m_plane.PointAt(m_x.T1, m_y.T1);
        case 3: return m_plane.PointAt(m_x.T0, m_y.T1);
        default: return Point3d.Unset;
      }
    }
    public Point3d PointAt(double x, double y) => m_plane.PointAt(m_x.ParameterAt(x), m_y.ParameterAt(y));
    public bool Contains(Point3d pt) { m_plane.ClosestParameter(pt, out var s, out var t); return m_x.IncludesParameter(s) && m_y.IncludesParameter(t); }
    public bool Transform(Transform xform)
    {
      var c0 = xform * Corner(0); var c1 = xform * Corner(1); var c3 = xform * Corner(3);
      var p = new Plane(c0, c1 - c0, c3 - c0);
      if (!p.IsValid) return false;
      m_plane = p; m_x = new Interval(0, c0.DistanceTo(c1)); m_y = new Interval(0, c0.DistanceTo(c3));
      return true;
    }
    public Polyline ToPolyline() => new Polyline(new[] { Corner(0), Corner(1), Corner(2), Corner(3), Corner(0) });
    public NurbsCurve ToNurbsCurve() => ToPolyline().ToNurbsCurve();

    /// <summary>
    /// Fits a rectangle to a closed polyline of four corners. deviation is the largest distance of
    /// a polyline point from the rectangle, angleDeviation the largest corner angle error (radians).
    /// </summary>
    public static Rectangle3d CreateFromPolyline(IEnumerable<Point3d> polyline, out double deviation, out double angleDeviation)
    {
      deviation = 0; angleDeviation = 0;
      var pts = new List<Point3d>(polyline);
      if (pts.Count == 5 && pts[0].DistanceTo(pts[4]) <= RhinoMath.ZeroTolerance) pts.RemoveAt(4);
      if (pts.Count != 4) { deviation = double.MaxValue; angleDeviation = double.MaxValue; return Unset; }
      var plane = new Plane(pts[0], pts[1], pts[3]);
      if (!plane.IsValid) { deviation = double.MaxValue; angleDeviation = double.MaxValue; return Unset; }
      var rect = new Rectangle3d(plane, pts[0], pts[2]);
      for (int i = 0; i < 4; i++)
      {
        deviation = Math.Max(deviation, pts[i].DistanceTo(rect.Corner(i)));
        var a = pts[(i + 3) % 4] - pts[i]; var b = pts[(i + 1) % 4] - pts[i];
        double ang = Vector3d.VectorAngle(a, b);
        if (!RhinoMath.IsValidDouble(ang)) { angleDeviation = double.MaxValue; continue; }
        angleDeviation = Math.Max(angleDeviation, Math.Abs(ang - Math.PI / 2));
      }
      return rect;
    }
  }

  [Serializable]
  public partial struct Circle
  {
    Plane m_plane; double m_radius;
    public Circle(double radius) : this(Plane.WorldXY, radius) { }
    public Circle(Plane plane, double radius) { m_plane = plane; m_radius = radius; }
    public Circle(Point3d center, double radius) { m_plane = Plane.WorldXY; m_plane.Origin = center; m_radius = radius; }
    public Circle(Plane plane, Point3d center, double radius) { m_plane = plane; m_plane.Origin = center; m_radius = radius; }
    public static Circle Unset => new Circle(Plane.Unset, RhinoMath.UnsetValue);
    public Plane Plane { get => m_plane; set => m_plane = value; }
    public double Radius { get => m_radius; set => m_radius = value; }
    public double Diameter { get => 2 * m_radius; set => m_radius = value / 2; }
    public Point3d Center { get => m_plane.Origin; set => m_plane.Origin = value; }
    public Vector3d Normal => m_plane.ZAxis;
    public double Circumference { get => 2 * Math.PI * Math.Abs(m_radius); set => m_radius = value / (2 * Math.PI); }
    public bool IsValid => m_plane.IsValid && RhinoMath.IsValidDouble(m_radius) && m_radius > 0;
    /// <summary>
    /// The box is taken from 64 sampled points, so for a tilted plane it can fall slightly inside
    /// the circle; RhinoCommon computes the exact bounding box of the circle.
    /// </summary>
    public BoundingBox BoundingBox { get { var pts = new List<Point3d>(); for (int i = 0; i < 64; i++) pts.Add(PointAt(i * Math.PI / 32)); return new BoundingBox(pts); } }
    public Point3d PointAt(double t) => m_plane.PointAt(m_radius * Math.Cos(t), m_radius * Math.Sin(t));
    public Vector3d TangentAt(double t) { var v = -Math.Sin(t) * m_plane.XAxis + Math.Cos(t) * m_plane.YAxis; v.Unitize(); return v; }
    public bool ClosestParameter(Point3d testPoint, out double t)
    {
      m_plane.ClosestParameter(testPoint, out var s, out var u);
      t = Math.Atan2(u, s); if (t < 0) t += 2 * Math.PI;
      return IsValid && (s != 0 || u != 0);
    }
    public Point3d ClosestPoint(Point3d testPoint) { ClosestParameter(testPoint, out var t); return PointAt(t); }
    public bool Transform(Transform xform)
    {
      var c = xform * Center; var px = xform * PointAt(0);
      var p = m_plane; if (!p.Transform(xform)) return false;
      m_plane = p; m_radius = c.DistanceTo(px);
      return true;
    }
    public NurbsCurve ToNurbsCurve() => new Arc(this, new Interval(0, 2 * Math.PI)).ToNurbsCurve();
  }

  [Serializable]
  public partial struct Arc
  {
    Plane m_plane; double m_radius; Interval m_angle;
    public Arc(Plane plane, double radius, double angleRadians) : this(new Circle(plane, radius), new Interval(0, angleRadians)) { }
    public Arc(Circle circle, double angleRadians) : this(circle, new Interval(0, angleRadians)) { }
    public Arc(Circle circle, Interval angleIntervalRadians) { m_plane = circle.Plane; m_radius = circle.Radius; m_angle = angleIntervalRadians; }
    public Arc(Plane plane, Point3d center, double radius, double angleRadians) : this(new Circle(plane, center, radius), angleRadians) { }
    /// <summary>Arc through three points.</summary>
    public Arc(Point3d startPoint, Point3d pointOnInterior, Point3d endPoint)
    {
      this = default(Arc);
      var a = startPoint; var b = pointOnInterior; var c = endPoint;
      var ab = b - a; var ac = c - a; var n = Vector3d.CrossProduct(ab, ac);
      double n2 = n.SquareLength;
      if (n2 <= 0) { this = Unset; return; }
      var center = a + (Vector3d.CrossProduct(n, ab) * ac.SquareLength + Vector3d.CrossProduct(ac, n) * ab.SquareLength) / (2 * n2);
      var plane = new Plane(center, a - center, b - center);
      var circle = new Circle(plane, center.DistanceTo(a));
      circle.ClosestParameter(c, out var tc);
      circle.ClosestParameter(b, out var tb);
      if (tb > tc) { plane = new Plane(center, a - center, -(b - center) + 2 * ((b - center) * plane.XAxis) * plane.XAxis); circle = new Circle(plane, circle.Radius); circle.ClosestParameter(c, out tc); }
      m_plane = circle.Plane; m_radius = circle.Radius; m_angle = new Interval(0, tc);
    }
    public static Arc Unset => new Arc(Circle.Unset, Interval.Unset);
    public Plane Plane { get => m_plane; set => m_plane = value; }
    public double Radius { get => m_radius; set => m_radius = value; }
    public Point3d Center { get => m_plane.Origin; set => m_plane.Origin = value; }
    public Interval AngleDomain { get => m_angle; set => m_angle = value; }
    public double Angle { get => m_angle.Length; set => m_angle = new Interval(m_angle.T0, m_angle.T0 + value); }
    public double Length => Math.Abs(Angle * m_radius);
    public bool IsCircle => Math.Abs(Math.Abs(Angle) - 2 * Math.PI) <= RhinoMath.ZeroTolerance;
    public bool IsValid => m_plane.IsValid && m_radius > 0 && m_angle.IsValid && m_angle.Length > 0 && m_angle.Length <= 2 * Math.PI + RhinoMath.ZeroTolerance;
    public Point3d StartPoint => PointAt(m_angle.T0);
    public Point3d MidPoint => PointAt(m_angle.Mid);
    public Point3d EndPoint => PointAt(m_angle.T1);
    public Point3d PointAt(double t) => m_plane.PointAt(m_radius * Math.Cos(t), m_radius * Math.Sin(t));
    public Vector3d TangentAt(double t) => new Circle(m_plane, m_radius).TangentAt(t);
    public BoundingBox BoundingBox { get { var pts = new List<Point3d>(); for (int i = 0; i <= 64; i++) pts.Add(PointAt(m_angle.ParameterAt(i / 64.0))); return new BoundingBox(pts); } }
    public bool Transform(Transform xform) { var c = new Circle(m_plane, m_radius); if (!c.Transform(xform)) return false; m_plane = c.Plane; m_radius = c.Radius; return true; }
    public void Reverse() { m_angle = new Interval(-m_angle.T1, -m_angle.T0); m_plane.YAxis = -m_plane.YAxis; m_plane.ZAxis = -m_plane.ZAxis; }
    /// <summary>Exact rational quadratic NURBS with one span per quarter turn or less.</summary>
    public NurbsCurve ToNurbsCurve()
    {
      if (!IsValid) return null;
      int spans = Math.Max(1, (int)Math.Ceiling(Math.Abs(Angle) / (Math.PI / 2) - 1e-9));
      double step = Angle / spans, w = Math.Cos(step / 2);
      var pts = new List<Point3d>(); var weights = new List<double>();
      for (int i = 0; i < spans; i++)
      {
        double a0 = m_angle.T0 + i * step;
        pts.Add(PointAt(a0)); weights.Add(1);
        var mid = m_plane.PointAt(m_radius / w * Math.Cos(a0 + step / 2), m_radius / w * Math.Sin(a0 + step / 2));
        pts.Add(mid); weights.Add(w);
      }
      pts.Add(EndPoint); weights.Add(1);
      var knots = new List<double>();
      double len = Length;
      for (int i = 0; i <= spans; i++) { double k = len * i / spans; knots.Add(k); knots.Add(k); }
      return new NurbsCurve(2, pts, weights, knots);
    }
  }

  [Serializable]
  public partial struct Box
  {
    Plane m_plane; Interval m_dx, m_dy, m_dz;
    public Box(Plane basePlane, Interval xSize, Interval ySize, Interval zSize) { m_plane = basePlane; m_dx = xSize; m_dy = ySize; m_dz = zSize; }
    public Box(BoundingBox bbox)
    {
      m_plane = Plane.WorldXY;
      if (bbox.IsValid) { m_dx = new Interval(bbox.Min.X, bbox.Max.X); m_dy = new Interval(bbox.Min.Y, bbox.Max.Y); m_dz = new Interval(bbox.Min.Z, bbox.Max.Z); }
      else { m_plane = Plane.Unset; m_dx = m_dy = m_dz = Interval.Unset; }
    }
    /// <summary>A box aligned to the plane; the bounding box is in plane coordinates.</summary>
    public Box(Plane basePlane, BoundingBox boundingbox)
    {
      m_plane = basePlane;
      m_dx = new Interval(boundingbox.Min.X, boundingbox.Max.X); m_dy = new Interval(boundingbox.Min.Y, boundingbox.Max.Y); m_dz = new Interval(boundingbox.Min.Z, boundingbox.Max.Z);
    }
    /// <summary>The smallest box aligned to the plane holding all points (Unset when there are none).</summary>
    public Box(Plane basePlane, IEnumerable<Point3d> points)
    {
      m_plane = basePlane; m_dx = m_dy = m_dz = Interval.Unset;
      bool any = false;
      foreach (var p in points)
      {
        if (!p.IsValid) continue;
        basePlane.RemapToPlaneSpace(p, out var q);
        if (!any) { m_dx = new Interval(q.X, q.X); m_dy = new Interval(q.Y, q.Y); m_dz = new Interval(q.Z, q.Z); any = true; }
        else { m_dx.Grow(q.X); m_dy.Grow(q.Y); m_dz.Grow(q.Z); }
      }
      if (!any) m_plane = Plane.Unset;
    }
    public Box(Plane basePlane, GeometryBase geometry) { this = geometry.GetBoundingBox(basePlane).IsValid ? new Box(basePlane, geometry.GetBoundingBox(basePlane)) : Unset; }
    public static Box Empty => new Box(Plane.WorldXY, new Interval(0, 0), new Interval(0, 0), new Interval(0, 0));
    public static Box Unset => new Box(Plane.Unset, Interval.Unset, Interval.Unset, Interval.Unset);
    public Plane Plane { get => m_plane; set => m_plane = value; }
    public Interval X { get => m_dx; set => m_dx = value; }
    public Interval Y { get => m_dy; set => m_dy = value; }
    public Interval Z { get => m_dz; set => m_dz = value; }
    public bool IsValid => m_dx.IsIncreasing && m_dy.IsIncreasing && m_dz.IsIncreasing && m_plane.IsValid;
    public Point3d Center => m_plane.PointAt(m_dx.Mid, m_dy.Mid, m_dz.Mid);
    public double Volume => m_dx.IsValid && m_dy.IsValid && m_dz.IsValid ? Math.Abs(m_dx.Length * m_dy.Length * m_dz.Length) : 0;
    public double Area
    {
      get
      {
        if (!m_dx.IsValid || !m_dy.IsValid || !m_dz.IsValid) return 0;
        double a = Math.Abs(m_dx.Length), b = Math.Abs(m_dy.Length), c = Math.Abs(m_dz.Length);
        return 2 * (a * b + b * c + c * a);
      }
    }
    public BoundingBox BoundingBox => m_plane.IsValid && m_dx.IsValid ? new BoundingBox(GetCorners()) : BoundingBox.Unset;
    public Point3d PointAt(double x, double y, double z) => m_plane.PointAt(m_dx.ParameterAt(x), m_dy.ParameterAt(y), m_dz.ParameterAt(z));
    /// <summary>Corners: bottom face counter-clockwise, then the top face.</summary>
    public Point3d[] GetCorners()
    {
      if (!m_plane.IsValid || !m_dx.IsValid || !m_dy.IsValid || !m_dz.IsValid) return new Point3d[0];
      var p = m_plane;
      return new[]
      {
        p.PointAt(m_dx.T0, m_dy.T0, m_dz.T0), p.PointAt(m_dx.T1, m_dy.T0, m_dz.T0), p.PointAt(m_dx.T1, m_dy.T1, m_dz.T0), p.PointAt(m_dx.T0, m_dy.T1, m_dz.T0),
        p.PointAt(m_dx.T0, m_dy.T0, m_dz.T1), p.PointAt(m_dx.T1, m_dy.T0, m_dz.T1), p.PointAt(m_dx.T1, m_dy.T1, m_dz.T1), p.PointAt(m_dx.T0, m_dy.T1, m_dz.T1),
      };
    }
    public bool Contains(Point3d point)
    {
      m_plane.RemapToPlaneSpace(point, out var q);
      return m_dx.IncludesParameter(q.X) && m_dy.IncludesParameter(q.Y) && m_dz.IncludesParameter(q.Z);
    }
    public Point3d ClosestPoint(Point3d point)
    {
      m_plane.RemapToPlaneSpace(point, out var q);
      return m_plane.PointAt(RhinoMath.Clamp(q.X, m_dx.Min, m_dx.Max), RhinoMath.Clamp(q.Y, m_dy.Min, m_dy.Max), RhinoMath.Clamp(q.Z, m_dz.Min, m_dz.Max));
    }
    /// <summary>Grows the box, in its own plane, to hold the point.</summary>
    public void Union(Point3d point)
    {
      if (!point.IsValid || !m_plane.IsValid) return;
      m_plane.RemapToPlaneSpace(point, out var q);
      if (!m_dx.IsValid) { m_dx = new Interval(q.X, q.X); m_dy = new Interval(q.Y, q.Y); m_dz = new Interval(q.Z, q.Z); return; }
      m_dx.Grow(q.X); m_dy.Grow(q.Y); m_dz.Grow(q.Z);
    }
    public bool MakeValid() { m_dx.MakeIncreasing(); m_dy.MakeIncreasing(); m_dz.MakeIncreasing(); return IsValid; }
    public void Inflate(double amount) => Inflate(amount, amount, amount);
    public void Inflate(double x, double y, double z) { m_dx = new Interval(m_dx.Min - x, m_dx.Max + x); m_dy = new Interval(m_dy.Min - y, m_dy.Max + y); m_dz = new Interval(m_dz.Min - z, m_dz.Max + z); }
    public bool Transform(Transform xform)
    {
      var c = GetCorners(); if (c.Length == 0) return false;
      for (int i = 0; i < 8; i++) c[i] = xform * c[i];
      var p = new Plane(c[0], c[1] - c[0], c[3] - c[0]);
      if (!p.IsValid) return false;
      m_plane = p; m_dx = new Interval(0, c[0].DistanceTo(c[1])); m_dy = new Interval(0, c[0].DistanceTo(c[3])); m_dz = new Interval(0, c[0].DistanceTo(c[4]));
      if ((c[4] - c[0]) * p.ZAxis < 0) m_dz = new Interval(-m_dz.T1, 0);
      return true;
    }
    public Brep ToBrep() => Brep.CreateFromBox(this);
    public Extrusion ToExtrusion()
    {
      var rect = new Rectangle3d(new Plane(m_plane.PointAt(0, 0, m_dz.T0), m_plane.XAxis, m_plane.YAxis), m_dx, m_dy);
      return Extrusion.Create(rect.ToNurbsCurve(), m_dz.Length, true);
    }
    public override string ToString() => $"Box {m_dx} x {m_dy} x {m_dz}";
  }
}
