// Stand-in for RhinoCommon's Rhino.DocObjects.InstanceDefinition: a named block holding its own objects,
// stored relative to the base point.
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.Runtime;

namespace Rhino.DocObjects
{
  public enum InstanceDefinitionUpdateType { Static = 0, Embedded = 1, LinkedAndEmbedded = 2, Linked = 3 }

  public partial class InstanceDefinition : CommonObject
  {
    internal List<RhinoObject> m_objects = new List<RhinoObject>();
    internal InstanceDefinition(Tables.InstanceDefinitionTable table) { Table = table; }
    internal Tables.InstanceDefinitionTable Table { get; }
    public int Index { get; internal set; }
    public Guid Id { get; internal set; } = Guid.NewGuid();
    public string Name { get; internal set; }
    public string Description { get; internal set; } = "";
    public string Url { get; internal set; } = "";
    public bool IsDeleted { get; internal set; }
    public bool IsReference => false;
    /// <summary>
    /// Fixed values here, like IsReference and SourceArchive; RhinoCommon reports linked
    /// definitions and their source file.
    /// </summary>
    public InstanceDefinitionUpdateType UpdateType => InstanceDefinitionUpdateType.Static;
    public string SourceArchive => "";
    public int ObjectCount => m_objects.Count;
    public RhinoObject Object(int index) => m_objects[index];
    public RhinoObject[] GetObjects() => m_objects.ToArray();
    public Geometry.BoundingBox BoundingBox => new Geometry.BoundingBox(m_objects.SelectMany(o => o.Geometry.BoundingPoints()));
    /// <summary>Instances of this definition: 0 top-level only, 1 top-level and nested, 2 nested only.</summary>
    public InstanceObject[] GetReferences(int wheretoLook)
    {
      var doc = Table.Document;
      var top = doc.Objects.OfType<InstanceObject>().Where(o => o.InstanceDefinition == this);
      var nested = doc.InstanceDefinitions.Where(d => !d.IsDeleted && d != this).SelectMany(d => d.m_objects).OfType<InstanceObject>().Where(o => o.InstanceDefinition == this);
      var result = wheretoLook == 0 ? top : wheretoLook == 2 ? nested : top.Concat(nested);
      return result.ToArray();
    }
    public InstanceDefinition[] GetContainers() => Table.Where(d => !d.IsDeleted && d.m_objects.OfType<InstanceObject>().Any(o => o.InstanceDefinition == this)).ToArray();
    public override string ToString() => Name;
  }
}
