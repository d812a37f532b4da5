// Stand-in for RhinoCommon's Rhino.DocObjects.HistoryRecord: the inputs a command records (by id) so that Rhino
// could replay it on an object later. Values are kept; no replay happens here.
using System.Collections.Generic;
using Rhino.Commands;
using Rhino.Geometry;

namespace Rhino.DocObjects
{
  public partial class HistoryRecord
  {
    readonly Dictionary<int, object> m_values = new Dictionary<int, object>();
    public HistoryRecord(Command command, int version) { Command = command; Version = version; }
    public Command Command { get; }
    public int Version { get; }
    public bool SetCurve(int id, Curve value) { if (value == null) return false; m_values[id] = value.DuplicateCurve(); return true; }
  }
}
