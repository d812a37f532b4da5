/*
 * Holds the plug-in singleton, collects deleted and replaced objects from document events, and
 * processes them once Rhino goes idle. Each deletion re-arms a one-shot idle handler, which calls
 * CheckDeletedObjects and, when notifyUpdate is set, the update prompt.
 */
using System;

using Serilog;
using Serilog.Events;

using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.PlugIns;
using Rhino.ApplicationSettings;
using Rhino.Runtime;
using Rhino.UI;
using Soltavex.CommonUtils;
using Soltavex.Acapulco.Helpers;
using Soltavex.Acapulco.EtoForms;
using Eto.Forms;
using System.Collections.Generic;

namespace Soltavex.Acapulco
{
  [CommandStyle(Style.ScriptRunner)]
  public partial class AcapulcoPlugIn : PlugIn
  {
    public AcapulcoPlugIn()
    {
      Instance = this;
      RhinoApp.Idle += OnIdle;
    }

    public static AcapulcoPlugIn Instance { get; private set; }

    private void RegisterEvents()
    {
      RhinoDoc.DeleteRhinoObject += OnDeleteObject;
      RhinoDoc.ReplaceRhinoObject += OnReplaceRhinoObject;
      RhinoApp.Idle += OnIdle; // register your idle event
    }

    private void OnReplaceRhinoObject(object sender, RhinoReplaceObjectEventArgs e)
    {
      // Only the new object is kept; CheckDeletedObjects compares just the counts of the two
      // lists.
      Replaced.Add(e.NewRhinoObject);
    }

    private void OnDeleteObject(object sender, RhinoObjectEventArgs e)
    {
      Deleted.Add(e.TheObject);
      RhinoApp.Idle -= OnIdle; // re-armed once, however many objects a command deletes
      RhinoApp.Idle += OnIdle;
    }

    private void OnIdle(object sender, EventArgs e)
    {
      // Removing itself first makes the handler one-shot; only a later deletion arms it again.
      RhinoApp.Idle -= OnIdle; // unregister the handler!
      CheckDeletedObjects();

      if (notifyUpdate)
      {
        ShowUpdateDialog();
      }
    }

    private List<RhinoObject> _deleted = new List<RhinoObject>();
    private List<RhinoObject> _added = new List<RhinoObject>();
    private List<RhinoObject> _replaced = new List<RhinoObject>();

    /// <summary>
    /// These static accessors read and replace the current Instance's lists, so they need the
    /// constructor to have run; CheckDeletedObjects swaps in new lists after each pass.
    /// </summary>
    public static List<RhinoObject> Deleted { get => Instance._deleted; set => Instance._deleted = value; }
    public static List<RhinoObject> Added { get => Instance._added; set => Instance._added = value; }
    public static List<RhinoObject> Replaced { get => Instance._replaced; set => Instance._replaced = value; }
  }
}
