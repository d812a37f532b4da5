/*
 * Each of the six classes binds ApeGHCalculatedOutputBase to one value type (bool, DateTime,
 * string, int, double or Color) and adds nothing of its own. The public constructor builds an
 * entry from a key and a value, the protected one rebuilds it from serialized data, and both only
 * forward to the base.
 */
using System;
using System.Drawing;
using System.Runtime.Serialization;

namespace Soltavex.Ape.Core.Elements.MetaData.Implementation
{
    // The calculated (read-only) metadata of each MetaDataType, as the Grasshopper metadata
    // components create them; written from their callers.

    [Serializable]
    public class ApeGHCalculatedBoolMetaData : ApeGHCalculatedOutputBase<bool>, ISerializable
    {
        public ApeGHCalculatedBoolMetaData(string key, bool value) : base(key, value) { }

        /// <summary>
        /// Being protected, this constructor is reached only by the serialization machinery,
        /// through reflection, and by subclasses; removing it makes deserializing this type throw.
        /// </summary>
        protected ApeGHCalculatedBoolMetaData(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class ApeGHCalculatedDateTimeMetaData : ApeGHCalculatedOutputBase<DateTime>, ISerializable
    {
        public ApeGHCalculatedDateTimeMetaData(string key, DateTime value) : base(key, value) { }

        protected ApeGHCalculatedDateTimeMetaData(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class ApeGHCalculatedStringMetaData : ApeGHCalculatedOutputBase<string>, ISerializable
    {
        public ApeGHCalculatedStringMetaData(string key, string value) : base(key, value) { }

        protected ApeGHCalculatedStringMetaData(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    /// <summary>
    /// Without [Serializable] here the type could not be binary serialized even though its base is,
    /// because the attribute does not pass to subclasses.
    /// </summary>
    [Serializable]
    public class ApeGHCalculatedIntegerMetaData : ApeGHCalculatedOutputBase<int>, ISerializable
    {
        public ApeGHCalculatedIntegerMetaData(string key, int value) : base(key, value) { }

        protected ApeGHCalculatedIntegerMetaData(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class ApeGHCalculatedDoubleMetaData : ApeGHCalculatedOutputBase<double>, ISerializable
    {
        public ApeGHCalculatedDoubleMetaData(string key, double value) : base(key, value) { }

        protected ApeGHCalculatedDoubleMetaData(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }

    [Serializable]
    public class ApeGHCalculatedColorMetaData : ApeGHCalculatedOutputBase<Color>, ISerializable
    {
        /// <summary>
        /// Color is the only value type here taken from System.Drawing, which is why that using
        /// directive is needed.
        /// </summary>
        public ApeGHCalculatedColorMetaData(string key, Color value) : base(key, value) { }

        protected ApeGHCalculatedColorMetaData(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
