/*
 * Holds two import preferences as a lazily loaded singleton, stored as indented JSON in the
 * plug-in's app data folder. The first read of Instance loads the file, writing a default one
 * first when none exists. Each static setter changes its flag and rewrites the whole file at once.
 * Json.NET serializes through ISerializable here: GetObjectData writes both flags by name, and the
 * serialization constructor reads back whichever names it finds, so unknown entries are ignored
 * and missing ones stay false.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.IO;
using System.Runtime.Serialization;

namespace Soltavex.Ape.FileManagement
{
    [Serializable]
    public class ApeImportSettings : ISerializable
    {
        private static ApeImportSettings apeImportSettings;

        private static string Path = System.IO.Path.Combine(SoltavexApePlugIn.AppDataFolder, "ImportSettings.json");

        public static ApeImportSettings Instance
        {
            // If reading fails, GetSettings gives null and a fresh default instance is returned
            // without being cached, so the next access tries the file again.
            get { return apeImportSettings ?? (apeImportSettings = GetSettings()) ?? new ApeImportSettings(); }
        }

        private bool _editParamsOnInsert { get; set; }

        private bool _dontShowDialogOnImport { get; set; }

        public static bool EditParamsOnInsert
        {
            get { return Instance._editParamsOnInsert; }
            set { Instance.SetEditParamsOnInsert(value); }
        }

        public static bool DontShowDialogOnImport
        {
            get { return Instance._dontShowDialogOnImport; }
            set { Instance.SetDontShowDialogOnImport(value); }
        }

        private ApeImportSettings()
        {
        }

        /// <summary>
        /// Walks all stored entries and picks out the two known names; a flag absent from the file
        /// keeps its default of false.
        /// </summary>
        public ApeImportSettings(SerializationInfo info, StreamingContext context)
        {
            SerializationInfoEnumerator enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                SerializationEntry entry = enumerator.Current;
                switch (entry.Name)
                {
                    case "_editParamsOnInsert":
                        _editParamsOnInsert = info.GetBoolean("_editParamsOnInsert");
                        break;
                    case "_dontShowDialogOnImport":
                        _dontShowDialogOnImport = info.GetBoolean("_dontShowDialogOnImport");
                        break;
                }
            }
        }

        private void _Initialize()
        {
        }

        private static ApeImportSettings GetSettings()
        {
            try
            {
                // A missing file gets a default one written first, so Read has something to load.
                if (!File.Exists(Path))
                {
                    ApeImportSettings settings = new ApeImportSettings();
                    settings.Write();
                }
                return Read();
            }
            catch
            {
                // On an exception, a default file is written only if none exists, and then reading
                // is tried once more; Read returns null rather than throwing.
                CreateFile();
                return Read();
            }
        }

        private void SetEditParamsOnInsert(bool value)
        {
            _editParamsOnInsert = value;
            // Each change is saved right away; a failed write is logged and the in-memory value is
            // kept.
            Write();
        }

        private void SetDontShowDialogOnImport(bool value)
        {
            _dontShowDialogOnImport = value;
            Write();
        }

        private static void CreateFile()
        {
            if (!File.Exists(Path))
            {
                ApeImportSettings settings = new ApeImportSettings();
                settings.Write();
            }
        }

        private bool Write()
        {
            try
            {
                JsonSerializer serializer = new JsonSerializer();
                serializer.Formatting = Formatting.Indented;
                // Opens the file for overwrite, so the whole file is replaced with this instance's
                // two flags.
                using (StreamWriter streamWriter = new StreamWriter(Path))
                {
                    using (JsonWriter jsonWriter = new JsonTextWriter(streamWriter))
                    {
                        serializer.Serialize(jsonWriter, this);
                        return true;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "FileConfig Write: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Logs and returns null on any failure, including malformed JSON.
        /// </summary>
        private static ApeImportSettings Read()
        {
            try
            {
                JsonSerializer serializer = new JsonSerializer();
                using (FileStream fileStream = File.OpenRead(Path))
                {
                    using (StreamReader streamReader = new StreamReader(fileStream))
                    {
                        using (JsonTextReader jsonReader = new JsonTextReader(streamReader))
                        {
                            return serializer.Deserialize<ApeImportSettings>(jsonReader);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "ApeImportSettings Read: " + ex.Message);
                return null;
            }
        }

        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These names must match the cases in the serialization constructor.
            info.AddValue("_editParamsOnInsert", _editParamsOnInsert);
            info.AddValue("_dontShowDialogOnImport", _dontShowDialogOnImport);
        }

        public static void Initialize()
        {
            // Reading Instance is what loads or creates the file; the method called on it does
            // nothing further.
            Instance._Initialize();
        }
    }
}
