// Stand-in for RhinoCommon's ArchivableDictionary.GetBytes: the byte array stored under the key
// (KeyNotFoundException when there is none).
namespace Rhino.Collections
{
  public partial class ArchivableDictionary
  {
    public byte[] GetBytes(string key) => Get<byte[]>(key);
  }
}
