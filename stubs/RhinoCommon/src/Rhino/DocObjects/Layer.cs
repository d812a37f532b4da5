// Stand-in for RhinoCommon's Rhino.DocObjects.Layer: a named, coloured layer with an optional parent; FullPath
// joins the names of its parents in the owning table with "::".
using System;
using System.Drawing;
using Rhino.Runtime;

namespace Rhino.DocObjects
{
  [Serializable]
  public partial class Layer : CommonObject
  {
    public Layer() { }
    [field: NonSerialized] internal Tables.LayerTable Table { get; set; }
    internal FileIO.File3dmLayerTable FileTable { get; set; }
    public string Name { get; set; } = "";
    public int Index { get; internal set; } = -1;
    public Guid Id { get; set; } = Guid.NewGuid();
    public Guid ParentLayerId { get; set; } = Guid.Empty;
    public Color Color { get; set; } = Color.Black;
    public Color PlotColor { get; set; } = Color.Black;
    public double PlotWeight { get; set; }
    public bool IsVisible { get; set; } = true;
    public bool IsLocked { get; set; }
    public bool IsExpanded { get; set; } = true;
    public bool IsDeleted { get; internal set; }
    public int LinetypeIndex { get; set; } = -1;
    public int RenderMaterialIndex { get; set; } = -1;
    public bool HasIndex => Index >= 0;
    public string FullPath
    {
      get
      {
        var parent = ParentLayerId == Guid.Empty ? null : (Table?.FindId(ParentLayerId) ?? FileTable?.FindId(ParentLayerId));
        return parent != null && parent != this ? parent.FullPath + PathSeparator + Name : Name;
      }
    }
    public static string PathSeparator => "::";
    /// <summary>Not empty, no control characters, no leading or trailing white space.</summary>
    public static bool IsValidName(string name)
    {
      if (string.IsNullOrEmpty(name) || char.IsWhiteSpace(name[0]) || char.IsWhiteSpace(name[name.Length - 1])) return false;
      foreach (var c in name) if (char.IsControl(c)) return false;
      return true;
    }
    public bool CommitChanges() => Table != null && Table.Modify(this, Index, true);
    public Layer Duplicate() { var l = (Layer)DuplicateCommon(); l.Table = null; l.FileTable = null; l.Index = -1; return l; }
    public override string ToString() => FullPath;
  }
}
