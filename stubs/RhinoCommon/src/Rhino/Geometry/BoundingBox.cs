// Stand-in for RhinoCommon's Rhino.Geometry.BoundingBox: real axis-aligned box arithmetic.
using System;
using System.Collections.Generic;

namespace Rhino.Geometry
{
  [Serializable]
  public partial struct BoundingBox
  {
    Point3d m_min, m_max;
    public BoundingBox(Point3d min, Point3d max) { m_min = min; m_max = max; }
    public BoundingBox(double minX, double minY, double minZ, double maxX, double maxY, double maxZ)
    { m_min = new Point3d(minX, minY, minZ); m_max = new Point3d(maxX, maxY, maxZ); }
    public BoundingBox(IEnumerable<Point3d> points) : this(points, Geometry.Transform.Identity) { }
    public BoundingBox(IEnumerable<Point3d> points, Transform xform)
    {
      m_min = new Point3d(1, 1, 1); m_max = new Point3d(-1, -1, -1);
      bool first = true;
      if (points == null) return;
      foreach (var p0 in points)
      {
        if (!p0.IsValid) continue;
        var p = xform.IsIdentity ? p0 : xform * p0;
        if (first) { m_min = m_max = p; first = false; }
        else Union(p);
      }
    }
    public static BoundingBox Empty => new BoundingBox(new Point3d(1, 1, 1), new Point3d(-1, -1, -1));
    public static BoundingBox Unset => new BoundingBox(Point3d.Unset, Point3d.Unset);
    public Point3d Min { get => m_min; set => m_min = value; }
    public Point3d Max { get => m_max; set => m_max = value; }
    public bool IsValid => m_min.IsValid && m_max.IsValid && m_min.X <= m_max.X && m_min.Y <= m_max.Y && m_min.Z <= m_max.Z;
    public Point3d Center => 0.5 * (m_min + m_max);
    public Vector3d Diagonal => m_max - m_min;
    public double Volume { get { if (!IsValid) return 0; var d = Diagonal; return d.X * d.Y * d.Z; } }
    public double Area { get { if (!IsValid) return 0; var d = Diagonal; return 2 * (d.X * d.Y + d.Y * d.Z + d.Z * d.X); } }

    /// <summary>Corners: bottom face counter-clockwise from Min, then the top face.</summary>
    public Point3d[] GetCorners()
    {
      if (!IsValid) return null;
      double x0 = m_min.X, y0 = m_min.Y, z0 = m_min.Z, x1 = m_max.X, y1 = m_max.Y, z1 = m_max.Z;
      return new[]
      {
        new Point3d(x0, y0, z0), new Point3d(x1, y0, z0), new Point3d(x1, y1, z0), new Point3d(x0, y1, z0),
        new Point3d(x0, y0, z1), new Point3d(x1, y0, z1), new Point3d(x1, y1, z1), new Point3d(x0, y1, z1),
      };
    }
    public Point3d Corner(bool minX, bool minY, bool minZ) => new Point3d(minX ? m_min.X : m_max.X, minY ? m_min.Y : m_max.Y, minZ ? m_min.Z : m_max.Z);
    public Point3d PointAt(double tx, double ty, double tz) => new Point3d(m_min.X + tx * (m_max.X - m_min.X), m_min.Y + ty * (m_max.Y - m_min.Y), m_min.Z + tz * (m_max.Z - m_min.Z));
    public Point3d ClosestPoint(Point3d p) => new Point3d(RhinoMath.Clamp(p.X, m_min.X, m_max.X), RhinoMath.Clamp(p.Y, m_min.Y, m_max.Y), RhinoMath.Clamp(p.Z, m_min.Z, m_max.Z));
    public bool Contains(Point3d p) => Contains(p, false);
    public bool Contains(Point3d p, bool strict) => IsValid && (strict
      ? p.X > m_min.X && p.Y > m_min.Y && p.Z > m_min.Z && p.X < m_max.X && p.Y < m_max.Y && p.Z < m_max.Z
      : p.X >= m_min.X && p.Y >= m_min.Y && p.Z >= m_min.Z && p.X <= m_max.X && p.Y <= m_max.Y && p.Z <= m_max.Z);
    public bool Contains(BoundingBox box) => Contains(box.Min) && Contains(box.Max);
    public void Union(Point3d p)
    {
      if (!p.IsValid) return;
      if (!IsValid) { m_min = m_max = p; return; }
      m_min = new Point3d(Math.Min(m_min.X, p.X), Math.Min(m_min.Y, p.Y), Math.Min(m_min.Z, p.Z));
      m_max = new Point3d(Math.Max(m_max.X, p.X), Math.Max(m_max.Y, p.Y), Math.Max(m_max.Z, p.Z));
    }
    public void Union(BoundingBox other) { if (!other.IsValid) return; Union(other.Min); Union(other.Max); }
    public static BoundingBox Union(BoundingBox a, BoundingBox b) { var r = a; r.Union(b); return r; }
    public static BoundingBox Union(BoundingBox a, Point3d p) { var r = a; r.Union(p); return r; }
    public static BoundingBox Intersection(BoundingBox a, BoundingBox b)
    {
      var r = new BoundingBox(Math.Max(a.Min.X, b.Min.X), Math.Max(a.Min.Y, b.Min.Y), Math.Max(a.Min.Z, b.Min.Z),
        Math.Min(a.Max.X, b.Max.X), Math.Min(a.Max.Y, b.Max.Y), Math.Min(a.Max.Z, b.Max.Z));
      return r.IsValid ? r : Empty;
    }
    public void Inflate(double amount) => Inflate(amount, amount, amount);
    public void Inflate(double x, double y, double z) { m_min = new Point3d(m_min.X - x, m_min.Y - y, m_min.Z - z); m_max = new Point3d(m_max.X + x, m_max.Y + y, m_max.Z + z); }
    public bool MakeValid()
    {
      if (!m_min.IsValid || !m_max.IsValid) return false;
      var a = m_min; var b = m_max;
      m_min = new Point3d(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Min(a.Z, b.Z));
      m_max = new Point3d(Math.Max(a.X, b.X), Math.Max(a.Y, b.Y), Math.Max(a.Z, b.Z));
      return true;
    }
    public bool Transform(Transform xform)
    {
      if (!IsValid) return false;
      this = new BoundingBox(GetCorners(), xform);
      return true;
    }
    public Brep ToBrep() => IsValid ? Brep.CreateFromBox(this) : null;
    public override string ToString() => Min + " - " + Max;
  }
}
