// Stand-in for RhinoCommon's Rhino.Geometry points and vectors (Point3d, Point3f, Point2d, Vector3d, Vector3f): real arithmetic.
using System;
using System.Globalization;

namespace Rhino.Geometry
{
  [Serializable]
  public partial struct Point3d : IEquatable<Point3d>, IComparable<Point3d>
  {
    public double X, Y, Z;
    public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
    public Point3d(Point3d point) { X = point.X; Y = point.Y; Z = point.Z; }
    public Point3d(Vector3d vector) { X = vector.X; Y = vector.Y; Z = vector.Z; }
    public Point3d(Point3f point) { X = point.X; Y = point.Y; Z = point.Z; }

    public static Point3d Origin => new Point3d(0, 0, 0);
    public static Point3d Unset => new Point3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);
    public bool IsValid => RhinoMath.IsValidDouble(X) && RhinoMath.IsValidDouble(Y) && RhinoMath.IsValidDouble(Z);
    public double this[int index]
    {
      get => index == 0 ? X : index == 1 ? Y : index == 2 ? Z : throw new IndexOutOfRangeException();
      set { if (index == 0) X = value; else if (index == 1) Y = value; else if (index == 2) Z = value; else throw new IndexOutOfRangeException(); }
    }
    public double MaximumCoordinate => Math.Max(Math.Abs(X), Math.Max(Math.Abs(Y), Math.Abs(Z)));

    public double DistanceTo(Point3d other) => Math.Sqrt(DistanceToSquared(other));
    public double DistanceToSquared(Point3d other) { double dx = X - other.X, dy = Y - other.Y, dz = Z - other.Z; return dx * dx + dy * dy + dz * dz; }
    public void Transform(Transform xform) { this = xform * this; }
    public bool EpsilonEquals(Point3d other, double epsilon) => Math.Abs(X - other.X) <= epsilon && Math.Abs(Y - other.Y) <= epsilon && Math.Abs(Z - other.Z) <= epsilon;
    public static Point3d Add(Point3d a, Vector3d b) => a + b;
    public static Vector3d Subtract(Point3d a, Point3d b) => a - b;
    public static Point3d Multiply(Point3d p, double t) => p * t;

