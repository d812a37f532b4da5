// Stand-in for RhinoCommon's annotations (Rhino.Geometry.AnnotationBase, Dimension, LinearDimension, AngularDimension,
// OrdinateDimension, RadialDimension, Leader, TextEntity): their plane, points and text are kept in world coordinates
// and the measurements are computed; the text is the override or the measurement formatted with the style's
// resolution. Text layout is plain: a text's box is its lines times an average character width. ToString gives the
// type and the text shown.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Rhino.DocObjects;

namespace Rhino.Geometry
{
  public enum AnnotationType { Unset = 0, Aligned = 1, Angular = 2, Diameter = 3, Radius = 4, Rotated = 5, Ordinate = 6, ArcLen = 7, CenterMark = 8, Text = 9, Leader = 10, Angular3pt = 11 }

  [Flags]
  public enum TextJustification
  {
    None = 0, Left = 1, Center = 2, Right = 4, Bottom = 65536, Middle = 131072, Top = 262144,
    BottomLeft = Bottom | Left, BottomCenter = Bottom | Center, BottomRight = Bottom | Right,
    MiddleLeft = Middle | Left, MiddleCenter = Middle | Center, MiddleRight = Middle | Right,
    TopLeft = Top | Left, TopCenter = Top | Center, TopRight = Top | Right,
  }

  [Serializable]
  public abstract partial class AnnotationBase : GeometryBase
  {
    protected AnnotationBase() { }
    protected AnnotationBase(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    Plane m_plane = Plane.WorldXY;
    string m_text;
    double m_textHeight = RhinoMath.UnsetValue;
    DimensionStyle m_style;
    /// <summary>The defining points in world coordinates.</summary>
    protected internal Point3d[] m_points = new Point3d[0];

    public Plane Plane { get => m_plane; set => m_plane = value; }
    public abstract AnnotationType AnnotationType { get; }
    public override ObjectType ObjectType => ObjectType.Annotation;
    public override bool IsValid => m_plane.IsValid && m_points.All(p => p.IsValid);
    public DimensionStyle ParentDimensionStyle { get => m_style; set => m_style = value; }
    internal DimensionStyle Style => m_style ?? new DimensionStyle();
    /// <summary>The text shown: the text set, else what the annotation measures.</summary>
    public string PlainText { get => m_text ?? MeasuredText(); set => m_text = value; }
    public double TextHeight { get => RhinoMath.IsValidDouble(m_textHeight) ? m_textHeight : Style.TextHeight; set => m_textHeight = value; }
    internal virtual string MeasuredText() => "";

    internal override IEnumerable<Point3d> BoundingPoints() => m_points;
    internal override bool ApplyTransform(Transform xform)
    {
      var plane = m_plane;
      if (!plane.Transform(xform)) return false;
      m_plane = plane;
      for (int i = 0; i < m_points.Length; i++) m_points[i] = xform * m_points[i];
      return true;
    }
    internal override void OnDuplicated() { m_points = (Point3d[])m_points.Clone(); }
    public override string ToString() => GetType().Name + " \"" + PlainText + "\"";
  }

  [Serializable]
  public abstract partial class Dimension : AnnotationBase
  {
    protected Dimension() { }
    protected Dimension(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    public abstract double NumericValue { get; }
    /// <summary>
    /// Only the style's resolution is applied, as fixed decimals with a dot: 12.3456 at resolution
    /// 2 gives "12.35", and a negative resolution is treated as 0. Rhino's dimension text also
    /// applies the style's length factor, units, prefix, suffix and zero suppression, none of which
    /// this stub uses.
    /// </summary>
    internal string Format(double value, int decimals) => value.ToString("F" + Math.Max(0, decimals), CultureInfo.InvariantCulture);
    internal override string MeasuredText() => Format(NumericValue, Style.LengthResolution);
  }

  /// <summary>Measures the distance along its plane's X axis between two extension points.</summary>
  [Serializable]
  public partial class LinearDimension : Dimension
  {
    public LinearDimension() { }
    protected LinearDimension(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    public LinearDimension(Plane dimensionPlane, Point2d extensionLine1End, Point2d extensionLine2End, Point2d pointOnDimensionLine)
    {
      Plane = dimensionPlane;
      m_points = new[] { extensionLine1End, extensionLine2End, pointOnDimensionLine }.Select(p => dimensionPlane.PointAt(p.X, p.Y)).ToArray();
    }
    public bool Aligned { get; set; }
    public override AnnotationType AnnotationType => Aligned ? AnnotationType.Aligned : AnnotationType.Rotated;
    Point2d Local(int i) { Plane.ClosestParameter(m_points[i], out var s, out var t); return new Point2d(s, t); }
    public Point2d ExtensionLine1End => Local(0);
    public Point2d ExtensionLine2End => Local(1);
    public override double NumericValue => Math.Abs(ExtensionLine2End.X - ExtensionLine1End.X);
  }

  /// <summary>Measures the angle of an arc, in degrees; its dimension line is the arc moved out by the offset.</summary>
  [Serializable]
  public partial class AngularDimension : Dimension
  {
    double m_angle;
    public AngularDimension() { }
    protected AngularDimension(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    public AngularDimension(Arc arc, double offset)
    {
      Plane = arc.Plane;
      m_angle = arc.Angle;
      var line = new Arc(new Circle(arc.Plane, arc.Radius + offset), arc.AngleDomain);
      m_points = new[] { arc.Center, arc.StartPoint, arc.EndPoint, line.MidPoint };
    }
    public override AnnotationType AnnotationType => AnnotationType.Angular;
    public override double NumericValue => RhinoMath.ToDegrees(m_angle);
    internal override string MeasuredText() => Format(NumericValue, Style.AngleResolution) + "°";
  }

