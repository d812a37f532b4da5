// Stand-in for RhinoCommon's Rhino.DocObjects enums and ObjectAttributes: plain values copied on Duplicate.
using System;
using System.Collections.Generic;
using System.Drawing;
using Rhino.Runtime;

namespace Rhino.DocObjects
{
  [Flags]
  public enum ObjectType : uint
  {
    None = 0, Point = 1, PointSet = 2, Curve = 4, Surface = 8, Brep = 0x10, Mesh = 0x20, Light = 0x100, Annotation = 0x200,
    InstanceDefinition = 0x800, InstanceReference = 0x1000, TextDot = 0x2000, Grip = 0x4000, Detail = 0x8000, Hatch = 0x10000,
    MorphControl = 0x20000, SubD = 0x40000, BrepLoop = 0x80000, BrepVertex = 0x100000, PolysrfFilter = 0x200000, EdgeFilter = 0x400000,
    PolyedgeFilter = 0x800000, MeshVertex = 0x01000000, MeshEdge = 0x02000000, MeshFace = 0x04000000, Cage = 0x08000000,
    Phantom = 0x10000000, ClipPlane = 0x20000000, Extrusion = 0x40000000, AnyObject = 0xFFFFFFFF,
  }
  public enum ObjectColorSource { ColorFromLayer = 0, ColorFromObject = 1, ColorFromMaterial = 2, ColorFromParent = 3 }
  public enum ObjectMode { Normal = 0, Hidden = 1, Locked = 2, InstanceDefinitionObject = 3 }
  public enum ObjectDecoration { None = 0, StartArrowhead = 1, EndArrowhead = 2, BothArrowhead = 3 }
  public enum ObjectPlotWeightSource { PlotWeightFromLayer = 0, PlotWeightFromObject = 1, PlotWeightFromParent = 3 }
  public enum ObjectLinetypeSource { LinetypeFromLayer = 0, LinetypeFromObject = 1, LinetypeFromParent = 3 }
  public enum ObjectMaterialSource { MaterialFromLayer = 0, MaterialFromObject = 1, MaterialFromParent = 3 }

  [Serializable]
  public partial class ObjectAttributes : CommonObject
  {
    List<int> m_groups = new List<int>();
    public ObjectAttributes() { }
    public Guid ObjectId { get; set; }
    string m_name;
    /// <summary>The object's name; null when it has none (Rhino gives null for an empty name).</summary>
    public string Name { get => string.IsNullOrEmpty(m_name) ? null : m_name; set => m_name = value; }
    public int LayerIndex { get; set; }
    public Color ObjectColor { get; set; } = Color.Black;
    public ObjectColorSource ColorSource { get; set; } = ObjectColorSource.ColorFromLayer;
    public ObjectMode Mode { get; set; } = ObjectMode.Normal;
    public bool Visible { get; set; } = true;
    public ObjectDecoration ObjectDecoration { get; set; }
    public string Url { get; set; } = "";
    public int MaterialIndex { get; set; } = -1;
    public ObjectMaterialSource MaterialSource { get; set; }
    public int LinetypeIndex { get; set; } = -1;
    public ObjectLinetypeSource LinetypeSource { get; set; }
    public double PlotWeight { get; set; }
    public ObjectPlotWeightSource PlotWeightSource { get; set; }
    public Color PlotColor { get; set; } = Color.Black;
    public int WireDensity { get; set; } = 1;
    public int DisplayOrder { get; set; }
    public int GroupCount => m_groups.Count;
    public int[] GetGroupList() => m_groups.Count == 0 ? null : m_groups.ToArray();
    /// <summary>
    /// Negative group indexes are added here too, whereas openNURBS adds an index to the group list
    /// only when it is zero or more.
    /// </summary>
    public void AddToGroup(int groupIndex) { if (!m_groups.Contains(groupIndex)) m_groups.Add(groupIndex); }
    public ObjectAttributes Duplicate() => (ObjectAttributes)DuplicateCommon();
    internal override void OnDuplicated() { m_groups = new List<int>(m_groups); }
  }
}
