// Stand-in for RhinoCommon's Rhino.Geometry.Plane: a real orthonormal frame (origin and three axes).
using System;

namespace Rhino.Geometry
{
  [Serializable]
  public partial struct Plane : IEquatable<Plane>
  {
    Point3d m_origin; Vector3d m_x, m_y, m_z;

    public Plane(Plane other) { this = other; }
    /// <summary>Z along the normal; X from the openNURBS perpendicular rule; Y = Z × X.</summary>
    public Plane(Point3d origin, Vector3d normal)
    {
      m_origin = origin;
      m_z = normal; m_z.Unitize();
      m_x = new Vector3d(); m_x.PerpendicularTo(m_z); m_x.Unitize();
      m_y = Vector3d.CrossProduct(m_z, m_x); m_y.Unitize();
    }
    /// <summary>X along xDirection; Y is yDirection made perpendicular to X; Z = X × Y.</summary>
    public Plane(Point3d origin, Vector3d xDirection, Vector3d yDirection)
    {
      m_origin = origin;
      m_x = xDirection; m_x.Unitize();
      m_y = yDirection - (yDirection * m_x) * m_x; m_y.Unitize();
      m_z = Vector3d.CrossProduct(m_x, m_y); m_z.Unitize();
      if (m_z.IsZero || !m_x.IsUnitVector || !m_y.IsUnitVector) { m_x = m_y = m_z = Vector3d.Unset; }
    }
    /// <summary>From three points: origin, a point on the X axis, a point on the XY side.</summary>
    public Plane(Point3d origin, Point3d xPoint, Point3d yPoint) : this(origin, xPoint - origin, yPoint - origin) { }
    /// <summary>From the equation ax + by + cz + d = 0.</summary>
    public Plane(double a, double b, double c, double d)
      : this(new Point3d(0, 0, 0) - new Vector3d(a, b, c) * (d / (a * a + b * b + c * c)), new Vector3d(a, b, c)) { }

    public static Plane WorldXY => new Plane { m_origin = Point3d.Origin, m_x = Vector3d.XAxis, m_y = Vector3d.YAxis, m_z = Vector3d.ZAxis };
    public static Plane WorldYZ => new Plane { m_origin = Point3d.Origin, m_x = Vector3d.YAxis, m_y = Vector3d.ZAxis, m_z = Vector3d.XAxis };
    public static Plane WorldZX => new Plane { m_origin = Point3d.Origin, m_x = Vector3d.ZAxis, m_y = Vector3d.XAxis, m_z = Vector3d.YAxis };
    public static Plane Unset => new Plane { m_origin = Point3d.Unset, m_x = Vector3d.Unset, m_y = Vector3d.Unset, m_z = Vector3d.Unset };

    public Point3d Origin { get => m_origin; set => m_origin = value; }
    public double OriginX { get => m_origin.X; set => m_origin.X = value; }
    public double OriginY { get => m_origin.Y; set => m_origin.Y = value; }
    public double OriginZ { get => m_origin.Z; set => m_origin.Z = value; }
    public Vector3d XAxis { get => m_x; set => m_x = value; }
    public Vector3d YAxis { get => m_y; set => m_y = value; }
    public Vector3d ZAxis { get => m_z; set => m_z = value; }
    public Vector3d Normal => m_z;

    public bool IsValid
    {
      get
      {
        if (!m_origin.IsValid || !m_x.IsUnitVector || !m_y.IsUnitVector || !m_z.IsUnitVector) return false;
        const double tol = RhinoMath.SqrtEpsilon;
        if (Math.Abs(m_x * m_y) > tol || Math.Abs(m_y * m_z) > tol || Math.Abs(m_z * m_x) > tol) return false;
        return (Vector3d.CrossProduct(m_x, m_y) - m_z).Length <= 1e-6;
      }
    }

