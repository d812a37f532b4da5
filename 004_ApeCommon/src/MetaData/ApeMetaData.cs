/*
 * Core typed metadata that holds a key and a value of type T and exposes them through IApeMetaData
 * for editing, reading as text, typed reads and refresh from an element. Each subclass decides
 * editability. Refresh calls updateFn, which by default reports no change. Serialization writes
 * only "Value", and subclasses add the key.
 */
using ApeCommon.Elements;
using System;
using System.Runtime.Serialization;

namespace ApeCommon.MetaData
{
  [Serializable]
  public abstract class ApeMetaData<T> : IApeMetaData, ISerializable
  {
    public delegate bool UpdateDelegate(ElementBase element, out T value);
    protected string _key;
    public abstract bool IsEditable { get; }
    public virtual string Key => _key;
    public T Value { get; protected set; }
    public Type Type => typeof(T);
    protected virtual UpdateDelegate updateFn { get; } = _noOpDelegate;
    protected ApeMetaData() { }
    /// <summary>
    /// Matches by substring, so any entry name containing "Key" or "Value" is read. For a name
    /// containing both, only the Key case runs.
    /// </summary>
    protected ApeMetaData(SerializationInfo info, StreamingContext context)
    {
      SerializationInfoEnumerator enumerator = info.GetEnumerator();
      while (enumerator.MoveNext())
      {
        SerializationEntry obj = enumerator.Current;
        switch (obj.Name)
        {
          case "Key":
          case string name when name.Contains("Key"):
            _key = info.GetString(obj.Name);
            break;
          case "Value":
          case string name2 when name2.Contains("Value"):
            Value = (T)info.GetValue(obj.Name, typeof(T));
            break;
          default:
            break;
        }
      }
    }
    private bool TryEdit(T value)
    {
      if (!IsEditable)
      {
        return false;
      }
      Value = value;
      return true;
    }
    private static bool _noOp(ElementBase element, out T value)
    {
      value = default;
      return false;
    }
    private static UpdateDelegate _noOpDelegate
    {
      get { return new UpdateDelegate(_noOp); }
    }

    bool IApeMetaData.TryUpdateValue(ElementBase element)
    {
      if (updateFn == null)
        return false;
      var success = updateFn(element, out T newValue);
      if (!success)
        return false;
      Value = newValue;
      return true;
    }
    bool IApeMetaData.TryEdit(object value)
    {
      // A null argument fails the "is T" test, so null is never stored through this path. TryEdit
      // then refuses the edit when IsEditable is false.
      if (!(value is T)) return false;
      T editValue = (T)value;
      if (editValue == null) return false;
      return TryEdit(editValue);
    }
    string IApeMetaData.ReadValue()
    {
      if(Value == null) { return string.Empty; }
      return Value.ToString();
    }
    /// <summary>
    /// The cast unboxes the stored object, so the type must match exactly. An int Value of 5 read
    /// as double throws and returns false, while reading it as int or object succeeds.
    /// </summary>
    bool IApeMetaData.TryGetValue<O>(out O value)
    {
      value = default;
      if (Value == null)
        return false;
      try
      {
        value = (O)((object)Value);
      }
      catch (Exception)
      {
        return false;
      }
      if (value == null)
        return false;

      return true;
    }
    public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      info.AddValue("Value", Value);
    }
    /// <summary>
    /// Returns false for read-only metadata and when the key is unchanged, so true means the key
    /// really changed.
    /// </summary>
    public bool TryUpdateKey(string newKey)
    {
      if (!IsEditable)
      {
        return false;
      }
      if (newKey == Key)
      {
        return false;
      }
      _key = newKey;
      return true;
    }
  }
}
