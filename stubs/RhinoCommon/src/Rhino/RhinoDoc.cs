// Stand-in for RhinoCommon's Rhino.RhinoDoc: a headless document with its object, layer, instance-definition,
// group and view tables, model units and tolerances, and Rhino's static document events. A host creates it
// (Create / CreateHeadless) and sets ActiveDoc.
using System;
using System.Collections.Generic;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;

namespace Rhino
{
  public partial class DocumentEventArgs : EventArgs
  {
    internal DocumentEventArgs(RhinoDoc doc) { Document = doc; }
    public RhinoDoc Document { get; }
    public uint DocumentSerialNumber => Document?.RuntimeSerialNumber ?? 0;
  }

  public partial class RhinoDoc : IDisposable
  {
    static readonly List<RhinoDoc> s_docs = new List<RhinoDoc>();
    static uint s_serial;

    RhinoDoc(string name)
    {
      Name = name;
      RuntimeSerialNumber = ++s_serial;
      Objects = new ObjectTable(this);
      Layers = new LayerTable(this);
      InstanceDefinitions = new InstanceDefinitionTable(this);
      Groups = new GroupTable(this);
      Views = new ViewTable(this);
      s_docs.Add(this);
    }
    /// <summary>A new document that is not shown (the template is not read).</summary>
    public static RhinoDoc CreateHeadless(string file3dmTemplatePath) => new RhinoDoc(null);
    /// <summary>A new document that becomes the active one.</summary>
    public static RhinoDoc Create(string modelTemplateFileName)
    {
      // The template file name is ignored, so the new document starts with the fixed units and
      // tolerances below and no name, while Rhino reads the model, its units and its settings from
      // that template.
      var doc = new RhinoDoc(null);
      ActiveDoc = doc;
      RhinoApp.Raise(() => NewDocument?.Invoke(null, new DocumentEventArgs(doc)));
      return doc;
    }
    static RhinoDoc s_active;
    public static RhinoDoc ActiveDoc
    {
      get => s_active;
      set { if (s_active == value) return; s_active = value; RhinoApp.Raise(() => ActiveDocumentChanged?.Invoke(null, new DocumentEventArgs(value))); }
    }
    public static RhinoDoc FromRuntimeSerialNumber(uint serialNumber) => s_docs.Find(d => d.RuntimeSerialNumber == serialNumber);

    public uint RuntimeSerialNumber { get; }
    /// <summary>The file name of the document; null while it is untitled (never saved), as in Rhino.</summary>
    public string Name { get; set; }
    public string Path { get; set; }
    public bool Modified { get; set; }
    /// <summary>
    /// Always false in this stub, so no document is ever reported as locked; in Rhino this depends
    /// on how the document was opened.
    /// </summary>
    public bool IsLocked => false;
    public ObjectTable Objects { get; }
    public LayerTable Layers { get; }
    public InstanceDefinitionTable InstanceDefinitions { get; }
    public GroupTable Groups { get; }
    public ViewTable Views { get; }
    public Rhino.Collections.ArchivableDictionary UserDictionary { get; } = new Rhino.Collections.ArchivableDictionary();

    public UnitSystem ModelUnitSystem { get; set; } = UnitSystem.Millimeters;
    public double ModelAbsoluteTolerance { get; set; } = 0.01;
    public double ModelRelativeTolerance { get; set; } = 0.01;
    public double ModelAngleToleranceRadians { get; set; } = RhinoMath.ToRadians(1.0);
    /// <summary>Changes the model units; with scale the objects are scaled about the origin by the unit ratio.</summary>
    public void AdjustModelUnitSystem(UnitSystem newUnitSystem, bool scale)
    {
      var old = ModelUnitSystem;
      ModelUnitSystem = newUnitSystem;
      if (old != newUnitSystem) RaiseDocumentPropertiesChanged(this);
      if (!scale || old == newUnitSystem) return;
      var factor = RhinoMath.UnitScale(old, newUnitSystem);
      var xform = Transform.Scale(Point3d.Origin, factor);
      foreach (var o in Objects) Objects.Transform(o.Id, xform, true);
      ModelAbsoluteTolerance *= factor;
    }

    public static event EventHandler<RhinoObjectEventArgs> AddRhinoObject;
    public static event EventHandler<RhinoObjectEventArgs> DeleteRhinoObject;
    public static event EventHandler<RhinoObjectEventArgs> UndeleteRhinoObject;
    public static event EventHandler<RhinoReplaceObjectEventArgs> ReplaceRhinoObject;
    public static event EventHandler<RhinoObjectSelectionEventArgs> SelectObjects;
    public static event EventHandler<RhinoObjectSelectionEventArgs> DeselectObjects;
    public static event EventHandler<RhinoDeselectAllObjectsEventArgs> DeselectAllObjects;
    public static event EventHandler<RhinoModifyObjectAttributesEventArgs> ModifyObjectAttributes;
    public static event EventHandler<InstanceDefinitionTableEventArgs> InstanceDefinitionTableEvent;
    public static event EventHandler<LayerTableEventArgs> LayerTableEvent;
    public static event EventHandler<DocumentEventArgs> NewDocument;
    public static event EventHandler<DocumentEventArgs> CloseDocument;
    public static event EventHandler<DocumentEventArgs> ActiveDocumentChanged;
    public static event EventHandler<DocumentOpenEventArgs> BeginOpenDocument;
    public static event EventHandler<DocumentOpenEventArgs> EndOpenDocument;
    public static event EventHandler<DocumentSaveEventArgs> BeginSaveDocument;