  /// <summary>Measures the distance from the base point to the defining point along its plane's X or Y axis.</summary>
  [Serializable]
  public partial class OrdinateDimension : Dimension
  {
    public enum MeasuredDirection { Unset = 0, Xaxis = 1, Yaxis = 2 }
    MeasuredDirection m_direction;
    public OrdinateDimension() { }
    protected OrdinateDimension(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    public static OrdinateDimension Create(DimensionStyle dimStyle, Plane plane, MeasuredDirection direction, Point3d basepoint, Point3d defpoint, Point3d leaderpoint, double kinkoffset1, double kinkoffset2)
    {
      if (!plane.IsValid || !basepoint.IsValid || !defpoint.IsValid || !leaderpoint.IsValid) return null;
      return new OrdinateDimension
      {
        Plane = plane, ParentDimensionStyle = dimStyle, m_direction = direction,
        m_points = new[] { basepoint, defpoint, leaderpoint }, KinkOffset1 = kinkoffset1, KinkOffset2 = kinkoffset2,
      };
    }
    public MeasuredDirection Direction => m_direction;
    public double KinkOffset1 { get; set; }
    public double KinkOffset2 { get; set; }
    public override AnnotationType AnnotationType => AnnotationType.Ordinate;
    public override double NumericValue => Math.Abs((m_points[1] - m_points[0]) * (m_direction == MeasuredDirection.Yaxis ? Plane.YAxis : Plane.XAxis));
  }

  /// <summary>Measures a radius, or a diameter, from its center to a point on the circle (in its plane).</summary>
  [Serializable]
  public partial class RadialDimension : Dimension
  {
    AnnotationType m_type;
    public RadialDimension() { }
    protected RadialDimension(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    public static RadialDimension Create(DimensionStyle dimStyle, AnnotationType dimtype, Plane plane, Point3d centerpoint, Point3d radiuspoint, Point3d dimlinepoint)
    {
      if (dimtype != AnnotationType.Radius && dimtype != AnnotationType.Diameter) return null;
      if (!plane.IsValid || !centerpoint.IsValid || !radiuspoint.IsValid || !dimlinepoint.IsValid) return null;
      return new RadialDimension { Plane = plane, ParentDimensionStyle = dimStyle, m_type = dimtype, m_points = new[] { centerpoint, radiuspoint, dimlinepoint } };
    }
    public override AnnotationType AnnotationType => m_type;
    public bool IsDiameterDimension => m_type == AnnotationType.Diameter;
    public override double NumericValue
    {
      get
      {
        Plane.ClosestParameter(m_points[0], out var s0, out var t0);
        Plane.ClosestParameter(m_points[1], out var s1, out var t1);
        var radius = Math.Sqrt((s1 - s0) * (s1 - s0) + (t1 - t0) * (t1 - t0));
        return IsDiameterDimension ? 2 * radius : radius;
      }
    }
    internal override string MeasuredText() => (IsDiameterDimension ? "Ø" : "R") + base.MeasuredText();
  }

  /// <summary>A text with a polyline pointing at something; its points are projected onto its plane.</summary>
  [Serializable]
  public partial class Leader : AnnotationBase
  {
    public Leader() { }
    protected Leader(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    public static Leader Create(string text, Plane plane, DimensionStyle dimstyle, Point3d[] points)
    {
      if (!plane.IsValid || points == null || points.Length < 2) return null;
      return new Leader { Plane = plane, ParentDimensionStyle = dimstyle, PlainText = text, m_points = points.Select(p => plane.ClosestPoint(p)).ToArray() };
    }
    public override AnnotationType AnnotationType => AnnotationType.Leader;
    public Point3d[] Points3D => (Point3d[])m_points.Clone();
  }

  /// <summary>A text on a plane; its box is its lines of text at the text height (wrapped at the width when wrapped).</summary>
  [Serializable]
  public partial class TextEntity : AnnotationBase
  {
    public TextEntity() { }
    protected TextEntity(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    public static TextEntity Create(string text, Plane plane, DimensionStyle style, bool wrapped, double rectWidth, double rotationRadians)
    {
      if (!plane.IsValid) return null;
      if (rotationRadians != 0) plane.Rotate(rotationRadians, plane.ZAxis);
      return new TextEntity { Plane = plane, ParentDimensionStyle = style, PlainText = text ?? "", TextIsWrapped = wrapped, FormatWidth = rectWidth };
    }
    public override AnnotationType AnnotationType => AnnotationType.Text;
    public TextJustification Justification { get; set; } = TextJustification.BottomLeft;
    public bool TextIsWrapped { get; set; }
    public double FormatWidth { get; set; }
    /// <summary>
    /// Take the lines "AB" and "C" at text height 2. The widest line has 2 characters, so the box
    /// is 2 × 0.6 × 2 = 2.4 wide and 2 lines × 2 = 4 high. Its corner is always at the plane
    /// origin, whatever Justification says, while in Rhino the justification places the text around
    /// that point.
    /// </summary>
    internal override IEnumerable<Point3d> BoundingPoints()
    {
      var lines = PlainText.Split('\n');
      double width = lines.Max(l => l.Length) * 0.6 * TextHeight;
      // Wrapping only caps the width (to 2 in the example above when FormatWidth is 2) and leaves
      // the height set by the count of '\n' breaks. Rhino's wrapping moves long lines onto new
      // ones, so its box grows taller instead.
      if (TextIsWrapped && FormatWidth > 0 && width > FormatWidth) width = FormatWidth;
      double height = lines.Length * TextHeight;
      yield return Plane.Origin;
      yield return Plane.PointAt(width, height);
    }
  }
}