    public static Point3d operator +(Point3d a, Vector3d b) => new Point3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
    public static Point3d operator +(Vector3d b, Point3d a) => new Point3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
    public static Point3d operator +(Point3d a, Point3d b) => new Point3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
    public static Point3d operator -(Point3d a, Vector3d b) => new Point3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    public static Point3d operator -(Point3d a) => new Point3d(-a.X, -a.Y, -a.Z);
    public static Point3d operator *(Point3d p, double t) => new Point3d(p.X * t, p.Y * t, p.Z * t);
    public static Point3d operator *(double t, Point3d p) => new Point3d(p.X * t, p.Y * t, p.Z * t);
    public static Point3d operator /(Point3d p, double t) => new Point3d(p.X / t, p.Y / t, p.Z / t);
    public static bool operator ==(Point3d a, Point3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
    public static bool operator !=(Point3d a, Point3d b) => !(a == b);
    public static explicit operator Vector3d(Point3d p) => new Vector3d(p.X, p.Y, p.Z);
    public static implicit operator Point3d(Point3f p) => new Point3d(p.X, p.Y, p.Z);

    public bool Equals(Point3d other) => this == other;
    public override bool Equals(object obj) => obj is Point3d p && this == p;
    public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
    public int CompareTo(Point3d other) => X != other.X ? X.CompareTo(other.X) : Y != other.Y ? Y.CompareTo(other.Y) : Z.CompareTo(other.Z);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", X, Y, Z);

    /// <summary>Reads "x,y,z" or "x,y" (z = 0) in invariant culture.</summary>
    public static bool TryParse(string input, out Point3d result)
    {
      result = Unset;
      if (string.IsNullOrWhiteSpace(input)) return false;
      var parts = input.Split(',');
      if (parts.Length < 2 || parts.Length > 3) return false;
      var v = new double[3];
      for (int i = 0; i < parts.Length; i++)
        if (!double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out v[i])) return false;
      result = new Point3d(v[0], v[1], v[2]);
      return true;
    }
  }

  [Serializable]
  public partial struct Point3f : IEquatable<Point3f>
  {
    public float X, Y, Z;
    public Point3f(float x, float y, float z) { X = x; Y = y; Z = z; }
    public static Point3f Origin => new Point3f(0, 0, 0);
    public static Point3f Unset => new Point3f(RhinoMath.UnsetSingle, RhinoMath.UnsetSingle, RhinoMath.UnsetSingle);
    public bool IsValid => RhinoMath.IsValidSingle(X) && RhinoMath.IsValidSingle(Y) && RhinoMath.IsValidSingle(Z);
    public double DistanceTo(Point3f other) => ((Point3d)this).DistanceTo(other);
    public void Transform(Transform xform) { var p = xform * (Point3d)this; X = (float)p.X; Y = (float)p.Y; Z = (float)p.Z; }
    public static bool operator ==(Point3f a, Point3f b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
    public static bool operator !=(Point3f a, Point3f b) => !(a == b);
    public static explicit operator Point3f(Point3d p) => new Point3f((float)p.X, (float)p.Y, (float)p.Z);
    public bool Equals(Point3f other) => this == other;
    public override bool Equals(object obj) => obj is Point3f p && this == p;
    public override int GetHashCode() => ((Point3d)this).GetHashCode();
    public override string ToString() => ((Point3d)this).ToString();
  }

  [Serializable]
  public partial struct Point2d : IEquatable<Point2d>
  {
    public double X, Y;
    public Point2d(double x, double y) { X = x; Y = y; }
    public Point2d(Point3d point) { X = point.X; Y = point.Y; }
    public static Point2d Origin => new Point2d(0, 0);
    public static Point2d Unset => new Point2d(RhinoMath.UnsetValue, RhinoMath.UnsetValue);
    public bool IsValid => RhinoMath.IsValidDouble(X) && RhinoMath.IsValidDouble(Y);
    public double DistanceTo(Point2d other) => Math.Sqrt((X - other.X) * (X - other.X) + (Y - other.Y) * (Y - other.Y));
    public static Point2d operator +(Point2d a, Point2d b) => new Point2d(a.X + b.X, a.Y + b.Y);
    public static Point2d operator -(Point2d a, Point2d b) => new Point2d(a.X - b.X, a.Y - b.Y);
    public static Point2d operator *(Point2d a, double t) => new Point2d(a.X * t, a.Y * t);
    public static bool operator ==(Point2d a, Point2d b) => a.X == b.X && a.Y == b.Y;
    public static bool operator !=(Point2d a, Point2d b) => !(a == b);
    public bool Equals(Point2d other) => this == other;
    public override bool Equals(object obj) => obj is Point2d p && this == p;
    public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1}", X, Y);
  }

  [Serializable]
  public partial struct Vector3d : IEquatable<Vector3d>
  {
    public double X, Y, Z;
    public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
    public Vector3d(Vector3d vector) { X = vector.X; Y = vector.Y; Z = vector.Z; }
    public Vector3d(Point3d point) { X = point.X; Y = point.Y; Z = point.Z; }
    public Vector3d(Vector3f vector) { X = vector.X; Y = vector.Y; Z = vector.Z; }

    public static Vector3d Zero => new Vector3d(0, 0, 0);
    public static Vector3d XAxis => new Vector3d(1, 0, 0);
    public static Vector3d YAxis => new Vector3d(0, 1, 0);
    public static Vector3d ZAxis => new Vector3d(0, 0, 1);
    public static Vector3d Unset => new Vector3d(RhinoMath.UnsetValue, RhinoMath.UnsetValue, RhinoMath.UnsetValue);
    public double this[int index]
    {
      get => index == 0 ? X : index == 1 ? Y : index == 2 ? Z : throw new IndexOutOfRangeException();
      set { if (index == 0) X = value; else if (index == 1) Y = value; else if (index == 2) Z = value; else throw new IndexOutOfRangeException(); }
    }
    public bool IsValid => RhinoMath.IsValidDouble(X) && RhinoMath.IsValidDouble(Y) && RhinoMath.IsValidDouble(Z);
    public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
    public double SquareLength => X * X + Y * Y + Z * Z;
    public bool IsZero => X == 0 && Y == 0 && Z == 0;
    public bool IsTiny(double tolerance = RhinoMath.ZeroTolerance) => Math.Abs(X) <= tolerance && Math.Abs(Y) <= tolerance && Math.Abs(Z) <= tolerance;
    public bool IsUnitVector => IsValid && Math.Abs(Length - 1.0) <= RhinoMath.SqrtEpsilon;
    public double MaximumCoordinate => Math.Max(Math.Abs(X), Math.Max(Math.Abs(Y), Math.Abs(Z)));

    public bool Unitize()
    {
      double len = Length;
      if (!IsValid || len <= 0) return false;
      X /= len; Y /= len; Z /= len;
      return true;
    }
    public bool Reverse() { X = -X; Y = -Y; Z = -Z; return true; }
    public void Transform(Transform xform) { this = xform * this; }
    public bool Rotate(double angleRadians, Vector3d rotationAxis)
    {
      if (!rotationAxis.IsValid || rotationAxis.IsZero) return false;
      this = Geometry.Transform.Rotation(angleRadians, rotationAxis, Point3d.Origin) * this;
      return true;
    }
    /// <summary>Sets this to a vector perpendicular to <paramref name="other"/> (openNURBS rule: swap the two largest coordinates).</summary>
    public bool PerpendicularTo(Vector3d v)
    {
      int i, j, k; double a, b;
      double ax = Math.Abs(v.X), ay = Math.Abs(v.Y), az = Math.Abs(v.Z);
      if (ay > ax)
      {
        if (az > ay) { i = 2; j = 1; k = 0; a = v.Z; b = -v.Y; }
        else if (az >= ax) { i = 1; j = 2; k = 0; a = v.Y; b = -v.Z; }
        else { i = 1; j = 0; k = 2; a = v.Y; b = -v.X; }
      }
      else if (az > ax) { i = 2; j = 0; k = 1; a = v.Z; b = -v.X; }
      else if (az > ay) { i = 0; j = 2; k = 1; a = v.X; b = -v.Z; }
      else { i = 0; j = 1; k = 2; a = v.X; b = -v.Y; }
      this[i] = b; this[j] = a; this[k] = 0.0;
      return a != 0.0;
    }
    public bool EpsilonEquals(Vector3d other, double epsilon) => Math.Abs(X - other.X) <= epsilon && Math.Abs(Y - other.Y) <= epsilon && Math.Abs(Z - other.Z) <= epsilon;

    public static Vector3d CrossProduct(Vector3d a, Vector3d b) => new Vector3d(a.Y * b.Z - a.Z * b.Y, a.Z * b.X - a.X * b.Z, a.X * b.Y - a.Y * b.X);
    public static double Multiply(Vector3d a, Vector3d b) => a * b;
    public static Vector3d Multiply(Vector3d a, double t) => a * t;
    public static Vector3d Add(Vector3d a, Vector3d b) => a + b;
    public static Vector3d Subtract(Vector3d a, Vector3d b) => a - b;
    public static double VectorAngle(Vector3d a, Vector3d b)
    {
      if (!a.Unitize() || !b.Unitize()) return RhinoMath.UnsetValue;
      double d = RhinoMath.Clamp(a * b, -1.0, 1.0);
      return Math.Acos(d);
    }
    /// <summary>Angle in [0, 2π) measured counter-clockwise about the plane's normal.</summary>
    public static double VectorAngle(Vector3d a, Vector3d b, Plane plane)
    {
      double ax = a * plane.XAxis, ay = a * plane.YAxis, bx = b * plane.XAxis, by = b * plane.YAxis;
      double angle = Math.Atan2(by, bx) - Math.Atan2(ay, ax);
      if (angle < 0) angle += 2 * Math.PI;
      return angle;
    }

    public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
    public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    public static Vector3d operator -(Vector3d a) => new Vector3d(-a.X, -a.Y, -a.Z);
    public static double operator *(Vector3d a, Vector3d b) => a.X * b.X + a.Y * b.Y + a.Z * b.Z;
    public static Vector3d operator *(Vector3d a, double t) => new Vector3d(a.X * t, a.Y * t, a.Z * t);
    public static Vector3d operator *(double t, Vector3d a) => new Vector3d(a.X * t, a.Y * t, a.Z * t);
    public static Vector3d operator /(Vector3d a, double t) => new Vector3d(a.X / t, a.Y / t, a.Z / t);
    public static bool operator ==(Vector3d a, Vector3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
    public static bool operator !=(Vector3d a, Vector3d b) => !(a == b);
    public static explicit operator Point3d(Vector3d v) => new Point3d(v.X, v.Y, v.Z);
    public static implicit operator Vector3d(Vector3f v) => new Vector3d(v.X, v.Y, v.Z);

    public bool Equals(Vector3d other) => this == other;
    public override bool Equals(object obj) => obj is Vector3d v && this == v;
    public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397) ^ (Z.GetHashCode() * 7919);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1},{2}", X, Y, Z);
  }

  [Serializable]
  public partial struct Vector3f
  {
    public float X, Y, Z;
    public Vector3f(float x, float y, float z) { X = x; Y = y; Z = z; }
    public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
    public bool Unitize() { double l = Length; if (l <= 0) return false; X = (float)(X / l); Y = (float)(Y / l); Z = (float)(Z / l); return true; }
    public static explicit operator Vector3f(Vector3d v) => new Vector3f((float)v.X, (float)v.Y, (float)v.Z);
    public override string ToString() => ((Vector3d)this).ToString();
  }
}
