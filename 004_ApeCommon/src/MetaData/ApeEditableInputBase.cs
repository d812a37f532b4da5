/*
 * Obsolete editable base with no key handling of its own. The key is set only through TryUpdateKey
 * or deserialization, and only "Value" is written.
 */
using System;
using System.Runtime.Serialization;

namespace ApeCommon.MetaData
{
  [Serializable]
  [Obsolete]
  public abstract class ApeEditableInputBase<T> : ApeMetaData<T>, ISerializable
  {
    protected ApeEditableInputBase() : base() { }

    protected ApeEditableInputBase(SerializationInfo info, StreamingContext context) : base(info, context) { }

    public override bool IsEditable => true;

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
    }
  }
}
