// Stand-in for RhinoCommon's Rhino.Geometry.Transform: a real 4x4 matrix (row-major, column vectors).
using System;

namespace Rhino.Geometry
{
  [Serializable]
  public partial struct Transform : IEquatable<Transform>
  {
    public double M00, M01, M02, M03, M10, M11, M12, M13, M20, M21, M22, M23, M30, M31, M32, M33;

    public Transform(double diagonalValue) : this()
    {
      M00 = M11 = M22 = diagonalValue; M33 = 1.0;
    }
    public static Transform Identity => new Transform(1.0);
    public static Transform Unset
    {
      get
      {
        var t = new Transform();
        for (int r = 0; r < 4; r++) for (int c = 0; c < 4; c++) t[r, c] = RhinoMath.UnsetValue;
        return t;
      }
    }

    public double this[int row, int column]
    {
      get
      {
        switch (row * 4 + column)
        {
          case 0: return M00; case 1: return M01; case 2: return M02; case 3: return M03;
          case 4: return M10; case 5: return M11; case 6: return M12; case 7: return M13;
          case 8: return M20; case 9: return M21; case 10: return M22; case 11: return M23;
          case 12: return M30; case 13: return M31; case 14: return M32; case 15: return M33;
          default: throw new IndexOutOfRangeException();
        }
      }
      set
      {
        switch (row * 4 + column)
        {
          case 0: M00 = value; break; case 1: M01 = value; break; case 2: M02 = value; break; case 3: M03 = value; break;
          case 4: M10 = value; break; case 5: M11 = value; break; case 6: M12 = value; break; case 7: M13 = value; break;
          case 8: M20 = value; break; case 9: M21 = value; break; case 10: M22 = value; break; case 11: M23 = value; break;
          case 12: M30 = value; break; case 13: M31 = value; break; case 14: M32 = value; break; case 15: M33 = value; break;
          default: throw new IndexOutOfRangeException();
        }
      }
    }

    public bool IsValid
    {
      get
      {
        for (int r = 0; r < 4; r++) for (int c = 0; c < 4; c++) if (!RhinoMath.IsValidDouble(this[r, c])) return false;
        return true;
      }
    }
    public bool IsIdentity => this == Identity;
    public bool IsZero { get { for (int r = 0; r < 4; r++) for (int c = 0; c < 4; c++) if (this[r, c] != 0) return false; return true; } }
    public double Determinant
    {
      get
      {
        var m = ToArray(); double det = 1;
        for (int i = 0; i < 4; i++)
        {
          int p = i; for (int r = i + 1; r < 4; r++) if (Math.Abs(m[r, i]) > Math.Abs(m[p, i])) p = r;
          if (m[p, i] == 0) return 0;
          if (p != i) { for (int c = 0; c < 4; c++) { var t = m[i, c]; m[i, c] = m[p, c]; m[p, c] = t; } det = -det; }
          det *= m[i, i];
          for (int r = i + 1; r < 4; r++) { var f = m[r, i] / m[i, i]; for (int c = i; c < 4; c++) m[r, c] -= f * m[i, c]; }
        }
        return det;
      }
    }

    double[,] ToArray() { var a = new double[4, 4]; for (int r = 0; r < 4; r++) for (int c = 0; c < 4; c++) a[r, c] = this[r, c]; return a; }

    public static Transform Translation(Vector3d motion) => Translation(motion.X, motion.Y, motion.Z);
    public static Transform Translation(double dx, double dy, double dz) { var t = Identity; t.M03 = dx; t.M13 = dy; t.M23 = dz; return t; }
    public static Transform Scale(Point3d anchor, double scaleFactor)
    {
      var p = Plane.WorldXY; p.Origin = anchor;
      return Scale(p, scaleFactor, scaleFactor, scaleFactor);
    }
    public static Transform Scale(Plane plane, double xScale, double yScale, double zScale)
    {
      var s = Identity; s.M00 = xScale; s.M11 = yScale; s.M22 = zScale;
      return plane.ToWorld() * s * plane.ToLocal();
    }
    /// <summary>Rodrigues rotation about an axis through a center point.</summary>
    public static Transform Rotation(double angleRadians, Vector3d rotationAxis, Point3d rotationCenter)
      => Rotation(Math.Sin(angleRadians), Math.Cos(angleRadians), rotationAxis, rotationCenter);
    public static Transform Rotation(double angleRadians, Point3d rotationCenter) => Rotation(angleRadians, Vector3d.ZAxis, rotationCenter);
    public static Transform Rotation(double sinAngle, double cosAngle, Vector3d rotationAxis, Point3d rotationCenter)
    {
      var a = rotationAxis; a.Unitize();
      double s = sinAngle, c = cosAngle, t = 1 - c;
      var r = Identity;
      r.M00 = t * a.X * a.X + c; r.M01 = t * a.X * a.Y - s * a.Z; r.M02 = t * a.X * a.Z + s * a.Y;
      r.M10 = t * a.X * a.Y + s * a.Z; r.M11 = t * a.Y * a.Y + c; r.M12 = t * a.Y * a.Z - s * a.X;
      r.M20 = t * a.X * a.Z - s * a.Y; r.M21 = t * a.Y * a.Z + s * a.X; r.M22 = t * a.Z * a.Z + c;
      var ctr = (Vector3d)rotationCenter;
      var moved = r * ctr;
      r.M03 = ctr.X - moved.X; r.M13 = ctr.Y - moved.Y; r.M23 = ctr.Z - moved.Z;
      return r;
    }
    /// <summary>Rotation taking startDirection to endDirection about their common perpendicular.</summary>
    public static Transform Rotation(Vector3d startDirection, Vector3d endDirection, Point3d rotationCenter)
    {
      var a = startDirection; var b = endDirection;
      if (!a.Unitize() || !b.Unitize()) return Identity;
      var axis = Vector3d.CrossProduct(a, b);
      double sin = axis.Length, cos = a * b;
      if (sin < RhinoMath.ZeroTolerance)
      {
        if (cos > 0) return Identity;
        axis = new Vector3d(); axis.PerpendicularTo(a);
        return Rotation(0.0, -1.0, axis, rotationCenter);
      }
      return Rotation(sin, cos, axis, rotationCenter);
    }
    /// <summary>Maps the plane "from" onto the plane "to" (a point with plane coordinates (u,v,w) in "from" keeps them in "to").</summary>
    public static Transform PlaneToPlane(Plane planeFrom, Plane planeTo) => planeTo.ToWorld() * planeFrom.ToLocal();
    /// <summary>Changes coordinates relative to plane0 into coordinates relative to plane1.</summary>
    public static Transform ChangeBasis(Plane plane0, Plane plane1) => plane1.ToLocal() * plane0.ToWorld();
    public static Transform Mirror(Plane mirrorPlane)
    {
      var n = mirrorPlane.Normal; n.Unitize();
      var t = Identity;
      t.M00 = 1 - 2 * n.X * n.X; t.M01 = -2 * n.X * n.Y; t.M02 = -2 * n.X * n.Z;
      t.M10 = -2 * n.Y * n.X; t.M11 = 1 - 2 * n.Y * n.Y; t.M12 = -2 * n.Y * n.Z;
      t.M20 = -2 * n.Z * n.X; t.M21 = -2 * n.Z * n.Y; t.M22 = 1 - 2 * n.Z * n.Z;
      var o = (Vector3d)mirrorPlane.Origin; double d = 2 * (o * n);
      t.M03 = d * n.X; t.M13 = d * n.Y; t.M23 = d * n.Z;
      return t;
    }
    public static Transform Multiply(Transform a, Transform b) => a * b;