    internal static void RaiseAddRhinoObject(RhinoObjectEventArgs e) => RhinoApp.Raise(() => AddRhinoObject?.Invoke(e.TheObject.Document, e));
    internal static void RaiseDeleteRhinoObject(RhinoObjectEventArgs e) => RhinoApp.Raise(() => DeleteRhinoObject?.Invoke(e.TheObject.Document, e));
    internal static void RaiseUndeleteRhinoObject(RhinoObjectEventArgs e) => RhinoApp.Raise(() => UndeleteRhinoObject?.Invoke(e.TheObject.Document, e));
    internal static void RaiseReplaceRhinoObject(RhinoReplaceObjectEventArgs e) => RhinoApp.Raise(() => ReplaceRhinoObject?.Invoke(e.Document, e));
    internal static void RaiseSelectObjects(RhinoObjectSelectionEventArgs e) => RhinoApp.Raise(() => SelectObjects?.Invoke(e.Document, e));
    internal static void RaiseDeselectObjects(RhinoObjectSelectionEventArgs e) => RhinoApp.Raise(() => DeselectObjects?.Invoke(e.Document, e));
    internal static void RaiseDeselectAllObjects(RhinoDeselectAllObjectsEventArgs e) => RhinoApp.Raise(() => DeselectAllObjects?.Invoke(e.Document, e));
    internal static void RaiseModifyObjectAttributes(RhinoModifyObjectAttributesEventArgs e) => RhinoApp.Raise(() => ModifyObjectAttributes?.Invoke(e.Document, e));
    internal static void RaiseInstanceDefinitionTableEvent(InstanceDefinitionTableEventArgs e) => RhinoApp.Raise(() => InstanceDefinitionTableEvent?.Invoke(e.Document, e));
    internal static void RaiseLayerTableEvent(LayerTableEventArgs e) => RhinoApp.Raise(() => LayerTableEvent?.Invoke(e.Document, e));

    public void Dispose()
    {
      s_docs.Remove(this);
      RhinoApp.Raise(() => CloseDocument?.Invoke(null, new DocumentEventArgs(this)));
      if (s_active == this) ActiveDoc = null;
    }
    public override string ToString() => string.IsNullOrEmpty(Name) ? "Untitled" : Name;
  }

  public partial class DocumentOpenEventArgs : DocumentEventArgs
  {
    internal DocumentOpenEventArgs(RhinoDoc doc, string fileName, bool merge, bool reference) : base(doc) { FileName = fileName; Merge = merge; Reference = reference; }
    public string FileName { get; }
    public bool Merge { get; }
    public bool Reference { get; }
  }
  public partial class DocumentSaveEventArgs : DocumentEventArgs
  {
    internal DocumentSaveEventArgs(RhinoDoc doc, string fileName, bool exportSelected) : base(doc) { FileName = fileName; ExportSelected = exportSelected; }
    public string FileName { get; }
    public bool ExportSelected { get; }
  }
}

namespace Rhino.DocObjects
{
  public partial class RhinoObjectEventArgs : EventArgs
  {
    internal RhinoObjectEventArgs(RhinoObject obj) { TheObject = obj; }
    public RhinoObject TheObject { get; }
    public Guid ObjectId => TheObject.Id;
  }
  public partial class RhinoReplaceObjectEventArgs : EventArgs
  {
    internal RhinoReplaceObjectEventArgs(RhinoObject oldObject, RhinoObject newObject) { OldRhinoObject = oldObject; NewRhinoObject = newObject; }
    public Guid ObjectId => OldRhinoObject.Id;
    public RhinoObject OldRhinoObject { get; }
    public RhinoObject NewRhinoObject { get; }
    public RhinoDoc Document => OldRhinoObject.Document;
  }
  public partial class RhinoObjectSelectionEventArgs : EventArgs
  {
    internal RhinoObjectSelectionEventArgs(bool selected, RhinoDoc doc, RhinoObject[] objects) { Selected = selected; Document = doc; RhinoObjects = objects; }
    public bool Selected { get; }
    public RhinoDoc Document { get; }
    public RhinoObject[] RhinoObjects { get; }
  }
  public partial class RhinoDeselectAllObjectsEventArgs : EventArgs
  {
    internal RhinoDeselectAllObjectsEventArgs(RhinoDoc doc, int count) { Document = doc; ObjectCount = count; }
    public RhinoDoc Document { get; }
    public int ObjectCount { get; }
  }
  public partial class RhinoModifyObjectAttributesEventArgs : EventArgs
  {
    internal RhinoModifyObjectAttributesEventArgs(RhinoObject obj, ObjectAttributes oldAttributes, ObjectAttributes newAttributes) { RhinoObject = obj; OldAttributes = oldAttributes; NewAttributes = newAttributes; }
    public RhinoObject RhinoObject { get; }
    public RhinoDoc Document => RhinoObject.Document;
    public ObjectAttributes OldAttributes { get; }
    public ObjectAttributes NewAttributes { get; }
  }
}
