// Stand-in for RhinoCommon's Rhino.Geometry.Interval: real arithmetic.
using System;
using System.Globalization;

namespace Rhino.Geometry
{
  [Serializable]
  public partial struct Interval : IEquatable<Interval>
  {
    double m_t0, m_t1;
    public Interval(double t0, double t1) { m_t0 = t0; m_t1 = t1; }
    public Interval(Interval other) { m_t0 = other.m_t0; m_t1 = other.m_t1; }
    public static Interval Unset => new Interval(RhinoMath.UnsetValue, RhinoMath.UnsetValue);
    public double T0 { get => m_t0; set => m_t0 = value; }
    public double T1 { get => m_t1; set => m_t1 = value; }
    public double this[int index] { get => index == 0 ? m_t0 : m_t1; set { if (index == 0) m_t0 = value; else m_t1 = value; } }
    public double Min => Math.Min(m_t0, m_t1);
    public double Max => Math.Max(m_t0, m_t1);
    public double Mid => 0.5 * (m_t0 + m_t1);
    public double Length => m_t1 - m_t0;
    public bool IsValid => RhinoMath.IsValidDouble(m_t0) && RhinoMath.IsValidDouble(m_t1);
    public bool IsIncreasing => IsValid && m_t0 < m_t1;
    public double ParameterAt(double normalizedParameter) => m_t0 + normalizedParameter * (m_t1 - m_t0);
    public double NormalizedParameterAt(double t) => m_t1 == m_t0 ? 0 : (t - m_t0) / (m_t1 - m_t0);
    public bool IncludesParameter(double t) => t >= Min && t <= Max;
    public bool IncludesParameter(double t, bool strict) => strict ? t > Min && t < Max : IncludesParameter(t);
    public void Swap() { double t = m_t0; m_t0 = m_t1; m_t1 = t; }
    public void MakeIncreasing() { if (m_t0 > m_t1) Swap(); }
    public void Reverse() { double t = m_t0; m_t0 = -m_t1; m_t1 = -t; }
    public void Grow(double value)
    {
      if (!IsValid) { m_t0 = m_t1 = value; return; }
      if (m_t0 <= m_t1) { if (value < m_t0) m_t0 = value; else if (value > m_t1) m_t1 = value; }
      else { if (value > m_t0) m_t0 = value; else if (value < m_t1) m_t1 = value; }
    }
    public static Interval operator +(Interval a, double t) => new Interval(a.m_t0 + t, a.m_t1 + t);
    public static Interval operator -(Interval a, double t) => new Interval(a.m_t0 - t, a.m_t1 - t);
    public static Interval operator *(Interval a, double t) => new Interval(a.m_t0 * t, a.m_t1 * t);
    public static bool operator ==(Interval a, Interval b) => a.m_t0 == b.m_t0 && a.m_t1 == b.m_t1;
    public static bool operator !=(Interval a, Interval b) => !(a == b);
    public bool Equals(Interval other) => this == other;
    public override bool Equals(object obj) => obj is Interval i && this == i;
    public override int GetHashCode() => m_t0.GetHashCode() ^ (m_t1.GetHashCode() * 397);
    public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0},{1}", m_t0, m_t1);
  }
}
