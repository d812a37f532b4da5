// Stand-in for RhinoCommon's undo events: Command.UndoRedo's arguments and RhinoDoc's custom undo
// events. Nothing is undone here (see RhinoDoc.BeginUndoRecord): custom undo handlers are kept
// with the record they were added in and are never called.
using System;
using System.Collections.Generic;

namespace Rhino.Commands
{
  public partial class UndoRedoEventArgs : EventArgs
  {
    internal UndoRedoEventArgs(Guid commandId, uint undoSerialNumber, bool beginRecording, bool endRecording, bool beginUndo, bool endUndo, bool beginRedo, bool endRedo)
    {
      CommandId = commandId; UndoSerialNumber = undoSerialNumber;
      IsBeginRecording = beginRecording; IsEndRecording = endRecording;
      IsBeginUndo = beginUndo; IsEndUndo = endUndo; IsBeginRedo = beginRedo; IsEndRedo = endRedo;
    }
    public Guid CommandId { get; }
    public uint UndoSerialNumber { get; }
    public bool IsBeginRecording { get; }
    public bool IsEndRecording { get; }
    public bool IsBeginUndo { get; }
    public bool IsEndUndo { get; }
    public bool IsBeginRedo { get; }
    public bool IsEndRedo { get; }
  }

  public partial class CustomUndoEventArgs : EventArgs
  {
    internal CustomUndoEventArgs(RhinoDoc doc, string description, object tag, bool createdByRedo, uint undoSerialNumber)
    {
      Document = doc; ActionDescription = description; Tag = tag; CreatedByRedo = createdByRedo; UndoSerialNumber = undoSerialNumber;
    }
    public RhinoDoc Document { get; }
    public string ActionDescription { get; }
    public object Tag { get; }
    public bool CreatedByRedo { get; }
    public uint UndoSerialNumber { get; }
    /// <summary>
    /// Always Guid.Empty in this stub, whereas RhinoCommon gives the id of the command that added
    /// the custom undo event.
    /// </summary>
    public Guid CommandId => Guid.Empty;
  }
}

namespace Rhino
{
  public partial class RhinoDoc
  {
    readonly List<(uint Record, string Description, EventHandler<Commands.CustomUndoEventArgs> Handler, object Tag)> m_customUndo
      = new List<(uint, string, EventHandler<Commands.CustomUndoEventArgs>, object)>();

    public bool AddCustomUndoEvent(string description, EventHandler<Commands.CustomUndoEventArgs> handler) => AddCustomUndoEvent(description, handler, null);

    public bool AddCustomUndoEvent(string description, EventHandler<Commands.CustomUndoEventArgs> handler, object tag)
    {
      if (handler == null) return false;
      m_customUndo.Add((m_undoRecord, description, handler, tag));
      return true;
    }
  }
}
