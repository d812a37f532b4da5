// Stand-in for RhinoCommon's Rhino.FileIO.File3dm: an in-memory model (objects, layers, instance definitions,
// settings) filled and read the way the code does. Writing the 3dm binary format is not done here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using Rhino.Geometry;

namespace Rhino.FileIO
{
  public partial class File3dm : IDisposable
  {
    public File3dm()
    {
      Objects = new File3dmObjectTable(this);
      AllLayers = new File3dmLayerTable();
      AllInstanceDefinitions = new File3dmInstanceDefinitionTable();
    }
    public File3dmObjectTable Objects { get; }
    public File3dmLayerTable AllLayers { get; }
    public File3dmInstanceDefinitionTable AllInstanceDefinitions { get; }
    public File3dmSettings Settings { get; } = new File3dmSettings();
    public Rhino.Collections.ArchivableDictionary UserDictionary { get; } = new Rhino.Collections.ArchivableDictionary();
    /// <summary>
    /// Dispose is empty in this stub, which holds only managed lists. RhinoCommon's File3dm frees
    /// the native model here.
    /// </summary>
    public void Dispose() { }
  }

  public partial class File3dmSettings
  {
    public UnitSystem ModelUnitSystem { get; set; } = UnitSystem.Millimeters;
    public double ModelAbsoluteTolerance { get; set; } = 0.01;
    public double ModelAngleToleranceRadians { get; set; } = RhinoMath.ToRadians(1.0);
    public double ModelRelativeTolerance { get; set; } = 0.01;
  }

  public partial class File3dmObject
  {
    internal File3dmObject(GeometryBase geometry, ObjectAttributes attributes) { Geometry = geometry; Attributes = attributes; Id = attributes.ObjectId; }
    public Guid Id { get; }
    public GeometryBase Geometry { get; }
    public ObjectAttributes Attributes { get; }
    public string Name { get => Attributes.Name; set => Attributes.Name = value; }
  }

