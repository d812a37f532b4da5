/*
 * MetaDataType lists the value kinds metadata can hold. IApeMetaData is a keyed value that can be
 * read as text or typed, edited, re-keyed or refreshed from an ElementBase, with each Try method
 * returning success.
 */
using ApeCommon.Elements;
using System;

namespace ApeCommon.MetaData
{
    public enum MetaDataType
    {
        Boolean,
        DateTime,
        String,
        Integer,
        Double,
        Color
    }

    public interface IApeMetaData
    {
        Type Type { get; }
        string Key { get; }
        bool IsEditable { get; }
        bool TryUpdateValue(ElementBase element);
        bool TryEdit(object value);
        string ReadValue();
        bool TryGetValue<T>(out T value);
        bool TryUpdateKey(string newKey);
    }
}
