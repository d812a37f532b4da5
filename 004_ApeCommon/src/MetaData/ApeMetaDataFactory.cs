/*
 * Builds editable metadata of the matching concrete type from a CLR type, either by parsing text
 * or by casting an existing value. Both methods return null when the type maps to no handled
 * MetaDataType.
 */
using ApeCommon.MetaData.Implementation;
using System;
using System.Drawing;

namespace ApeCommon.MetaData
{
  public static class ApeMetaDataFactory
  {
    /// <summary>
    /// Returns null when the text does not parse, except for strings, which wrap the raw text even
    /// when it is null. bool accepts "true" or "false" in any case, and DateTime and double parse
    /// with the current culture.
    /// </summary>
    public static IApeMetaData TryParseMetaData(Type type, string key, string value)
    {
      IApeMetaData metaData = null;
      switch (type.ToMetaDataType())
      {
        case MetaDataType.Boolean:
          if (bool.TryParse(value, out bool boolValue))
          {
            metaData = new ApeEditableBooleanMetaData(key, boolValue);
          }
          break;
        case MetaDataType.DateTime:
          if (DateTime.TryParse(value, out DateTime dtValue))
          {
            metaData = new ApeEditableDateTimeMetaData(key, dtValue);
          }
          break;
        case MetaDataType.String:
          metaData = new ApeEditableStringMetaData(key, value);
          break;
        case MetaDataType.Integer:
          if (int.TryParse(value, out int intValue))
          {
            metaData = new ApeEditableIntegerMetaData(key, intValue);
          }
          break;
        case MetaDataType.Double:
          if (double.TryParse(value, out double doubleValue))
          {
            metaData = new ApeEditableDoubleMetaData(key, doubleValue);
          }
          break;
        case MetaDataType.Color:
          if (ParsingHelper.TryParse(value, out Color colorValue))
          {
            metaData = new ApeEditableColorMetaData(key, colorValue);
          }
          break;
      }
      return metaData;
    }
    /// <summary>
    /// Casts without checking, so a mismatch throws. A boxed int 1 passed for a Double type fails
    /// to unbox and throws InvalidCastException, and null throws for the value-type cases. Null for
    /// String gives metadata holding null.
    /// </summary>
    public static IApeMetaData TryCreateMetaData(Type type, string key, object value)
    {
      IApeMetaData metaData = null;

      switch (type.ToMetaDataType())
      {
        case MetaDataType.Boolean:
          metaData = new ApeEditableBooleanMetaData(key, (bool)value);
          break;
        case MetaDataType.DateTime:
          metaData = new ApeEditableDateTimeMetaData(key, (DateTime)value);
          break;
        case MetaDataType.String:
          metaData = new ApeEditableStringMetaData(key, (string)value);
          break;
        case MetaDataType.Integer:
          metaData = new ApeEditableIntegerMetaData(key, (int)value);
          break;
        case MetaDataType.Double:
          metaData = new ApeEditableDoubleMetaData(key, (double)value);
          break;
        case MetaDataType.Color:
          metaData = new ApeEditableColorMetaData(key, (Color)value);
          break;
      }
      return metaData;
    }
  }
}
