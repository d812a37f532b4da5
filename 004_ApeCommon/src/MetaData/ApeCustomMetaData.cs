/*
 * Metadata whose editability and update rule are chosen per instance rather than fixed by a
 * subclass. It serializes its key and editable flag next to the base value.
 */
using System;
using System.Runtime.Serialization;

namespace ApeCommon.MetaData
{
  [Serializable]
  public class ApeCustomMetaData<T> : ApeMetaData<T>, ISerializable
  {
    public ApeCustomMetaData(bool isEditable, string key, T value) : base()
    {
      _isEditable = isEditable;
      _key = key;
      // base.updateFn is the shared no-op delegate, so TryUpdateValue on such an instance returns
      // false and leaves the value unchanged.
      _updateDelegate = base.updateFn;
      Value = value;
    }

    public ApeCustomMetaData(bool isEditable, string key, UpdateDelegate updateDelegate, T value) : base()
    {
      _isEditable = isEditable;
      _key = key;
      _updateDelegate = updateDelegate;
      Value = value;
    }

    /// <summary>
    /// Runs after the base reader, so these entries overwrite what it set. The update delegate is
    /// not serialized, so after deserialization updateFn is null and TryUpdateValue returns false.
    /// </summary>
    protected ApeCustomMetaData(SerializationInfo info, StreamingContext context) : base(info, context)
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
          case "IsEditable":
          case string name2 when name2.Contains("_isEditable"):
            _isEditable = info.GetBoolean(obj.Name);
            break;
          default:
            break;
        }
      }
    }

    private bool _isEditable;
    public override bool IsEditable => _isEditable;

    private UpdateDelegate _updateDelegate;
    protected override UpdateDelegate updateFn => _updateDelegate;

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
      info.AddValue("Key", _key);
      info.AddValue("IsEditable", _isEditable);
    }
  }
}
