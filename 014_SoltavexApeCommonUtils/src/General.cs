/*
 * Extension helpers for turning objects into bytes or Base64 text with BinaryFormatter and back
 * again, for reading an enum member's Description attribute, and for typed reads from
 * SerializationInfo. ConvertToBytes pairs with CreateFromBytes, and ObjectToString pairs with
 * StringToObject. Every conversion except ObjectToString catches exceptions and returns null, so a
 * failure looks the same as an empty result. Objects pass through serialization only if their
 * runtime type is marked serializable.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace Soltavex.Ape.CommonUtils
{
    public static class General
    {
        public static Byte[] ConvertToBytes<T>(this T src) where T : class
        {
            // A null source returns null without creating a formatter.
            if (src == null)
            {
                return null;
            }

            Byte[] outBytes = null;

            try
            {
                BinaryFormatter bf = new BinaryFormatter();
                using (MemoryStream ms = new MemoryStream())
                {
                    bf.Serialize(ms, src);
                    outBytes = ms.ToArray();
                }
            }
            catch (Exception)
            {
                // Any serialization failure, such as a type not marked serializable, also returns
                // null, so callers cannot tell it apart from a null input.
                outBytes = null;
            }

            return outBytes;
        }

        public static string ObjectToString<T>(this T src) where T : class
        {
            using (MemoryStream memoryStream = new MemoryStream())
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                // Unlike ConvertToBytes, this method has no catch, so serialization exceptions
                // reach the caller.
                binaryFormatter.Serialize(memoryStream, src);
                return Convert.ToBase64String(memoryStream.ToArray());
            }
        }

        public static T StringToObject<T>(this string base64String) where T : class
        {
            T objectOut = default(T); ;

            try
            {
                byte[] bytes = Convert.FromBase64String(base64String);
                // The stream is built over the decoded bytes, and Write moves the position to the
                // end. Resetting Position to 0 lets Deserialize read from the start.
                using (var ms = new MemoryStream(bytes, 0, bytes.Length))
                {
                    ms.Write(bytes, 0, bytes.Length);
                    ms.Position = 0;
                    BinaryFormatter bf = new BinaryFormatter();
                    // The as-cast gives null when the stored object is not a T, so a type mismatch
                    // returns null instead of throwing.
                    var obj = bf.Deserialize(ms) as T;
                    if (obj != null)
                    {
                        objectOut = obj;
                    }
                }

            }
            catch (Exception)
            {
                objectOut = null;
            }
            return objectOut;
        }

        public static T CreateFromBytes<T>(this Byte[] bytes, SerializationBinder binder = null) where T : class
        {
            // For a class-constrained T, default(T) is null, so empty input also returns null.
            if (bytes == null || bytes.Length == 0)
            {
                return default(T);
            }

            T t = default(T);

            try
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    BinaryFormatter bf = new BinaryFormatter();
                    if (binder != null)
                    {
                        // When a binder is given, it decides which types Deserialize resolves from
                        // the stream.
                        bf.Binder = binder;
                    }
                    ms.Write(bytes, 0, bytes.Length);
                    // Rewinds after Write, which left the position at the end of the data.
                    ms.Seek(0L, System.IO.SeekOrigin.Begin);
                    T obj = bf.Deserialize(ms) as T;
                    if (obj != null)
                    {
                        t = obj;
                    }
                }

            }
            catch (Exception)
            {
                return null;
            }
            return t;
        }

        public static string GetEnumDescriptionValue(this Enum value)
        {
            // GetField looks up the member named by ToString. An undefined value such as
            // (MyEnum)99, or a combination of flags, has no field of that name, so this line
            // throws NullReferenceException.
            DescriptionAttribute[] attributes = (DescriptionAttribute[])value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes != null && attributes.Length > 0)
            {
                return attributes[0].Description;
            }
            // A member without a Description attribute returns null, not its name.
            return null;
        }

        public static T GetValue<T>(this SerializationInfo info, string name)
        {
            // The cast unboxes or casts the stored value to T. SerializationInfo.GetValue throws
            // SerializationException when name is absent.
            return (T)info.GetValue(name, typeof(T));
        }
    }
}
