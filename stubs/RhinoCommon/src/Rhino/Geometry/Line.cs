// Stand-in for RhinoCommon's Rhino.Geometry.Line and Polyline: real straight-segment math.
using System;
using System.Collections.Generic;
using Rhino.Collections;

namespace Rhino.Geometry
{
  [Serializable]
  public partial struct Line : IEquatable<Line>
  {
    Point3d m_from, m_to;
    public Line(Point3d from, Point3d to) { m_from = from; m_to = to; }
    public Line(Point3d start, Vector3d span) { m_from = start; m_to = start + span; }
    public Line(Point3d start, Vector3d direction, double length)
    {
      var d = direction; if (!d.Unitize()) d = Vector3d.Zero;
      m_from = start; m_to = start + d * length;
    }
    public Line(double x0, double y0, double z0, double x1, double y1, double z1) { m_from = new Point3d(x0, y0, z0); m_to = new Point3d(x1, y1, z1); }
    public static Line Unset => new Line(Point3d.Unset, Point3d.Unset);
    public Point3d From { get => m_from; set => m_from = value; }
    public Point3d To { get => m_to; set => m_to = value; }
    public double FromX { get => m_from.X; set => m_from.X = value; }
    public double FromY { get => m_from.Y; set => m_from.Y = value; }
    public double FromZ { get => m_from.Z; set => m_from.Z = value; }
    public double ToX { get => m_to.X; set => m_to.X = value; }
    public double ToY { get => m_to.Y; set => m_to.Y = value; }
    public double ToZ { get => m_to.Z; set => m_to.Z = value; }
    public bool IsValid => m_from.IsValid && m_to.IsValid && m_from != m_to;
    public double Length { get => m_from.DistanceTo(m_to); set { var d = UnitTangent; m_to = m_from + d * value; } }
    public Vector3d Direction => m_to - m_from;
    public Vector3d UnitTangent { get { var d = Direction; d.Unitize(); return d; } }
    public BoundingBox BoundingBox => new BoundingBox(new[] { m_from, m_to });
    public Point3d PointAt(double t) => m_from + t * (m_to - m_from);
    public Point3d PointAtLength(double distance) => m_from + UnitTangent * distance;
    public double ClosestParameter(Point3d testPoint)
    {
      var d = Direction; double l2 = d.SquareLength;
      return l2 <= 0 ? 0 : ((testPoint - m_from) * d) / l2;
    }
    public Point3d ClosestPoint(Point3d testPoint, bool limitToFiniteSegment)
    {
      double t = ClosestParameter(testPoint);
      if (limitToFiniteSegment) t = RhinoMath.Clamp(t, 0, 1);
      return PointAt(t);
    }
    public double DistanceTo(Point3d testPoint, bool limitToFiniteSegment) => testPoint.DistanceTo(ClosestPoint(testPoint, limitToFiniteSegment));
    public bool Extend(double startLength, double endLength)
    {
      var d = UnitTangent; if (d.IsZero || !d.IsValid) return false;
      m_from -= d * startLength; m_to += d * endLength;
      return true;
    }
    public void Flip() { var t = m_from; m_from = m_to; m_to = t; }
    public bool Transform(Transform xform) { m_from = xform * m_from; m_to = xform * m_to; return true; }
    public NurbsCurve ToNurbsCurve() => IsValid ? NurbsCurve.CreateFromPolyline(new[] { m_from, m_to }) : null;
    public static bool operator ==(Line a, Line b) => a.m_from == b.m_from && a.m_to == b.m_to;
    public static bool operator !=(Line a, Line b) => !(a == b);
    public bool Equals(Line other) => this == other;
    public override bool Equals(object obj) => obj is Line l && this == l;
    public override int GetHashCode() => m_from.GetHashCode() ^ (m_to.GetHashCode() * 31);
    public override string ToString() => m_from + "," + m_to;
  }

  /// <summary>An ordered list of points joined by straight segments.</summary>
  [Serializable]
  public partial class Polyline : Point3dList
  {
    public Polyline() { }
    public Polyline(int initialCapacity) : base(initialCapacity) { }
    public Polyline(IEnumerable<Point3d> collection) : base(collection) { }
    /// <summary>
    /// RhinoCommon also rejects a polyline that has a zero-length segment, but this stub accepts
    /// repeated consecutive points as long as there are at least two points and every point is
    /// valid.
    /// </summary>
    public bool IsValid => Count >= 2 && TrueForAll(p => p.IsValid);
    public int SegmentCount => Math.Max(0, Count - 1);
    public bool IsClosed => Count >= 4 && this[0].DistanceTo(this[Count - 1]) <= RhinoMath.ZeroTolerance;
    public double Length { get { double l = 0; for (int i = 1; i < Count; i++) l += this[i - 1].DistanceTo(this[i]); return l; } }
    public Line SegmentAt(int index) => new Line(this[index], this[index + 1]);
    public Line[] GetSegments() { var s = new Line[SegmentCount]; for (int i = 0; i < s.Length; i++) s[i] = SegmentAt(i); return s; }
    public Point3d PointAt(double t)
    {
      if (Count == 0) return Point3d.Unset;
      int i = (int)Math.Floor(t);
      if (i < 0) i = 0; if (i >= Count - 1) i = Count - 2;
      if (i < 0) return this[0];
      return SegmentAt(i).PointAt(t - i);
    }
    public Point3d CenterPoint()
    {
      if (Count == 0) return Point3d.Unset;
      // This stub takes the centre as the plain average of the vertices, and leaves out the
      // duplicate closing point when the polyline is closed. RhinoCommon weights each segment
      // midpoint by its segment length, so the two results differ when the vertices are unevenly
      // spaced.
      int n = IsClosed ? Count - 1 : Count; var c = new Point3d();
      for (int i = 0; i < n; i++) c += this[i];
      return c / n;
    }
    public double ClosestParameter(Point3d testPoint)
    {
      double best = double.MaxValue, bestT = 0;
      for (int i = 0; i < SegmentCount; i++)
      {
        var seg = SegmentAt(i); double t = RhinoMath.Clamp(seg.ClosestParameter(testPoint), 0, 1);
        double d = seg.PointAt(t).DistanceTo(testPoint);
        if (d < best) { best = d; bestT = i + t; }
      }
      return bestT;
    }
    public Point3d ClosestPoint(Point3d testPoint) => PointAt(ClosestParameter(testPoint));
    public bool Transform(Transform xform) { for (int i = 0; i < Count; i++) this[i] = xform * this[i]; return true; }
    public PolylineCurve ToPolylineCurve() => new PolylineCurve(this);
    public NurbsCurve ToNurbsCurve() => NurbsCurve.CreateFromPolyline(this);
    public Polyline Duplicate() => new Polyline(this);
  }
}
