// Stand-in for RhinoCommon's RhinoDoc.DimStyles, Materials and Linetypes: the document's tables, made on first use.
using Rhino.DocObjects.Tables;

namespace Rhino
{
  public partial class RhinoDoc
  {
    DimStyleTable m_dimStyles;
    MaterialTable m_materials;
    LinetypeTable m_linetypes;
    public DimStyleTable DimStyles => m_dimStyles ?? (m_dimStyles = new DimStyleTable(this));
    public MaterialTable Materials => m_materials ?? (m_materials = new MaterialTable(this));
    public LinetypeTable Linetypes => m_linetypes ?? (m_linetypes = new LinetypeTable(this));
  }
}
