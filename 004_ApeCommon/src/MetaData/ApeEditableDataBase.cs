/*
 * Base for metadata that is always editable and stores its own key. When serialized it writes
 * "Key" next to the base "Value".
 */
using System;
using System.Runtime.Serialization;

namespace ApeCommon.MetaData
{
  [Serializable]
  public abstract class ApeEditableDataBase<T> : ApeMetaData<T>, ISerializable
  {
    public override bool IsEditable => true;

    protected ApeEditableDataBase(string key) : base()
    {
      _key = key;
    }

    protected ApeEditableDataBase(string key, T value) : base()
    {
      _key = key;
      Value = value;
    }
    protected ApeEditableDataBase() : base() { }

    /// <summary>
    /// The base reader already picks up names containing "Key". This pass also accepts names
    /// containing lowercase "_key", and because it runs after the base, it wins when both match.
    /// </summary>
    protected ApeEditableDataBase(SerializationInfo info, StreamingContext context) : base(info, context)
    {
      SerializationInfoEnumerator enumerator = info.GetEnumerator();
      while (enumerator.MoveNext())
      {
        SerializationEntry obj = enumerator.Current;
        switch (obj.Name)
        {
          case "Key":
          case string name when name.Contains("_key"):
            _key = info.GetString(obj.Name);
            break;
          default:
            break;
        }
      }
    }

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
      info.AddValue("Key", _key);
    }
  }
}
