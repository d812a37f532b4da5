/*
 * Stores an ElementBase alongside the version fields inherited from ApeFile and saves it through
 * ISerializable. GetObjectData adds the element as a byte array produced by ConvertToBytes2, and
 * the serialization constructor rebuilds it with CreateFromBytes2, so the element's own format
 * lives in those two calls. Read opens a JSON file and lets Newtonsoft deserialize it through that
 * constructor, logging and returning null on any exception.
 */
using ApeCommon.Elements;
using Newtonsoft.Json;
using Rhino.Geometry;
using Serilog;
using System;
using System.IO;
using System.Runtime.Serialization;

namespace ApeCommon.ApeIO
{
    [Serializable]
    public class ApePartFile : ApeFile, ISerializable
    {
        public ElementBase ElementBase
        {
            get;
            set;
        }

        #region constructors
        /// <summary>
        /// constructor for a part file
        /// </summary>
        /// <param name="elementBase"></param>
        public ApePartFile(ElementBase elementBase) : base()
        {
            ElementBase = elementBase;
        }
        //constructor for serialization
        internal ApePartFile(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            // Scans the stored entries; if there is no ElementBase entry the property stays null.
            var infoEnum = info.GetEnumerator();
            while(infoEnum.MoveNext())
            {
                if(infoEnum.Current.Name == "ElementBase")
                {
                    // The entry is read back as a byte array, the same form GetObjectData wrote.
                    var bytes = (byte[])info.GetValue("ElementBase", typeof(byte[]));
                    ElementBase = ElementBase.CreateFromBytes2(bytes);
                }
            }
        }
        #endregion

        #region read/write methods
        public static ApePartFile Read(string path)
        {
            try
            {
                var serializer = new JsonSerializer();
                using (FileStream fs = File.OpenRead(path))
                {
                    using (StreamReader sr = new StreamReader(fs))
                    {
                        using (JsonTextReader reader = new JsonTextReader(sr))
                        {
                            // Newtonsoft uses the serialization constructor here because the class
                            // is marked Serializable and implements ISerializable.
                            return serializer.Deserialize<ApePartFile>(reader);
                        }
                    }
                }
            }
            catch(Exception ex)
            {
                Log.Error(ex, "ApePartFile Read: " + ex.Message);
                // Callers get null for a missing file, unreadable JSON or a failed element rebuild
                // alike; the cause is only in the log.
                return null;
            }
        }
        #endregion
        

        #region serialization
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The base adds the three version entries first, then the element is appended under
            // its own name.
            base.GetObjectData(info, context);
            info.AddValue("ElementBase", ElementBase.ConvertToBytes2(ElementBase));
        }
        #endregion
    }
}
