// Stand-in for RhinoCommon's ObjectAttributes.PlotColorSource and its enum.
namespace Rhino.DocObjects
{
  public enum ObjectPlotColorSource { PlotColorFromLayer = 0, PlotColorFromObject = 1, PlotColorFromDisplay = 2, PlotColorFromParent = 3 }

  public partial class ObjectAttributes
  {
    public ObjectPlotColorSource PlotColorSource { get; set; }
  }
}
