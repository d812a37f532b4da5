// Stand-in for RhinoCommon's Rhino.DocObjects.Tables.MaterialTable and LinetypeTable: lists of the document's
// materials and linetypes. Index -1 is the default material (as objects and layers without one use).
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Rhino.DocObjects.Tables
{
  public partial class MaterialTable : IEnumerable<Material>
  {
    readonly List<Material> m_items = new List<Material>();
    static readonly Material s_default = new Material { Name = "Default" };
    internal MaterialTable(RhinoDoc doc) { Document = doc; }
    public RhinoDoc Document { get; }
    public int Count => m_items.Count;
    public Material this[int index] => index == -1 ? s_default : m_items[index];
    public int Add(Material material) { var m = (Material)material.DuplicateCommon(); m.Index = m_items.Count; m_items.Add(m); return m.Index; }
    public IEnumerator<Material> GetEnumerator() => m_items.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public partial class LinetypeTable : IEnumerable<Linetype>
  {
    readonly List<Linetype> m_items = new List<Linetype>();
    internal LinetypeTable(RhinoDoc doc) { Document = doc; }
    public RhinoDoc Document { get; }
    public int Count => m_items.Count;
    public Linetype this[int index] => m_items[index];
    public Linetype FindName(string name) => m_items.FirstOrDefault(l => string.Equals(l.Name, name, System.StringComparison.OrdinalIgnoreCase));
    public int Add(Linetype linetype) { var l = (Linetype)linetype.DuplicateCommon(); l.Index = m_items.Count; m_items.Add(l); return l.Index; }
    public IEnumerator<Linetype> GetEnumerator() => m_items.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
