// Stand-in for the rest of RhinoDoc's undo members and DocumentPropertiesChanged. Nothing is undone
// here (see BeginUndoRecord): Undo does nothing and reports false, clearing records drops the
// custom undo events kept for them.
using System;

namespace Rhino
{
  public partial class RhinoDoc
  {
    public static event EventHandler<DocumentEventArgs> DocumentPropertiesChanged;
    internal static void RaiseDocumentPropertiesChanged(RhinoDoc doc) => RhinoApp.Raise(() => DocumentPropertiesChanged?.Invoke(doc, new DocumentEventArgs(doc)));

    public bool UndoActive => false;
    public uint CurrentUndoRecordSerialNumber => 0;
    public bool Undo() => false;
    public bool Redo() => false;
    public void ClearUndoRecords(bool purgeDeletedObjects) => m_customUndo.Clear();
    public bool ClearUndoRecords(uint undoSerialNumber, bool purgeDeletedObjects) => m_customUndo.RemoveAll(e => e.Record <= undoSerialNumber) >= 0;
    public void ClearRedoRecords() { }
  }
}
