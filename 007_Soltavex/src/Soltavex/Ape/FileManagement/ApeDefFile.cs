/*
 * Wraps a GHSourceDefinition as a file object that serializes the definition as a byte array under
 * the SourceDefinition name and rebuilds it from those bytes on deserialization. Read loads an
 * instance from a JSON file on disk.
 */
using ApeCommon.ApeIO;
using Newtonsoft.Json;
using Soltavex.Ape.CommonUtils;
using Soltavex.Ape.Core.Elements.Hopper;
using Serilog;
using System;
using System.IO;
using System.Runtime.Serialization;

namespace Soltavex.Ape.FileManagement
{
    [Serializable]
    public class ApeDefFile : ApeFile, ISerializable
    {

        public GHSourceDefinition SourceDefinition { get; set; }

        /// <summary>
        /// Takes the definition from the given element; a null element throws before the other
        /// constructor runs.
        /// </summary>
        public ApeDefFile(Core.Elements.Hopper.GHElement ghElement)
            : this(ghElement.SourceDefinition) { }

        public ApeDefFile(GHSourceDefinition sourceDefinition)
        {
            SourceDefinition = sourceDefinition;
        }
        /// <summary>
        /// Deserialization constructor: the base reads its own entries first, then every entry is
        /// scanned and SourceDefinition is rebuilt only if an entry with that name exists,
        /// otherwise it stays null.
        /// </summary>
        internal ApeDefFile(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            SerializationInfoEnumerator enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (enumerator.Current.Name == nameof(SourceDefinition))
                {
                    var data = (byte[])info.GetValue(nameof(SourceDefinition), typeof(byte[]));
                    SourceDefinition = General.CreateFromBytes<GHSourceDefinition>(data);
                }
            }

        }

        /// <summary>
        /// Any exception while opening or deserializing, such as a missing file or malformed JSON,
        /// is logged and turned into a null return, so callers must check for null.
        /// </summary>
        public static ApeDefFile Read(string path)
        {
            try
            {
                var serializer = new JsonSerializer();
                using (var file = File.OpenRead(path))
                using (var reader = new StreamReader(file))
                using (var jReader = new JsonTextReader(reader))
                {
                    return serializer.Deserialize<ApeDefFile>(jReader);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, $"ApeDefFile Read: {ex.Message}");
                return null;
            }

        }


        //overriders
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // The entry name matches what the deserialization constructor looks for, so renaming
            // the property changes both sides.
            info.AddValue(nameof(SourceDefinition), SourceDefinition.ConvertToBytes());
        }
    }

}
