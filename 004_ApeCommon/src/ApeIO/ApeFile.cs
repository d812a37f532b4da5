using Newtonsoft.Json;
using Rhino;
using Rhino.Display;
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime;
using System.Runtime.Serialization;
using System.Runtime.Versioning;
using System.Text;
using ApeCommon.Elements;
using Serilog;

namespace ApeCommon.ApeIO
{
    /// <summary>
    /// Base for files that record the versions of the tools that wrote them. Subclasses add their
    /// own entries in GetObjectData and read them in their serialization constructor.
    /// </summary>
    [Serializable]
    public abstract class ApeFile : ISerializable
    {
        #region standard properties
        /// <summary>
        /// The version of Rhino this .ape was created with
        /// </summary>
        public int RhinoVersion
        {
            get;
            set;
        }
        /// <summary>
        /// The version of the Ape_Plugin dll that created this file
        /// </summary>
        public string PluginVersion
        {
            get;
            set;
        }
        /// <summary>
        /// The version of the Ape_Core dll that created this file
        /// </summary>
        public string CoreVersion
        {
            get;
            set;
        }
        #endregion

        #region constructor
        /// <summary>
        /// Basic constructor for an ape file
        /// </summary>
        public ApeFile()
        {
            #region store environment properties in ape file
            // Only the major part of the Rhino version is stored, so files from different service
            // releases of one major version record the same value.
            RhinoVersion = Rhino.RhinoApp.Version.Major;
            PluginVersion = GetPluginVersion();
            CoreVersion = GetCoreVersion();
            #endregion
        }

        /// <summary>
        /// creates from serialization attempt
        /// </summary>
        /// <param name="info">containing values</param>
        /// <param name="context">for serialization </param>
        protected ApeFile(SerializationInfo info, StreamingContext context)
        {
            // Entries are matched by name rather than read directly, so a file that lacks one of
            // these entries still loads and leaves that property at its default instead of
            // throwing.
            var infoEnumerator = info.GetEnumerator();
            while(infoEnumerator.MoveNext())
            {
                var currentEntry = infoEnumerator.Current;
                switch(currentEntry.Name)
                {
                    case "RhinoVersion":
                        RhinoVersion = info.GetInt32("RhinoVersion");
                        break;
                    case "PluginVersion":
                        PluginVersion = info.GetString("PluginVersion");
                        break;
                    case "CoreVersion":
                        CoreVersion = info.GetString("CoreVersion");
                        break;
                    default:
                        break;
                }
            }
        }
        #endregion

        #region versioning methods
        private string GetPluginVersion()
        {
            // This is the version of the assembly holding this code, which is the plug-in version
            // only when this class is compiled into the plug-in assembly.
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
        /// <summary>
        /// Gets the version of Ape_Core
        /// </summary>
        private string GetCoreVersion()
        {
            // Taken from the assembly that defines ElementBase, so it follows whichever dll ships
            // that type.
            return typeof(ElementBase).Assembly.GetName().Version.ToString();
        }
        #endregion

        #region read/write methods
        /// <summary>
        /// Method to wrap wrtiting the file out.
        /// </summary>
        /// <param name="path">The path of the file</param>
        public virtual bool Write(string path)
        {
            try
            {
                // Indented formatting keeps the file readable. Because the class implements
                // ISerializable, Json.NET writes the entries added in GetObjectData instead of the
                // public properties.
                var serializer = new JsonSerializer();
                serializer.Formatting = Formatting.Indented; 
                using (StreamWriter sw = File.CreateText(path))
                {
                    using (JsonWriter writer = new JsonTextWriter(sw))
                    {
                        serializer.Serialize(writer, this);
                        // The return sits inside the using blocks, so the writers are disposed and
                        // flushed before the caller sees true.
                        return true;
                    }
                }
            }
            catch(Exception e)
            {
                // Any failure, including a bad path or a serialization error, is logged and
                // reported as false rather than thrown.
                Log.Error(e, "ApeFile Write fail: " + e.Message);
                return false;
            }
        }
        #endregion
        #region serialization methods
        /// <summary>
        /// Method for serializing the data, should be called by the adding of values in the inherited type.
        /// </summary>
        /// <param name="info">data to impart</param>
        /// <param name="context">for serialization</param>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These keys must match the names switched on in the serialization constructor.
            // Renaming one here without changing it there leaves that value unread in new files.
            info.AddValue("RhinoVersion", RhinoVersion);
            info.AddValue("PluginVersion", PluginVersion);
            info.AddValue("CoreVersion", CoreVersion);
        }
        #endregion
    }
}
