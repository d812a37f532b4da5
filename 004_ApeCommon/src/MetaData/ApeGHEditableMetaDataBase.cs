/*
 * Adds no behaviour beyond ApeEditableDataBase, and its constructors set the key and value the
 * same way.
 */
using System;
using System.Runtime.Serialization;

namespace ApeCommon.MetaData
{
  [Serializable]
  public abstract class ApeGHEditableMetaDataBase<T> : ApeEditableDataBase<T>, ISerializable
  {

    /// <summary>
    /// Calls the parameterless base constructor and then sets the key here, so the result matches
    /// ApeEditableDataBase(key).
    /// </summary>
    protected ApeGHEditableMetaDataBase(string key) : base()
    {
      _key = key;
    }
    protected ApeGHEditableMetaDataBase(string key, T value) : base()
    {
      _key = key;
      Value = value;
    }
    protected ApeGHEditableMetaDataBase() : base() { }

    /// <summary>
    /// Repeats the key scan of ApeEditableDataBase over the same entries, so the key ends up the
    /// same as the one the base already read.
    /// </summary>
    protected ApeGHEditableMetaDataBase(SerializationInfo info, StreamingContext context) : base(info, context)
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
      // The base writes "Key" along with the value.
      base.GetObjectData(info, context);
    }
  }
}
