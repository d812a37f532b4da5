// Stand-in for RhinoCommon's ObjectTable.GetObjectsByType and ObjectEnumeratorSettings.SelectedObjectsFilter:
// the objects an enumerator's settings pass that are of the given object class.
using System.Collections.Generic;
using System.Linq;

namespace Rhino.DocObjects
{
  public partial class ObjectEnumeratorSettings
  {
    /// <summary>Only selected objects pass.</summary>
    public bool SelectedObjectsFilter { get; set; }
  }
}

namespace Rhino.DocObjects.Tables
{
  public partial class ObjectTable
  {
    public IEnumerable<T> GetObjectsByType<T>(ObjectEnumeratorSettings settings) where T : RhinoObject => GetObjectList(settings).OfType<T>().ToList();
  }
}
