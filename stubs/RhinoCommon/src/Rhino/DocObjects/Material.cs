// Stand-in for RhinoCommon's Rhino.DocObjects.Material and Linetype: named document components with their index.
using System;
using System.Drawing;
using Rhino.Runtime;

namespace Rhino.DocObjects
{
  [Serializable]
  public partial class Material : CommonObject
  {
    public Material() { }
    protected Material(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    public string Name { get; set; } = "";
    public int Index { get; internal set; } = -1;
    public Guid Id { get; set; } = Guid.NewGuid();
    public Color DiffuseColor { get; set; } = Color.White;
  }

  [Serializable]
  public partial class Linetype : CommonObject
  {
    public Linetype() { }
    protected Linetype(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
    public string Name { get; set; } = "";
    public int Index { get; internal set; } = -1;
    public Guid Id { get; set; } = Guid.NewGuid();
  }
}
