// Stand-in for RhinoCommon's ArcCurve.Trim: as in Rhino, a trimmed arc stays an arc (the part between the two
// parameters, keeping their values).
namespace Rhino.Geometry
{
  public partial class ArcCurve
  {
    public override Curve Trim(double t0, double t1)
    {
      if (t1 <= t0) return null;
      var arc = m_arc; var angles = m_arc.AngleDomain;
      arc.AngleDomain = new Interval(angles.ParameterAt(m_domain.NormalizedParameterAt(t0)), angles.ParameterAt(m_domain.NormalizedParameterAt(t1)));
      return new ArcCurve(arc, t0, t1);
    }
  }
}
