using System;
using System.Runtime.Serialization;

namespace ApeCommon.MetaData
{
  /// <summary>
  /// Editable free-text note kept with the other metadata entries.
  /// </summary>
  [Serializable]
  public class CommentMetaData : ApeEditableDataBase<string>, ISerializable
  {
    public CommentMetaData(string key, string value) : base(key, value) { }

    protected CommentMetaData(SerializationInfo info, StreamingContext context) : base(info, context) { }
  }
}
