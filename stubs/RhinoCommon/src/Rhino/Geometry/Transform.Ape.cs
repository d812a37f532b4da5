// Stand-in for RhinoCommon's Transform.SimilarityType and Transform.RigidType: the kind of an affine
// transform, read from its 3x3 part (M^T M a multiple of the identity; the sign of the determinant
// tells orientation).
using System;

namespace Rhino.Geometry
{
  public enum TransformSimilarityType { OrientationReversing = -1, NotSimilarity = 0, OrientationPreserving = 1 }
  public enum TransformRigidType { RigidReversing = -1, NotRigid = 0, Rigid = 1 }

  public partial struct Transform
  {
    /// <summary>The common squared scale of the axes when M^T M is a multiple of the identity, else NaN.</summary>
    double SimilarityScaleSquared()
    {
      if (!IsValid || M30 != 0 || M31 != 0 || M32 != 0 || M33 != 1) return double.NaN;
      var m = new double[3, 3] { { M00, M01, M02 }, { M10, M11, M12 }, { M20, M21, M22 } };
      var g = new double[3, 3];
      for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) for (int k = 0; k < 3; k++) g[i, j] += m[k, i] * m[k, j];
      double s = (g[0, 0] + g[1, 1] + g[2, 2]) / 3;
      if (s <= 0) return double.NaN;
      double tol = 1e-9 * s;
      for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) if (Math.Abs(g[i, j] - (i == j ? s : 0)) > tol) return double.NaN;
      return s;
    }

    public TransformSimilarityType SimilarityType
    {
      get
      {
        if (double.IsNaN(SimilarityScaleSquared())) return TransformSimilarityType.NotSimilarity;
        return Determinant > 0 ? TransformSimilarityType.OrientationPreserving : TransformSimilarityType.OrientationReversing;
      }
    }

    public TransformRigidType RigidType
    {
      get
      {
        var s = SimilarityScaleSquared();
        if (double.IsNaN(s) || Math.Abs(s - 1) > 1e-9) return TransformRigidType.NotRigid;
        return Determinant > 0 ? TransformRigidType.Rigid : TransformRigidType.RigidReversing;
      }
    }
  }

  public partial struct Circle
  {
    public bool Translate(Vector3d delta)
    {
      if (!delta.IsValid) return false;
      m_plane.Origin += delta;
      return true;
    }
  }
}
