// Stand-in for RhinoCommon's File3dm.Read and Write: the in-memory model is written to the file with .NET binary
// serialization (not the 3dm format) and read back from it; a file that is missing or not such a model reads as null.
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;

namespace Rhino.FileIO
{
  [Serializable]
  public partial class File3dm
  {
    public static File3dm Read(string path)
    {
      try
      {
        using (var stream = File.OpenRead(path))
          return new BinaryFormatter().Deserialize(stream) as File3dm;
      }
      catch (Exception)
      {
        return null;
      }
    }

    public bool Write(string path, int version)
    {
      try
      {
        using (var stream = File.Create(path))
          new BinaryFormatter().Serialize(stream, this);
        return true;
      }
      catch (IOException)
      {
        return false;
      }
    }
  }

  [Serializable] public partial class File3dmSettings { }
  [Serializable] public partial class File3dmObject { }
  [Serializable] public partial class File3dmObjectTable { }
  [Serializable] public partial class File3dmLayerTable { }
  [Serializable] public partial class InstanceDefinitionGeometry { }

  [Serializable]
  public partial class File3dmInstanceDefinitionTable
  {
    public bool Delete(InstanceDefinitionGeometry idef) => m_defs.Remove(idef);
  }
}
