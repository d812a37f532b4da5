// Stand-in for RhinoCommon's Mesh.VertexColors: one colour per vertex, kept with the mesh (Append does not carry
// them over).
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace Rhino.Geometry
{
  public partial class Mesh
  {
    internal List<Color> m_vertexColors = new List<Color>();
    public MeshVertexColorList VertexColors => new MeshVertexColorList(this);
  }

  public partial class MeshVertexColorList
  {
    readonly Mesh m_mesh;
    internal MeshVertexColorList(Mesh mesh) { m_mesh = mesh; }
    public int Count => m_mesh.m_vertexColors.Count;
    public Color this[int index] => m_mesh.m_vertexColors[index];
    /// <summary>Gives every vertex the colour.</summary>
    public bool CreateMonotoneMesh(Color baseColor)
    {
      m_mesh.m_vertexColors = Enumerable.Repeat(baseColor, m_mesh.m_vertices.Count).ToList();
      return true;
    }
  }
}
