// Stand-in for RhinoCommon's Rhino.Geometry.Curve. Lines, polylines and arcs are exact; lengths, closest
// points, planarity and discontinuities of other curves are found from dense samples (no curve kernel).
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
  [Serializable]
  public partial class Curve : GeometryBase
  {
    protected Curve() { }
    public override ObjectType ObjectType => ObjectType.Curve;
    public virtual Interval Domain => new Interval(0, 1);
    public virtual Point3d PointAt(double t) => throw new NotSupportedException("Curve.PointAt on the base class");
    public virtual int Dimension { get; internal set; } = 3;
    public override bool IsValid => Domain.IsIncreasing && PointAtStart.IsValid;
    public Point3d PointAtStart => PointAt(Domain.T0);
    public Point3d PointAtEnd => PointAt(Domain.T1);
    public Vector3d TangentAtStart => TangentAt(Domain.T0);
    public Vector3d TangentAtEnd => TangentAt(Domain.T1);
    public virtual bool IsClosed { get { var a = PointAtStart; var b = PointAtEnd; return a.DistanceTo(b) <= RhinoMath.ZeroTolerance && GetLength() > RhinoMath.ZeroTolerance; } }
    public Curve DuplicateCurve() => (Curve)Duplicate();

    /// <summary>Parameters where the curve's pieces meet (ends included).</summary>
    internal virtual double[] SpanParameters() => new[] { Domain.T0, Domain.T1 };
    /// <summary>Whether the curve is made of straight pieces between its span parameters.</summary>
    internal virtual bool IsPiecewiseLinear => false;
    internal IEnumerable<double> SampleParameters(int perSpan)
    {
      var spans = SpanParameters();
      int n = IsPiecewiseLinear ? 1 : perSpan;
      for (int i = 0; i < spans.Length - 1; i++)
        for (int j = 0; j < n; j++) yield return spans[i] + (spans[i + 1] - spans[i]) * j / n;
      yield return spans[spans.Length - 1];
    }
    internal List<Point3d> SamplePoints(int perSpan = 48) => SampleParameters(perSpan).Select(PointAt).ToList();
    internal override IEnumerable<Point3d> BoundingPoints() => SamplePoints(64);

    public virtual Vector3d TangentAt(double t)
    {
      var d = Domain; double h = Math.Max(Math.Abs(d.Length) * 1e-7, 1e-12);
      double t0 = Math.Max(d.Min, t - h), t1 = Math.Min(d.Max, t + h);
      if (IsPiecewiseLinear)
      {
        var spans = SpanParameters();
        int i = Array.FindLastIndex(spans, s => s <= t); if (i >= spans.Length - 1) i = spans.Length - 2; if (i < 0) i = 0;
        t0 = spans[i]; t1 = spans[i + 1];
      }
      var v = PointAt(t1) - PointAt(t0); v.Unitize();
      return v;
    }

    public double GetLength()
    {
      var pts = SamplePoints(256); double l = 0;
      for (int i = 1; i < pts.Count; i++) l += pts[i - 1].DistanceTo(pts[i]);
      return l;
    }
    /// <summary>
    /// The tolerance is ignored here. The length sums the chords between 256 samples per curved
    /// span, or one per straight span, so a curved span reads slightly short, while RhinoCommon
    /// integrates to the tolerance.
    /// </summary>
    public double GetLength(double fractionalTolerance) => GetLength();
    public bool LengthParameter(double segmentLength, out double t)
    {
      var ts = SampleParameters(256).ToList(); t = Domain.T0;
      if (segmentLength < 0) return false;
      double acc = 0;
      for (int i = 1; i < ts.Count; i++)
      {
        var a = PointAt(ts[i - 1]); var b = PointAt(ts[i]); double l = a.DistanceTo(b);
        if (acc + l >= segmentLength)
        {
          t = l > 0 ? ts[i - 1] + (ts[i] - ts[i - 1]) * (segmentLength - acc) / l : ts[i];
          return true;
        }
        acc += l;
      }
      t = Domain.T1;
      return segmentLength <= acc + RhinoMath.SqrtEpsilon;
    }
    public Point3d PointAtLength(double length) => LengthParameter(length, out var t) ? PointAt(t) : Point3d.Unset;
    public Point3d PointAtNormalizedLength(double length) => PointAtLength(length * GetLength());

    public double[] DivideByCount(int segmentCount, bool includeEnds) => DivideByCount(segmentCount, includeEnds, out _);
    public double[] DivideByCount(int segmentCount, bool includeEnds, out Point3d[] points)
    {
      points = null;
      if (segmentCount < 1) return null;
      double len = GetLength(); bool closed = IsClosed;
      var ts = new List<double>();
      int first = includeEnds ? 0 : 1, last = closed ? segmentCount - 1 : (includeEnds ? segmentCount : segmentCount - 1);
      for (int i = first; i <= last; i++) { LengthParameter(len * i / segmentCount, out var t); ts.Add(t); }
      points = ts.Select(PointAt).ToArray();
      return ts.ToArray();
    }

    public bool ClosestPoint(Point3d testPoint, out double t)
    {
      var ts = SampleParameters(64).ToList(); t = ts[0]; double best = double.MaxValue; int bi = 0;
      for (int i = 0; i < ts.Count; i++) { double d = PointAt(ts[i]).DistanceToSquared(testPoint); if (d < best) { best = d; bi = i; } }
      double lo = ts[Math.Max(0, bi - 1)], hi = ts[Math.Min(ts.Count - 1, bi + 1)];
      for (int k = 0; k < 80; k++)
      {
        double m1 = lo + (hi - lo) / 3, m2 = hi - (hi - lo) / 3;
        if (PointAt(m1).DistanceToSquared(testPoint) <= PointAt(m2).DistanceToSquared(testPoint)) hi = m2; else lo = m1;
      }
      t = 0.5 * (lo + hi);
      if (PointAt(ts[bi]).DistanceToSquared(testPoint) < PointAt(t).DistanceToSquared(testPoint)) t = ts[bi];
      return true;
    }
    public bool ClosestPoint(Point3d testPoint, out double t, double maximumDistance)
      => ClosestPoint(testPoint, out t) && (maximumDistance <= 0 || PointAt(t).DistanceTo(testPoint) <= maximumDistance);

    public bool IsLinear() => IsLinear(RhinoMath.ZeroTolerance);
    public bool IsLinear(double tolerance)
    {
      var pts = SamplePoints(); var line = new Line(pts[0], pts[pts.Count - 1]);
      if (!line.IsValid) return false;
      double tol = Math.Max(tolerance, 1e-9 * line.Length);
      return pts.All(p => line.DistanceTo(p, false) <= tol);
    }
    public bool IsPolyline() => TryGetPolyline(out _);
    public virtual bool TryGetPolyline(out Polyline polyline)
    {
      polyline = null;
      if (IsPiecewiseLinear) { polyline = new Polyline(SpanParameters().Select(PointAt)); return true; }
      if (IsLinear()) { polyline = new Polyline(new[] { PointAtStart, PointAtEnd }); return true; }
      return false;
    }
    public bool IsArc() => TryGetArc(out _);
    public bool IsArc(double tolerance) => TryGetArc(out _, tolerance);
    public bool TryGetArc(out Arc arc) => TryGetArc(out arc, RhinoMath.ZeroTolerance);
    public virtual bool TryGetArc(out Arc arc, double tolerance)
    {
      arc = Arc.Unset;
      if (IsPiecewiseLinear || IsLinear()) return false;
      var d = Domain; bool closed = IsClosed;
      var a = PointAt(d.T0); var b = PointAt(d.ParameterAt(closed ? 1.0 / 3 : 0.5)); var c = PointAt(d.ParameterAt(closed ? 2.0 / 3 : 1.0));
      var candidate = new Arc(a, b, c);
      if (!candidate.IsValid) return false;
      double tol = Math.Max(tolerance, 1e-9 * candidate.Radius);
      var circle = new Circle(candidate.Plane, candidate.Radius);
      if (!SamplePoints().All(p => Math.Abs(p.DistanceTo(candidate.Center) - candidate.Radius) <= tol && Math.Abs(candidate.Plane.DistanceTo(p)) <= tol)) return false;
      if (closed) candidate = new Arc(circle, new Interval(0, 2 * Math.PI));
      arc = candidate;
      return true;
    }
    public bool TryGetCircle(out Circle circle) => TryGetCircle(out circle, RhinoMath.ZeroTolerance);
    public bool TryGetCircle(out Circle circle, double tolerance)
    {
      circle = Circle.Unset;
      if (!IsClosed || !TryGetArc(out var arc, tolerance)) return false;
      circle = new Circle(arc.Plane, arc.Radius);
      return true;
    }
    public bool IsCircle() => TryGetCircle(out _);
    public bool IsCircle(double tolerance) => TryGetCircle(out _, tolerance);

    public bool IsPlanar() => IsPlanar(RhinoMath.ZeroTolerance);
    public bool IsPlanar(double tolerance) => TryGetPlane(out _, tolerance);
    public bool TryGetPlane(out Plane plane) => TryGetPlane(out plane, RhinoMath.ZeroTolerance);
    /// <summary>
    /// Plane through the start point holding the curve. For a closed curve the normal follows the
    /// curve's direction (counter-clockwise about the normal), so reversing the curve flips it.
    /// </summary>
    public bool TryGetPlane(out Plane plane, double tolerance)
    {
      plane = Plane.Unset;
      var pts = SamplePoints();
      var p0 = pts[0];
      var normal = Vector3d.Zero;
      for (int i = 0; i < pts.Count - 1; i++) normal += Vector3d.CrossProduct((Vector3d)pts[i], (Vector3d)pts[i + 1]);
      normal += Vector3d.CrossProduct((Vector3d)pts[pts.Count - 1], (Vector3d)pts[0]);
      double size = new BoundingBox(pts).Diagonal.Length;
      if (size <= 0) return false;
      double tol = Math.Max(tolerance, 1e-9 * size);
      var far = pts.OrderByDescending(p => p.DistanceToSquared(p0)).First();
      var xDir = far - p0;
      if (normal.Length <= 1e-9 * size * size)
      {
        var line = new Line(p0, far);
        var off = pts.OrderByDescending(p => line.DistanceTo(p, false)).First();
        if (line.DistanceTo(off, false) <= tol) { plane = new Plane(p0, xDir, PerpendicularOf(xDir)); return true; }
        normal = Vector3d.CrossProduct(xDir, off - p0);
      }
      normal.Unitize();
      var x = xDir - (xDir * normal) * normal;
      var candidate = new Plane(p0, x, Vector3d.CrossProduct(normal, x));
      if (!candidate.IsValid) return false;
      if (!pts.All(p => Math.Abs(candidate.DistanceTo(p)) <= tol)) return false;
      plane = candidate;
      return true;
    }
    static Vector3d PerpendicularOf(Vector3d v) { var p = new Vector3d(); p.PerpendicularTo(v); return p; }

    public CurveOrientation ClosedCurveOrientation() => ClosedCurveOrientation(Vector3d.ZAxis);
    public CurveOrientation ClosedCurveOrientation(Plane upPlane) => ClosedCurveOrientation(upPlane.ZAxis);
    public CurveOrientation ClosedCurveOrientation(Vector3d upDirection)
    {
      if (!IsClosed) return CurveOrientation.Undefined;
      var pts = SamplePoints(); var n = Vector3d.Zero;
      for (int i = 0; i < pts.Count - 1; i++) n += Vector3d.CrossProduct((Vector3d)pts[i], (Vector3d)pts[i + 1]);
      double s = n * upDirection;
      return s > 0 ? CurveOrientation.CounterClockwise : s < 0 ? CurveOrientation.Clockwise : CurveOrientation.Undefined;
    }

    public virtual bool Reverse() => false;
    /// <summary>Dimension 2 flattens the curve onto world XY.</summary>
    public bool ChangeDimension(int desiredDimension)
    {
      if (desiredDimension != 2 && desiredDimension != 3) return false;
      if (desiredDimension == 2)
      {
        var flatten = Geometry.Transform.Identity; flatten.M22 = 0; flatten.M23 = 0;
        if (!ApplyTransform(flatten)) return false;
      }
      Dimension = desiredDimension;
      return true;
    }

    /// <summary>Interior parameters where the direction changes (corners), in increasing order.</summary>
    internal virtual List<double> KinkParameters()
    {
      var result = new List<double>();
      var spans = SpanParameters();
      for (int i = 1; i < spans.Length - 1; i++)
        if (IsKinkAt(spans[i])) result.Add(spans[i]);
      return result;
    }
    internal bool IsKinkAt(double t)
    {
      var d = Domain; double h = Math.Max(Math.Abs(d.Length) * 1e-7, 1e-12);
      var a = PointAt(t) - PointAt(t - h); var b = PointAt(t + h) - PointAt(t);
      if (!a.Unitize() || !b.Unitize()) return false;
      return a * b < Math.Cos(RhinoMath.ToRadians(0.1));
    }
    internal bool SeamIsKink()
    {
      var a = TangentAt(Domain.T1); var b = TangentAt(Domain.T0);
      return a * b < Math.Cos(RhinoMath.ToRadians(0.1));
    }
    /// <summary>
    /// Next parameter in (t0, t1] where the curve is not continuous of the given kind. Locus kinds also
    /// report the end of an open curve, and the seam of a closed curve when it is a corner.
    /// </summary>
    public bool GetNextDiscontinuity(Continuity continuityType, double t0, double t1, out double t)
    {
      t = RhinoMath.UnsetValue;
      // Above C0, only corners count here, meaning turns of more than 0.1° at a span parameter. A
      // smooth jump in curvature or in tangent length is never reported, unlike RhinoCommon, where
      // C1 also catches tangent-length jumps and C2 and G2 catch curvature jumps.
      if (continuityType != Continuity.C0_continuous && continuityType != Continuity.C0_locus_continuous && continuityType != Continuity.None)
      {
        foreach (var k in KinkParameters())
          if (k > t0 && k < t1) { t = k; return true; }
      }
      bool locus = continuityType >= Continuity.C0_locus_continuous && continuityType <= Continuity.G2_locus_continuous;
      var d = Domain;
      if (locus && t0 < d.T1 && t1 >= d.T1)
      {
        if (!IsClosed || (continuityType != Continuity.C0_locus_continuous && SeamIsKink())) { t = d.T1; return true; }
      }
      return false;
    }

    public Curve Extend(CurveEnd side, double length, CurveExtensionStyle style)
    {
      if (side == CurveEnd.None || length <= 0) return DuplicateCurve();
      return ExtendCore(side, length, style);
    }
    /// <summary>
    /// Curves without their own version get straight tangent segments and a polycurve here for
    /// every style, while RhinoCommon's Smooth and Arc styles continue along the curve's curvature.
    /// </summary>
    internal virtual Curve ExtendCore(CurveEnd side, double length, CurveExtensionStyle style)
    {
      var pieces = new List<Curve>();
      if (side == CurveEnd.Start || side == CurveEnd.Both) { var s = PointAtStart; pieces.Add(new LineCurve(s - TangentAtStart * length, s)); }
      pieces.Add(DuplicateCurve());
      if (side == CurveEnd.End || side == CurveEnd.Both) { var e = PointAtEnd; pieces.Add(new LineCurve(e, e + TangentAtEnd * length)); }
      var poly = new PolyCurve(); foreach (var p in pieces) poly.Append(p);
      return poly;
    }
    /// <summary>
    /// Here this is only Trim, so for an interval past the domain the result depends on how PointAt
    /// treats outside parameters. RhinoCommon extends the curve analytically to cover the interval
    /// and leaves it unchanged inside the old domain.
    /// </summary>
    public Curve Extend(double t0, double t1) => Trim(t0, t1);

    /// <summary>
    /// Here a curve that is not a polyline becomes a degree-1 curve through 32 samples per span,
    /// and its domain runs over chord lengths from 0. RhinoCommon returns an exact NURBS form on
    /// the curve's own domain.
    /// </summary>
    public virtual NurbsCurve ToNurbsCurve()
    {
      if (TryGetPolyline(out var pl)) return NurbsCurve.CreateFromPolyline(pl);
      return NurbsCurve.CreateFromPolyline(SamplePoints(32));
    }
    /// <summary>
    /// Curves without their own Trim come back here as a PolylineCurve with index parameters from
    /// 0, exact for straight pieces and sampled at 64 per span otherwise. For example, trimming a
    /// LineCurve on [0, 10] to [2, 5] gives a two-point PolylineCurve on [0, 1]. RhinoCommon keeps
    /// the curve's type and exact shape and keeps t0 and t1 as the new domain.
    /// </summary>
    public virtual Curve Trim(double t0, double t1)
    {
      if (t1 <= t0) return null;
      var pts = new List<Point3d>(); int n = IsPiecewiseLinear ? 0 : 64;
      pts.Add(PointAt(t0));
      foreach (var s in SampleParameters(n == 0 ? 1 : n)) if (s > t0 && s < t1) pts.Add(PointAt(s));
      pts.Add(PointAt(t1));
      return new PolylineCurve(pts);
    }
    public Curve Trim(Interval domain) => Trim(domain.Min, domain.Max);
    public Curve[] Split(double t)
    {
      // Both pieces come from Trim, so they carry its changes of type and domain.
      var d = Domain; if (t <= d.T0 || t >= d.T1) return null;
      return new[] { Trim(d.T0, t), Trim(t, d.T1) };
    }

    public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves) => JoinCurves(inputCurves, 0.0, false);
    public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves, double joinTolerance) => JoinCurves(inputCurves, joinTolerance, false);
    /// <summary>Chains curves end to start (reversing pieces unless preserveDirection); straight chains become polylines.</summary>
    public static Curve[] JoinCurves(IEnumerable<Curve> inputCurves, double joinTolerance, bool preserveDirection)
    {
      if (inputCurves == null) return new Curve[0];
      double tol = joinTolerance > 0 ? joinTolerance : 2.1 * RhinoMath.SqrtEpsilon;
      var pool = inputCurves.Where(c => c != null).Select(c => c.DuplicateCurve()).ToList();
      var result = new List<Curve>();
      while (pool.Count > 0)
      {
        var chain = new List<Curve> { pool[0] }; pool.RemoveAt(0);
        bool grew = true;
        while (grew && !(chain.Count > 1 && chain[0].PointAtStart.DistanceTo(chain[chain.Count - 1].PointAtEnd) <= tol))
        {
          grew = false;
          for (int i = 0; i < pool.Count; i++)
          {
            var c = pool[i]; var end = chain[chain.Count - 1].PointAtEnd; var start = chain[0].PointAtStart;
            if (c.PointAtStart.DistanceTo(end) <= tol) { chain.Add(c); }
            else if (!preserveDirection && c.PointAtEnd.DistanceTo(end) <= tol) { c.Reverse(); chain.Add(c); }
            else if (c.PointAtEnd.DistanceTo(start) <= tol) { chain.Insert(0, c); }
            else if (!preserveDirection && c.PointAtStart.DistanceTo(start) <= tol) { c.Reverse(); chain.Insert(0, c); }
            else continue;
            pool.RemoveAt(i); grew = true; break;
          }
        }
        if (chain.Count == 1) { result.Add(chain[0]); continue; }
        if (chain.All(c => c.TryGetPolyline(out _)))
        {
          var pl = new Polyline();
          foreach (var c in chain) { c.TryGetPolyline(out var p); if (pl.Count > 0) p.RemoveAt(0); pl.AddRange(p); }
          if (pl[0].DistanceTo(pl[pl.Count - 1]) <= tol) pl[pl.Count - 1] = pl[0];
          result.Add(new PolylineCurve(pl));
        }
        else
        {
          var poly = new PolyCurve(); foreach (var c in chain) poly.Append(c);
          result.Add(poly);
        }
      }
      return result.ToArray();
    }
  }

  [Serializable]
  public partial class LineCurve : Curve
  {
    Line m_line; Interval m_domain;
    public LineCurve() : this(new Line(Point3d.Origin, new Point3d(1, 0, 0))) { }
    public LineCurve(Line line) : this(line, 0, line.Length) { }
    public LineCurve(Line line, double t0, double t1) { m_line = line; m_domain = new Interval(t0, t1); }
    public LineCurve(Point3d from, Point3d to) : this(new Line(from, to)) { }
    public LineCurve(Point2d from, Point2d to) : this(new Line(new Point3d(from.X, from.Y, 0), new Point3d(to.X, to.Y, 0))) { Dimension = 2; }
    public Line Line { get => m_line; set { m_line = value; m_domain = new Interval(0, value.Length); } }
    public override Interval Domain => m_domain;
    public override bool IsValid => m_line.IsValid;
    public override bool IsClosed => false;
    internal override bool IsPiecewiseLinear => true;
    public override Point3d PointAt(double t) => m_line.PointAt(m_domain.NormalizedParameterAt(t));
    internal override bool ApplyTransform(Transform xform) { m_line.Transform(xform); return true; }
    public override bool Reverse() { m_line.Flip(); m_domain = new Interval(-m_domain.T1, -m_domain.T0); return true; }
    internal override Curve ExtendCore(CurveEnd side, double length, CurveExtensionStyle style)
    {
      var l = m_line;
      l.Extend(side == CurveEnd.Start || side == CurveEnd.Both ? length : 0, side == CurveEnd.End || side == CurveEnd.Both ? length : 0);
      return new LineCurve(l);
    }
    public override NurbsCurve ToNurbsCurve() => NurbsCurve.CreateFromPolyline(new[] { m_line.From, m_line.To });
  }

  [Serializable]
  public partial class PolylineCurve : Curve
  {
    List<Point3d> m_points; List<double> m_t;
    public PolylineCurve() { m_points = new List<Point3d>(); m_t = new List<double>(); }
    public PolylineCurve(IEnumerable<Point3d> points)
    {
      m_points = new List<Point3d>(points);
      m_t = Enumerable.Range(0, m_points.Count).Select(i => (double)i).ToList();
    }
    public int PointCount => m_points.Count;
    public Point3d Point(int index) => m_points[index];
    public void SetPoint(int index, Point3d point) => m_points[index] = point;
    public Polyline ToPolyline() => new Polyline(m_points);
    public override Interval Domain => m_t.Count > 1 ? new Interval(m_t[0], m_t[m_t.Count - 1]) : new Interval(0, 0);
    public override bool IsValid => m_points.Count >= 2 && m_points.All(p => p.IsValid);
    internal override bool IsPiecewiseLinear => true;
    internal override double[] SpanParameters() => m_t.ToArray();
    public override Point3d PointAt(double t)
    {
      if (m_points.Count == 0) return Point3d.Unset;
      if (m_points.Count == 1) return m_points[0];
      int i = m_t.FindLastIndex(s => s <= t); if (i < 0) i = 0; if (i > m_t.Count - 2) i = m_t.Count - 2;
      double u = (t - m_t[i]) / (m_t[i + 1] - m_t[i]);
      return m_points[i] + u * (m_points[i + 1] - m_points[i]);
    }
    internal override bool ApplyTransform(Transform xform) { for (int i = 0; i < m_points.Count; i++) m_points[i] = xform * m_points[i]; return true; }
    internal override void OnDuplicated() { m_points = new List<Point3d>(m_points); m_t = new List<double>(m_t); }
    public override bool Reverse()
    {
      m_points.Reverse();
      m_t = m_t.Select(x => -x).Reverse().ToList();
      return true;
    }
    public override bool TryGetPolyline(out Polyline polyline) { polyline = new Polyline(m_points); return true; }
    internal override Curve ExtendCore(CurveEnd side, double length, CurveExtensionStyle style)
    {
      var pts = new List<Point3d>(m_points); int n = pts.Count;
      if (n < 2) return null;
      if (side == CurveEnd.Start || side == CurveEnd.Both) { var d = pts[0] - pts[1]; d.Unitize(); pts[0] += d * length; }
      if (side == CurveEnd.End || side == CurveEnd.Both) { var d = pts[n - 1] - pts[n - 2]; d.Unitize(); pts[n - 1] += d * length; }
      return new PolylineCurve(pts);
    }
  }

  [Serializable]
  public partial class ArcCurve : Curve
  {
    Arc m_arc; Interval m_domain;
    public ArcCurve(Arc arc) { m_arc = arc; m_domain = arc.AngleDomain; }
    public ArcCurve(Arc arc, double t0, double t1) { m_arc = arc; m_domain = new Interval(t0, t1); }
    public ArcCurve(Circle circle) : this(new Arc(circle, new Interval(0, 2 * Math.PI))) { }
    public Arc Arc => m_arc;
    public double Radius => m_arc.Radius;
    public bool IsCompleteCircle => m_arc.IsCircle;
    public override Interval Domain => m_domain;
    public override bool IsValid => m_arc.IsValid;
    public override bool IsClosed => m_arc.IsCircle;
    public override Point3d PointAt(double t) => m_arc.PointAt(m_arc.AngleDomain.ParameterAt(m_domain.NormalizedParameterAt(t)));
    internal override bool ApplyTransform(Transform xform) => m_arc.Transform(xform);
    public override bool Reverse() { m_arc.Reverse(); m_domain = new Interval(-m_domain.T1, -m_domain.T0); return true; }
    public override bool TryGetArc(out Arc arc, double tolerance) { arc = m_arc; return true; }
    public override bool TryGetPolyline(out Polyline polyline) { polyline = null; return false; }
    internal override List<double> KinkParameters() => new List<double>();
    internal override Curve ExtendCore(CurveEnd side, double length, CurveExtensionStyle style)
    {
      if (style == CurveExtensionStyle.Line) return base.ExtendCore(side, length, style);
      double da = length / m_arc.Radius; var arc = m_arc; var ad = arc.AngleDomain;
      arc.AngleDomain = new Interval(ad.T0 - (side != CurveEnd.End ? da : 0), ad.T1 + (side != CurveEnd.Start ? da : 0));
      if (arc.Angle > 2 * Math.PI) arc.AngleDomain = new Interval(arc.AngleDomain.T0, arc.AngleDomain.T0 + 2 * Math.PI);
      return new ArcCurve(arc);
    }
    public override NurbsCurve ToNurbsCurve() => m_arc.ToNurbsCurve();
  }

  /// <summary>Non-uniform rational B-spline curve, evaluated with de Boor's algorithm (Rhino's knot count: points + degree - 1).</summary>
  [Serializable]
  public partial class NurbsCurve : Curve
  {
    int m_degree; Point3d[] m_cv; double[] m_w; double[] m_knots;
    public NurbsCurve(int degree, int pointCount)
    {
      m_degree = degree; m_cv = new Point3d[pointCount]; m_w = Enumerable.Repeat(1.0, pointCount).ToArray();
      m_knots = UniformKnots(degree, pointCount);
    }
    internal NurbsCurve(int degree, IList<Point3d> points, IList<double> weights, IList<double> knots)
    {
      m_degree = degree; m_cv = points.ToArray(); m_w = weights.ToArray(); m_knots = knots.ToArray();
    }
    static double[] UniformKnots(int degree, int count)
    {
      var k = new double[count + degree - 1];
      for (int i = 0; i < k.Length; i++) k[i] = Math.Max(0, Math.Min(i - degree + 1, count - degree));
      return k;
    }
    public static NurbsCurve Create(bool periodic, int degree, IEnumerable<Point3d> points)
    {
      var pts = points.ToList();
      if (pts.Count < 2) return null;
      degree = Math.Max(1, Math.Min(degree, pts.Count - 1));
      return new NurbsCurve(degree, pts, Enumerable.Repeat(1.0, pts.Count).ToList(), UniformKnots(degree, pts.Count));
    }
    /// <summary>Degree-1 curve through the points, parameterized by length.</summary>
    internal static NurbsCurve CreateFromPolyline(IEnumerable<Point3d> points)
    {
      var pts = points.ToList();
      if (pts.Count < 2) return null;
      var knots = new List<double> { 0 };
      for (int i = 1; i < pts.Count; i++) knots.Add(knots[i - 1] + pts[i - 1].DistanceTo(pts[i]));
      return new NurbsCurve(1, pts, Enumerable.Repeat(1.0, pts.Count).ToList(), knots);
    }
    public override int Degree => m_degree;
    public int Order => m_degree + 1;
    public int PointCount => m_cv.Length;
    public bool SetControlPoint(int index, Point3d point) { m_cv[index] = point; return true; }
    public override Interval Domain => new Interval(m_knots[m_degree - 1], m_knots[m_cv.Length - 1]);
    public override bool IsValid => m_cv.Length > m_degree && m_cv.All(p => p.IsValid);
    internal override bool IsPiecewiseLinear => m_degree == 1;
    internal override double[] SpanParameters()
    {
      var s = new List<double>();
      for (int i = m_degree - 1; i < m_cv.Length; i++) if (s.Count == 0 || m_knots[i] > s[s.Count - 1]) s.Add(m_knots[i]);
      return s.ToArray();
    }
    public override Point3d PointAt(double t)
    {
      int p = m_degree, n = m_cv.Length;
      var U = new double[n + p + 1];
      U[0] = m_knots[0]; Array.Copy(m_knots, 0, U, 1, m_knots.Length); U[U.Length - 1] = m_knots[m_knots.Length - 1];
      int k = p;
      while (k < n - 1 && t >= U[k + 1]) k++;
      var d = new double[p + 1, 4];
      for (int j = 0; j <= p; j++)
      {
        var c = m_cv[j + k - p]; double w = m_w[j + k - p];
        d[j, 0] = c.X * w; d[j, 1] = c.Y * w; d[j, 2] = c.Z * w; d[j, 3] = w;
      }
      for (int r = 1; r <= p; r++)
        for (int j = p; j >= r; j--)
        {
          double den = U[j + 1 + k - r] - U[j + k - p];
          double a = den == 0 ? 0 : (t - U[j + k - p]) / den;
          for (int c = 0; c < 4; c++) d[j, c] = (1 - a) * d[j - 1, c] + a * d[j, c];
        }
      double ww = d[p, 3] == 0 ? 1 : d[p, 3];
      return new Point3d(d[p, 0] / ww, d[p, 1] / ww, d[p, 2] / ww);
    }
    internal override bool ApplyTransform(Transform xform) { for (int i = 0; i < m_cv.Length; i++) m_cv[i] = xform * m_cv[i]; return true; }
    internal override void OnDuplicated() { m_cv = (Point3d[])m_cv.Clone(); m_w = (double[])m_w.Clone(); m_knots = (double[])m_knots.Clone(); }
    public override bool Reverse()
    {
      Array.Reverse(m_cv); Array.Reverse(m_w);
      m_knots = m_knots.Select(x => -x).Reverse().ToArray();
      return true;
    }
    public override bool TryGetPolyline(out Polyline polyline)
    {
      polyline = null;
      if (m_degree != 1) return base.TryGetPolyline(out polyline);
      polyline = new Polyline(SpanParameters().Select(PointAt));
      return true;
    }
    public override NurbsCurve ToNurbsCurve() => (NurbsCurve)Duplicate();
  }

  /// <summary>Curve made of segments joined end to start; its domain lays their domains one after another.</summary>
  [Serializable]
  public partial class PolyCurve : Curve
  {
    List<Curve> m_segments = new List<Curve>();
    List<double> m_t = new List<double> { 0 };
    public PolyCurve() { }
    public int SegmentCount => m_segments.Count;
    public Curve[] Explode() => m_segments.Select(s => s.DuplicateCurve()).ToArray();
    public bool Append(Curve curve)
    {
      // Here the copy is added as it is, with no check that it starts where the polycurve ends.
      // RhinoCommon moves the new segment's start onto the polycurve's end and fails when the
      // polycurve is already closed.
      if (curve == null) return false;
      var c = curve.DuplicateCurve();
      if (m_segments.Count == 0) m_t = new List<double> { c.Domain.T0 };
      m_segments.Add(c); m_t.Add(m_t[m_t.Count - 1] + c.Domain.Length);
      return true;
    }
    public bool Append(Line line) => Append(new LineCurve(line));
    public bool Append(Arc arc) => Append(new ArcCurve(arc));
    public override Interval Domain => new Interval(m_t[0], m_t[m_t.Count - 1]);
    public override bool IsValid => m_segments.Count > 0 && m_segments.All(s => s.IsValid);
    internal override bool IsPiecewiseLinear => m_segments.All(s => s.IsPiecewiseLinear);
    internal override double[] SpanParameters()
    {
      var r = new List<double> { m_t[0] };
      for (int i = 0; i < m_segments.Count; i++)
      {
        var sd = m_segments[i].Domain;
        foreach (var s in m_segments[i].SpanParameters().Skip(1)) r.Add(m_t[i] + (s - sd.T0));
      }
      return r.ToArray();
    }
    int SegmentIndex(double t) { int i = m_t.FindLastIndex(s => s <= t); return Math.Max(0, Math.Min(i, m_segments.Count - 1)); }
    public override Point3d PointAt(double t)
    {
      if (m_segments.Count == 0) return Point3d.Unset;
      int i = SegmentIndex(t); var seg = m_segments[i];
      return seg.PointAt(seg.Domain.T0 + (t - m_t[i]));
    }
    internal override List<double> KinkParameters()
    {
      var r = new List<double>();
      for (int i = 0; i < m_segments.Count; i++)
      {
        var sd = m_segments[i].Domain;
        if (i > 0)
        {
          var a = m_segments[i - 1].TangentAtEnd; var b = m_segments[i].TangentAtStart;
          if (a * b < Math.Cos(RhinoMath.ToRadians(0.1))) r.Add(m_t[i]);
        }
        foreach (var k in m_segments[i].KinkParameters()) r.Add(m_t[i] + (k - sd.T0));
      }
      r.Sort();
      return r;
    }
    internal override bool ApplyTransform(Transform xform) => m_segments.All(s => s.Transform(xform));
    internal override void OnDuplicated() { m_segments = m_segments.Select(s => s.DuplicateCurve()).ToList(); m_t = new List<double>(m_t); }
    public override bool Reverse()
    {
      var segs = m_segments; segs.Reverse(); m_segments = new List<Curve>(); m_t = new List<double> { -Domain.T1 };
      var start = m_t[0]; m_t = new List<double> { start };
      foreach (var s in segs) { s.Reverse(); m_segments.Add(s); m_t.Add(m_t[m_t.Count - 1] + s.Domain.Length); }
      return true;
    }
    public override bool TryGetPolyline(out Polyline polyline)
    {
      polyline = null;
      var pl = new Polyline();
      foreach (var s in m_segments)
      {
        if (!s.TryGetPolyline(out var p)) return false;
        if (pl.Count > 0) p.RemoveAt(0);
        pl.AddRange(p);
      }
      polyline = pl;
      return pl.Count >= 2;
    }
  }
}
