/*
 * Obsolete read-only base for computed metadata. IsEditable is false, so edits and key renames are
 * refused, and serialization writes only the value.
 */
using System;
using System.Runtime.Serialization;

namespace ApeCommon.MetaData
{
  [Serializable]
  [Obsolete]
  public abstract class ApeCalculatedOutputBase<T> : ApeMetaData<T>, ISerializable
  {
    protected ApeCalculatedOutputBase() : base() { }

    protected ApeCalculatedOutputBase(SerializationInfo info, StreamingContext context) : base(info, context) { }

    public override bool IsEditable => false;

    public override void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      base.GetObjectData(info, context);
    }
  }
}