    public Point3d PointAt(double u, double v) => m_origin + u * m_x + v * m_y;
    public Point3d PointAt(double u, double v, double w) => m_origin + u * m_x + v * m_y + w * m_z;
    public bool ClosestParameter(Point3d testPoint, out double s, out double t)
    {
      var d = testPoint - m_origin;
      s = d * m_x; t = d * m_y;
      return IsValid;
    }
    public Point3d ClosestPoint(Point3d testPoint) { ClosestParameter(testPoint, out var s, out var t); return PointAt(s, t); }
    public double DistanceTo(Point3d testPoint) => (testPoint - m_origin) * m_z;
    public bool RemapToPlaneSpace(Point3d ptSample, out Point3d ptPlane)
    {
      var d = ptSample - m_origin;
      ptPlane = new Point3d(d * m_x, d * m_y, d * m_z);
      return IsValid;
    }
    /// <summary>The four coefficients a, b, c, d of ax + by + cz + d = 0 (a, b, c the unit normal).</summary>
    public double[] GetPlaneEquation()
    {
      var n = m_z;
      return new[] { n.X, n.Y, n.Z, -(n.X * m_origin.X + n.Y * m_origin.Y + n.Z * m_origin.Z) };
    }
    public bool Transform(Transform xform)
    {
      if (!xform.IsValid) return false;
      var o = xform * m_origin;
      var px = xform * (m_origin + m_x);
      var py = xform * (m_origin + m_y);
      var p = new Plane(o, px - o, py - o);
      if (!p.m_x.IsValid) return false;
      this = p;
      return true;
    }
    public bool Translate(Vector3d delta) { m_origin += delta; return true; }
    public bool Rotate(double angle, Vector3d axis) => Rotate(angle, axis, m_origin);
    public bool Rotate(double angle, Vector3d axis, Point3d centerOfRotation)
    {
      if (!axis.IsValid || axis.IsZero) return false;
      var r = Geometry.Transform.Rotation(angle, axis, centerOfRotation);
      m_origin = r * m_origin;
      m_x = r * m_x; m_y = r * m_y; m_z = r * m_z;
      return true;
    }
    public void Flip() { var t = m_x; m_x = m_y; m_y = t; m_z = -m_z; }
    public Plane Clone() => this;
    public bool EpsilonEquals(Plane other, double epsilon) => m_origin.EpsilonEquals(other.m_origin, epsilon) && m_x.EpsilonEquals(other.m_x, epsilon) && m_y.EpsilonEquals(other.m_y, epsilon) && m_z.EpsilonEquals(other.m_z, epsilon);

    /// <summary>Frame matrix taking plane coordinates to world coordinates.</summary>
    internal Transform ToWorld()
    {
      var t = Geometry.Transform.Identity;
      t.M00 = m_x.X; t.M01 = m_y.X; t.M02 = m_z.X; t.M03 = m_origin.X;
      t.M10 = m_x.Y; t.M11 = m_y.Y; t.M12 = m_z.Y; t.M13 = m_origin.Y;
      t.M20 = m_x.Z; t.M21 = m_y.Z; t.M22 = m_z.Z; t.M23 = m_origin.Z;
      return t;
    }
    /// <summary>Inverse frame matrix (world to plane coordinates) for an orthonormal plane.</summary>
    internal Transform ToLocal()
    {
      var t = Geometry.Transform.Identity;
      t.M00 = m_x.X; t.M01 = m_x.Y; t.M02 = m_x.Z; t.M03 = -(m_x * (Vector3d)m_origin);
      t.M10 = m_y.X; t.M11 = m_y.Y; t.M12 = m_y.Z; t.M13 = -(m_y * (Vector3d)m_origin);
      t.M20 = m_z.X; t.M21 = m_z.Y; t.M22 = m_z.Z; t.M23 = -(m_z * (Vector3d)m_origin);
      return t;
    }

    public static bool operator ==(Plane a, Plane b) => a.m_origin == b.m_origin && a.m_x == b.m_x && a.m_y == b.m_y && a.m_z == b.m_z;
    public static bool operator !=(Plane a, Plane b) => !(a == b);
    public bool Equals(Plane other) => this == other;
    public override bool Equals(object obj) => obj is Plane p && this == p;
    public override int GetHashCode() => m_origin.GetHashCode() ^ m_z.GetHashCode();
    public override string ToString() => $"Origin={m_origin} XAxis={m_x}, YAxis={m_y}, ZAxis={m_z}";
  }
}