    public bool TryGetInverse(out Transform inverseTransform)
    {
      inverseTransform = Unset;
      if (!IsValid) return false;
      var a = ToArray(); var inv = Identity.ToArray();
      for (int i = 0; i < 4; i++)
      {
        int p = i; for (int r = i + 1; r < 4; r++) if (Math.Abs(a[r, i]) > Math.Abs(a[p, i])) p = r;
        if (Math.Abs(a[p, i]) < 1e-300) return false;
        for (int c = 0; c < 4; c++) { var t = a[i, c]; a[i, c] = a[p, c]; a[p, c] = t; t = inv[i, c]; inv[i, c] = inv[p, c]; inv[p, c] = t; }
        double d = a[i, i];
        for (int c = 0; c < 4; c++) { a[i, c] /= d; inv[i, c] /= d; }
        for (int r = 0; r < 4; r++)
        {
          if (r == i) continue;
          double f = a[r, i];
          if (f == 0) continue;
          for (int c = 0; c < 4; c++) { a[r, c] -= f * a[i, c]; inv[r, c] -= f * inv[i, c]; }
        }
      }
      var res = new Transform();
      for (int r = 0; r < 4; r++) for (int c = 0; c < 4; c++) res[r, c] = inv[r, c];
      inverseTransform = res;
      return true;
    }

    public static Transform operator *(Transform a, Transform b)
    {
      var t = new Transform();
      for (int r = 0; r < 4; r++)
        for (int c = 0; c < 4; c++)
          t[r, c] = a[r, 0] * b[0, c] + a[r, 1] * b[1, c] + a[r, 2] * b[2, c] + a[r, 3] * b[3, c];
      return t;
    }
    public static Point3d operator *(Transform m, Point3d p)
    {
      double x = m.M00 * p.X + m.M01 * p.Y + m.M02 * p.Z + m.M03;
      double y = m.M10 * p.X + m.M11 * p.Y + m.M12 * p.Z + m.M13;
      double z = m.M20 * p.X + m.M21 * p.Y + m.M22 * p.Z + m.M23;
      double w = m.M30 * p.X + m.M31 * p.Y + m.M32 * p.Z + m.M33;
      if (w != 0 && w != 1) { x /= w; y /= w; z /= w; }
      return new Point3d(x, y, z);
    }
    public static Vector3d operator *(Transform m, Vector3d v)
      => new Vector3d(m.M00 * v.X + m.M01 * v.Y + m.M02 * v.Z, m.M10 * v.X + m.M11 * v.Y + m.M12 * v.Z, m.M20 * v.X + m.M21 * v.Y + m.M22 * v.Z);
    public static bool operator ==(Transform a, Transform b) { for (int r = 0; r < 4; r++) for (int c = 0; c < 4; c++) if (a[r, c] != b[r, c]) return false; return true; }
    public static bool operator !=(Transform a, Transform b) => !(a == b);
    public bool Equals(Transform other) => this == other;
    public override bool Equals(object obj) => obj is Transform t && this == t;
    public override int GetHashCode() => M00.GetHashCode() ^ M11.GetHashCode() ^ M22.GetHashCode() ^ M03.GetHashCode() ^ M13.GetHashCode() ^ M23.GetHashCode();
    public override string ToString() => $"R0=({M00},{M01},{M02},{M03}), R1=({M10},{M11},{M12},{M13}), R2=({M20},{M21},{M22},{M23}), R3=({M30},{M31},{M32},{M33})";
  }
}
