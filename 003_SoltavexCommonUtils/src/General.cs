using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

namespace Soltavex.CommonUtils
{
    /// <summary>
    /// Serialization based copy on https://stackoverflow.com/questions/78536/deep-cloning-objects/78612#78612
    /// </summary>
    public static class General
    {
        /// <summary>
        /// Converts a class to a binary from which you can restore the object from again
        /// </summary>
        /// <typeparam name="T">Class object to serialize</typeparam>
        /// <param name="src">Input object</param>
        /// <returns>Binary array, or null if input is null</returns>
        public static byte[] ConvertToBytes<T>(this T src) where T : class
        {
            // Null input returns null without creating a formatter.
            if (src == null)
            {
                return null;
            }

            byte[] output = null;
            // Any serialization failure, such as a type not marked serializable, is swallowed and
            // leaves output null.
            try
            {
                BinaryFormatter bFormatter = new BinaryFormatter();
                using (MemoryStream stream = new MemoryStream())
                {
                    bFormatter.Serialize(stream, src);
                    output = stream.ToArray();
                }
            }
            catch (Exception)
            {
            }

            return output;
        }

        /// <summary>
        /// Creates an object from binary previously serialized with ConvertToBytes
        /// </summary>
        /// <typeparam name="T">Class type to restore with</typeparam>
        /// <param name="bytes">Array to deserialize</param>
        /// <param name="binder">Type binder to use (a custom SerializationBinder class could be made that helps backwards compatibility)</param>
        /// <returns>Object of type T if successfull, null otherwise</returns>
        public static T CreateFromBytes<T>(this byte[] bytes, SerializationBinder binder = null) where T : class
        {
            // Null or empty input returns null without attempting deserialization.
            if (bytes == null || bytes.Length == 0)
            {
                return default;
            }

            T output = default;
            try
            {
                using (MemoryStream stream = new MemoryStream())
                {
                    BinaryFormatter bformatter = new BinaryFormatter();
                    if (binder != null)
                        bformatter.Binder = binder;
                    stream.Write(bytes, 0, bytes.Length);
                    // The write leaves the position at the end, so it must be rewound or
                    // Deserialize fails and null is returned.
                    stream.Seek(0, SeekOrigin.Begin);
                    // The "as" cast yields null when the stored object is not a T, so a type
                    // mismatch returns null instead of throwing.
                    var res = bformatter.Deserialize(stream) as T;
                    if (res != null)
                        output = res;
                }
            }
            catch (Exception)
            {
            }

            return output;
        }
    }
}