  public partial class File3dmObjectTable : IEnumerable<File3dmObject>
  {
    readonly File3dm m_file; readonly List<File3dmObject> m_objects = new List<File3dmObject>();
    internal File3dmObjectTable(File3dm file) { m_file = file; }
    public int Count => m_objects.Count;
    public File3dmObject this[int index] => m_objects[index];
    public Guid Add(GeometryBase item, ObjectAttributes attributes)
    {
      if (item == null) return Guid.Empty;
      var a = attributes?.Duplicate() ?? new ObjectAttributes();
      if (a.ObjectId == Guid.Empty || m_objects.Any(o => o.Id == a.ObjectId)) a.ObjectId = Guid.NewGuid();
      m_objects.Add(new File3dmObject(item.Duplicate(), a));
      return a.ObjectId;
    }
    public Guid Add(GeometryBase item) => Add(item, null);
    public Guid AddPoint(Point3d point) => Add(new Geometry.Point(point), null);
    public Guid AddPoint(Point3d point, ObjectAttributes attributes) => Add(new Geometry.Point(point), attributes);
    public Guid AddPointCloud(PointCloud cloud, ObjectAttributes attributes) => Add(cloud, attributes);
    public Guid AddLine(Line line, ObjectAttributes attributes) => Add(new LineCurve(line), attributes);
    public Guid AddCurve(Curve curve) => Add(curve, null);
    public Guid AddCurve(Curve curve, ObjectAttributes attributes) => Add(curve, attributes);
    public Guid AddSurface(Surface surface, ObjectAttributes attributes) => Add(surface, attributes);
    public Guid AddExtrusion(Extrusion extrusion, ObjectAttributes attributes) => Add(extrusion, attributes);
    public Guid AddBrep(Brep brep) => Add(brep, null);
    public Guid AddBrep(Brep brep, ObjectAttributes attributes) => Add(brep, attributes);
    public Guid AddMesh(Mesh mesh, ObjectAttributes attributes) => Add(mesh, attributes);
    public Guid AddTextDot(TextDot dot, ObjectAttributes attributes) => Add(dot, attributes);
    public Guid AddHatch(Hatch hatch, ObjectAttributes attributes) => Add(hatch, attributes);
    public Guid AddInstanceObject(int instanceDefinitionIndex, Transform instanceXform, ObjectAttributes attributes)
    {
      var def = m_file.AllInstanceDefinitions.FindIndex(instanceDefinitionIndex);
      return def == null ? Guid.Empty : Add(new InstanceReferenceGeometry(def.Id, instanceXform), attributes);
    }
    public File3dmObject FindId(Guid id) => m_objects.FirstOrDefault(o => o.Id == id) ?? m_file.AllInstanceDefinitions.SelectMany(d => d.m_objects).FirstOrDefault(o => o.Id == id);
    public bool Delete(Guid objectId) => m_objects.RemoveAll(o => o.Id == objectId) > 0;
    public int Delete(IEnumerable<Guid> objectIds) => objectIds.ToList().Count(Delete);
    public File3dmObject[] FindByLayer(Layer layer) => m_objects.Where(o => o.Attributes.LayerIndex == layer.Index).ToArray();
    public BoundingBox GetBoundingBox() => new BoundingBox(m_objects.SelectMany(o => o.Geometry.BoundingPoints()));
    public IEnumerator<File3dmObject> GetEnumerator() => m_objects.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public partial class File3dmLayerTable : IEnumerable<Layer>
  {
    readonly List<Layer> m_layers = new List<Layer>();
    public int Count => m_layers.Count;
    /// <summary>Adds a copy of the layer (-1 if its name is invalid).</summary>
    public int Add(Layer layer)
    {
      if (layer == null || !Layer.IsValidName(layer.Name)) return -1;
      var copy = layer.Duplicate();
      if (m_layers.Any(l => l.Id == copy.Id)) copy.Id = Guid.NewGuid();
      copy.Index = m_layers.Count; copy.FileTable = this;
      m_layers.Add(copy);
      return copy.Index;
    }
    public Layer FindIndex(int index) => index >= 0 && index < m_layers.Count ? m_layers[index] : null;
    public Layer FindId(Guid id) => m_layers.FirstOrDefault(l => l.Id == id);
    public Layer FindName(string name, Guid parentId) => m_layers.FirstOrDefault(l => l.Name == name && l.ParentLayerId == parentId);
    public IEnumerator<Layer> GetEnumerator() => m_layers.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  public partial class InstanceDefinitionGeometry
  {
    internal List<Guid> m_objectIds = new List<Guid>();
    internal List<File3dmObject> m_objects = new List<File3dmObject>();
    public int Index { get; internal set; }
    public Guid Id { get; internal set; } = Guid.NewGuid();
    public string Name { get; set; }
    public string Description { get; set; } = "";
    public Guid[] GetObjectIds() => m_objectIds.ToArray();
  }

  public partial class File3dmInstanceDefinitionTable : IEnumerable<InstanceDefinitionGeometry>
  {
    readonly List<InstanceDefinitionGeometry> m_defs = new List<InstanceDefinitionGeometry>();
    public int Count => m_defs.Count;
    /// <summary>A definition of copies of the geometry with the base point moved to the origin; -1 if the name is taken.</summary>
    public int Add(string name, string description, Point3d basePoint, IEnumerable<GeometryBase> geometry, IEnumerable<ObjectAttributes> attributes)
    {
      if (string.IsNullOrEmpty(name) || FindName(name) != null || geometry == null) return -1;
      var def = new InstanceDefinitionGeometry { Name = name, Description = description ?? "", Index = m_defs.Count };
      var geo = geometry.ToList(); var atts = attributes?.ToList() ?? new List<ObjectAttributes>();
      var move = Transform.Translation(Point3d.Origin - basePoint);
      for (int i = 0; i < geo.Count; i++)
      {
        var g = geo[i].Duplicate(); g.Transform(move);
        var a = (i < atts.Count && atts[i] != null ? atts[i] : new ObjectAttributes()).Duplicate();
        a.ObjectId = Guid.NewGuid();
        def.m_objects.Add(new File3dmObject(g, a)); def.m_objectIds.Add(a.ObjectId);
      }
      m_defs.Add(def);
      return def.Index;
    }
    public InstanceDefinitionGeometry FindName(string name) => m_defs.FirstOrDefault(d => string.Equals(d.Name, name, StringComparison.OrdinalIgnoreCase));
    public InstanceDefinitionGeometry FindId(Guid id) => m_defs.FirstOrDefault(d => d.Id == id);
    public InstanceDefinitionGeometry FindIndex(int index) => index >= 0 && index < m_defs.Count ? m_defs[index] : null;
    public IEnumerator<InstanceDefinitionGeometry> GetEnumerator() => m_defs.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
