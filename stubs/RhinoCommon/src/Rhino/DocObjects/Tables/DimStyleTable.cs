// Stand-in for RhinoCommon's Rhino.DocObjects.Tables.DimStyleTable: the document's dimension styles, starting
// with the built-in default style.
using System.Collections;
using System.Collections.Generic;

namespace Rhino.DocObjects.Tables
{
  public partial class DimStyleTable : IEnumerable<DimensionStyle>
  {
    static readonly DimensionStyle[] s_builtIn = { new DimensionStyle { Name = "Default" } };
    readonly List<DimensionStyle> m_styles = new List<DimensionStyle>();
    internal DimStyleTable(RhinoDoc doc) { Document = doc; Add(s_builtIn[0].Duplicate()); }
    public RhinoDoc Document { get; }
    public int Count => m_styles.Count;
    public DimensionStyle this[int index] => m_styles[index];
    public DimensionStyle[] BuiltInStyles => s_builtIn;
    /// <summary>
    /// Current is always the first style in the list here; in Rhino it is whichever dimension style
    /// the document has set as current.
    /// </summary>
    public DimensionStyle Current => m_styles[0];
    public DimensionStyle FindName(string name) => m_styles.Find(s => s.Name == name);
    internal int Add(DimensionStyle style) { style.Index = m_styles.Count; m_styles.Add(style); return style.Index; }
    public IEnumerator<DimensionStyle> GetEnumerator() => m_styles.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
