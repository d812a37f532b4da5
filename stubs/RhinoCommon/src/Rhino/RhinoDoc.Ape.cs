// Stand-in for RhinoCommon's RhinoDoc.CreateDefaultAttributes: the attributes a new object gets
// (the current layer, everything else default).
using Rhino.DocObjects;

namespace Rhino
{
  public partial class RhinoDoc
  {
    public ObjectAttributes CreateDefaultAttributes() => new ObjectAttributes { LayerIndex = Layers.CurrentLayerIndex };
  }
}
