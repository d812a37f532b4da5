/*
 * Six thin wrappers fix the value type of ApeEditableDataBase to bool, DateTime, string, int,
 * double or Color. None adds state of its own, so the behaviour and stored fields all come from
 * the base, and both constructors only forward their arguments.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;

namespace ApeCommon.MetaData.Implementation
{
  // The editable entries of each MetaDataType, as ApeMetaDataFactory and ApeMetaDataTable create
  // them and MetaDataBinder maps them from the old Soltavex.Ape.Core namespace.

  [Serializable]
  public class ApeEditableBooleanMetaData : ApeEditableDataBase<bool>, ISerializable
  {
    /// <summary>
    /// Key and value pass straight to the base, and nothing here checks for a null key or value.
    /// </summary>
    public ApeEditableBooleanMetaData(string key, bool value) : base(key, value) { }

    /// <summary>
    /// Binary deserialization of an ISerializable type calls this constructor and throws if it is
    /// missing; this one hands the stored data to the base unchanged.
    /// </summary>
    protected ApeEditableBooleanMetaData(SerializationInfo info, StreamingContext context) : base(info, context) { }
  }

  /// <summary>
  /// The attribute is repeated on every class because SerializableAttribute is not inherited from
  /// the base.
  /// </summary>
  [Serializable]
  public class ApeEditableDateTimeMetaData : ApeEditableDataBase<DateTime>, ISerializable
  {
    public ApeEditableDateTimeMetaData(string key, DateTime value) : base(key, value) { }

    protected ApeEditableDateTimeMetaData(SerializationInfo info, StreamingContext context) : base(info, context) { }
  }

  [Serializable]
  public class ApeEditableStringMetaData : ApeEditableDataBase<string>, ISerializable
  {
    public ApeEditableStringMetaData(string key, string value) : base(key, value) { }

    protected ApeEditableStringMetaData(SerializationInfo info, StreamingContext context) : base(info, context) { }
  }

  [Serializable]
  public class ApeEditableIntegerMetaData : ApeEditableDataBase<int>, ISerializable
  {
    public ApeEditableIntegerMetaData(string key, int value) : base(key, value) { }

    protected ApeEditableIntegerMetaData(SerializationInfo info, StreamingContext context) : base(info, context) { }
  }

  [Serializable]
  public class ApeEditableDoubleMetaData : ApeEditableDataBase<double>, ISerializable
  {
    public ApeEditableDoubleMetaData(string key, double value) : base(key, value) { }

    protected ApeEditableDoubleMetaData(SerializationInfo info, StreamingContext context) : base(info, context) { }
  }

  [Serializable]
  public class ApeEditableColorMetaData : ApeEditableDataBase<Color>, ISerializable
  {
    public ApeEditableColorMetaData(string key, Color value) : base(key, value) { }

    protected ApeEditableColorMetaData(SerializationInfo info, StreamingContext context) : base(info, context) { }
  }
}
