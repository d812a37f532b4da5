// Stand-in for RhinoCommon's RhinoDoc.NextUndoRecordSerialNumber: the serial number the next undo record gets.
namespace Rhino
{
  public partial class RhinoDoc
  {
    public uint NextUndoRecordSerialNumber => m_undoRecord + 1;
  }
}
