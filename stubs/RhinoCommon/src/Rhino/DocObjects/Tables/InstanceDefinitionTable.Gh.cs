// Stand-in for RhinoCommon's InstanceDefinitionTable.Find by id.
using System;

namespace Rhino.DocObjects.Tables
{
  public partial class InstanceDefinitionTable
  {
    public InstanceDefinition Find(Guid instanceId, bool ignoreDeletedInstanceDefinitions) => FindId(instanceId, ignoreDeletedInstanceDefinitions);
  }
}
