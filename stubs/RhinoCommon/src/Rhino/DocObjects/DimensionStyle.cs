// Stand-in for RhinoCommon's Rhino.DocObjects.DimensionStyle: the named text height and display resolutions that
// annotations take their text from.
using System;
using Rhino.Runtime;

namespace Rhino.DocObjects
{
  [Serializable]
  public partial class DimensionStyle : CommonObject
  {
    public DimensionStyle() { }
    protected DimensionStyle(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    public string Name { get; set; } = "Default";
    public Guid Id { get; set; } = Guid.NewGuid();
    public int Index { get; internal set; } = -1;
    public double TextHeight { get; set; } = 1.0;
    /// <summary>Decimal places of lengths.</summary>
    public int LengthResolution { get; set; } = 2;
    /// <summary>Decimal places of angles.</summary>
    public int AngleResolution { get; set; } = 0;
    public DimensionStyle Duplicate() => (DimensionStyle)DuplicateCommon();
    public override string ToString() => Name;
  }
}
