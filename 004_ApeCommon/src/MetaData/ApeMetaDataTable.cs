/*
 * Keeps a string-keyed set of IApeMetaData entries and moves it between memory and Rhino objects
 * in two ways. The first packs the whole table with BinaryFormatter into a byte array. That array
 * is stored in the ArchivableDictionary of an instance definition or instance object, and it is
 * read back through MetaDataBinder so stored type names are remapped. The second writes each entry
 * as object user text, plus side dictionaries of type names and editability, and rebuilds a table
 * from those. Update, Merge and the Try* methods change entries in place, and editability decides
 * which entries may be renamed or overwritten.
 */
using ApeCommon.Elements;
using ApeCommon.MetaData.SerializationBinders;
using Rhino;
using Rhino.Collections;
using Rhino.DocObjects;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;


using ApeCommon.MetaData.Implementation;

namespace ApeCommon.MetaData
{

    /// <summary>
    /// Serializable together with ISerializable means BinaryFormatter calls GetObjectData to write
    /// and the protected constructor to read, and both use the field name as the entry name.
    /// </summary>
    [Serializable]
    public class ApeMetaDataTable : IEnumerable<KeyValuePair<string, IApeMetaData>>, ISerializable
    {
        /// <summary>
        /// Key of the byte blob inside an ArchivableDictionary; the reader looks up the same key.
        /// </summary>
        private const string SERIALIZATION_KEY = "ApeMetaDataTable";
        /// <summary>
        /// Keys of the side dictionaries written next to user text: per-key editability flags and
        /// per-key type names, both read back by DeserializeFromObjectAttributes.
        /// </summary>
        private const string EDIT_TABLE_KEY = "ApeEdiTable";
        private const string DATATYPE_TABLE_KEY = "ApeDatatypeTable";
        private const string VALUE_TABLE_KEY = "ApeValueTable";


        /// <summary>
        /// Entries are keyed by their own Key, and Add keeps that pairing; the deserializing
        /// constructor and CreateFromBytes may replace this instance.
        /// </summary>
        private Dictionary<string, IApeMetaData> keyValuePairs = new Dictionary<string, IApeMetaData>();

        public ApeMetaDataTable() { }

        /// <summary>
        /// Scans every stored entry and takes the dictionary from any entry whose name equals or
        /// contains the field name. If several match, the last one read wins; if none match, the
        /// field keeps its empty initial dictionary.
        /// </summary>
        protected ApeMetaDataTable(SerializationInfo info, StreamingContext context)
        {
            foreach(var item in info)
            {
                if(item.Name == nameof(keyValuePairs) || (item.Name?.Contains(nameof(keyValuePairs)) ?? false))
                {
                    keyValuePairs = (Dictionary<string, IApeMetaData>)info.GetValue(item.Name, typeof(Dictionary<string, IApeMetaData>));
                }

            }
        }


        /// <summary>
        /// Skips null items and keeps the first entry for a repeated key, unlike Add, which keeps
        /// the last.
        /// </summary>
        public ApeMetaDataTable(IEnumerable<IApeMetaData> metaData)
        {
            foreach (var item in metaData)
            {
                if (item != null && !ContainsKey(item.Key))
                {
                    keyValuePairs.Add(item.Key, item);
                }
            }
        }

        /// <summary>
        /// Lets the element sync the table first, then asks every entry to refresh its value from
        /// the element. A sync failure is only logged, so the per-entry refresh still runs over
        /// whatever entries the table holds at that point.
        /// </summary>
        public void Update(ElementBase element)
        {
            try
            {
                element.SyncMetaData(this);
            }
            catch(Exception e)
            {
                Serilog.Log.Error("Failed to keep MetaDataTable in sync with gh document: " + e.Message);
            }

            foreach (var metaData in keyValuePairs.Values)
            {
                metaData.TryUpdateValue(element);
            }
        }

        /// <summary>
        /// Returns false for a missing or null key; otherwise the entry itself decides whether the
        /// value is accepted.
        /// </summary>
        public bool TryEdit<T>(string key, T value)
        {
            if (!ContainsKey(key))
            {
                return false;
            }

            return keyValuePairs[key].TryEdit(value);
        }

        /// <summary>
        /// Replaces any entry with the same key, so the last entry added for a key wins.
        /// </summary>
        public void Add(IApeMetaData metaData)
        {
            if (keyValuePairs.ContainsKey(metaData.Key))
            {
                keyValuePairs.Remove(metaData.Key);
            }

            keyValuePairs.Add(metaData.Key, metaData);
        }

        /// <summary>
        /// Returns the entry's text form from ReadValue; on a miss the out value is an empty string
        /// rather than null.
        /// </summary>
        public bool TryGetValue(string key, out string value)
        {
            value = string.Empty;
            if (!keyValuePairs.ContainsKey(key))
            {
                return false;
            }

            value = keyValuePairs[key].ReadValue();
            return true;
        }

        /// <summary>
        /// On a miss the out value is default(T); otherwise the entry does the conversion and
        /// reports success.
        /// </summary>
        public bool TryGetValue<T>(string key, out T value)
        {
            value = default;

            if (!ContainsKey(key))
            {
                return false;
            }

            return keyValuePairs[key].TryGetValue(out value);
        }

        /// <summary>
        /// Null keys answer false instead of reaching the dictionary, which would throw.
        /// </summary>
        public bool ContainsKey(string key) => key != null && keyValuePairs.ContainsKey(key);

        public bool Remove(string key) => keyValuePairs.Remove(key);

        /// <summary>
        /// Checks run in this order: both keys non-null, new key free, keys different, old key
        /// present, entry editable. Any failed check returns false and leaves the table unchanged.
        /// </summary>
        public bool TryUpdateKey(string oldKey, string newKey)
        {
            if(oldKey == null || newKey == null)
            {
                return false;
            }

            if (keyValuePairs.ContainsKey(newKey))
            {
                return false;
            }

            if(oldKey == newKey)
            {
                return false;
            }

            if (!ContainsKey(oldKey))
            {
                return false;
            }

            IApeMetaData metaData = keyValuePairs[oldKey];
            if (!metaData.IsEditable)
            {
                return false;
            }

            // The entry is renamed before it is re-added, because Add reads metaData.Key to choose
            // its slot; removing by oldKey clears the former slot.
            metaData.TryUpdateKey(newKey);
            Remove(oldKey);
            Add(metaData);
            return true;
        }

        /// <summary>
        /// Builds a replacement ApeCustomMetaData of the chosen type from the current entry's text
        /// and keeps its key and editability. Text that fails to parse gives the type's fallback,
        /// e.g. "42" becomes 42 as Integer while "4.5" becomes 0 as Integer. An unhandled type
        /// returns false and leaves the entry as it was.
        /// </summary>
        public bool TryUpdateType(string key, MetaDataType dataType)
        {
            if(!ContainsKey(key))
            {
                return false;
            }

            IApeMetaData oldMetadata = keyValuePairs[key];

            IApeMetaData newMetaData = null;
            switch (dataType)
            {
                case MetaDataType.Boolean:
                    // bool.TryParse accepts only true or false text, ignoring case, so e.g. "yes"
                    // falls back to false.
                    if(bool.TryParse(oldMetadata.ReadValue(), out bool resultBool))
                    {
                        newMetaData = new ApeCustomMetaData<bool>(oldMetadata.IsEditable, key, resultBool);
                    }
                    else
                    {
                        newMetaData = new ApeCustomMetaData<bool>(oldMetadata.IsEditable, key, false);
                    }
                    break;
                case MetaDataType.DateTime:
                    if (DateTime.TryParse(oldMetadata.ReadValue(), out DateTime resultDateTime))
                    {
                        newMetaData = new ApeCustomMetaData<DateTime>(oldMetadata.IsEditable, key, resultDateTime);
                    }
                    else
                    {
                        newMetaData = new ApeCustomMetaData<DateTime>(oldMetadata.IsEditable, key, DateTime.MinValue);
                    }
                    break;
                case MetaDataType.String:
                    // String needs no parse; the text is carried over as is.
                    newMetaData = new ApeCustomMetaData<string>(oldMetadata.IsEditable, key, oldMetadata.ReadValue());
                    break;
                case MetaDataType.Integer:
                    if (int.TryParse(oldMetadata.ReadValue(), out int resultInt))
                    {
                        newMetaData = new ApeCustomMetaData<int>(oldMetadata.IsEditable, key, resultInt);
                    }
                    else
                    {
                        newMetaData = new ApeCustomMetaData<int>(oldMetadata.IsEditable, key, 0);
                    }
                    break;
                case MetaDataType.Double:
                    if (double.TryParse(oldMetadata.ReadValue(), out double resultDouble))
                    {
                        newMetaData = new ApeCustomMetaData<double>(oldMetadata.IsEditable, key, resultDouble);
                    }
                    else
                    {
                        newMetaData = new ApeCustomMetaData<double>(oldMetadata.IsEditable, key, 0);
                    }
                    break;
                case MetaDataType.Color:
                    // The current text is not parsed here; every conversion to Color starts as
                    // AliceBlue.
                    newMetaData = new ApeCustomMetaData<Color>(oldMetadata.IsEditable, key, Color.AliceBlue);
                    break;
                default:
                    break;
            }

            // Remove then Add swaps in the new entry under the same key and drops the old one.
            if(newMetaData != null)
            {
                Remove(key);
                Add(newMetaData);
                return true;
            }
            return false;

        }




        /// <summary>
        /// Returns null for a null table or when serialization throws, and the error is logged, not
        /// rethrown. BinaryFormatter calls GetObjectData, so the bytes hold the entry dictionary.
        /// </summary>
        private static byte[] ConvertToBytes(ApeMetaDataTable table)
        {
            if(table == null)
            {
                return null;
            }

            byte[] bytes = null;
            BinaryFormatter bf = new BinaryFormatter();
            try
            {
                using (var stream = new MemoryStream())
                {
                    bf.Serialize(stream, table);
                    bytes = stream.ToArray();
                }

                return bytes;
            }
            catch(Exception e)
            {
                Serilog.Log.Error(e, $"Failed to serialize ApeMetaDataTable with message: {e}");
            }
            
            return null;
        }

        /// <summary>
        /// Null or empty input gives null. MetaDataBinder resolves the stored type names, and a
        /// deserialization exception is logged and gives null.
        /// </summary>
        private static ApeMetaDataTable CreateFromBytes(byte[] bytes)
        {
            if (bytes == null || bytes.Length == 0)
            {
                return null;
            }
            ApeMetaDataTable result = null;

            using (var stream = new MemoryStream())
            {
                BinaryFormatter bf = new BinaryFormatter();
                bf.Binder = new MetaDataBinder();
                stream.Write(bytes, 0, bytes.Length);
                // Writing left the position at the end; without this seek Deserialize would start
                // reading past the data.
                stream.Seek(0, SeekOrigin.Begin);
                try
                {
                    if(bf.Deserialize(stream) is ApeMetaDataTable metaData)
                    {
                        result = metaData;
                    }
                }
                catch (Exception e)
                {
                    Serilog.Log.Error(e, "Metadata deserialization");
                    return null;
                }
            }

            // A stored null dictionary is replaced by an empty one so later lookups do not hit
            // null.
            if (result.keyValuePairs == null)
            {
                Serilog.Log.Warning("table keyvaluepairs where null after deserializing from bytes!");
                result.keyValuePairs = new Dictionary<string, IApeMetaData>();
            }

            return result;
        }

        /// <summary>
        /// Stores the byte array under SERIALIZATION_KEY and returns the result of Set.
        /// </summary>
        private bool SerializeToArchivableDictionary(ArchivableDictionary archivableDictionary)
        {
            return archivableDictionary.Set(SERIALIZATION_KEY, ConvertToBytes(this));
        }

        /// <summary>
        /// Returns Null if failed to deserialize
        /// </summary>
        private static ApeMetaDataTable DeserializeFromArchivableDictionary(ArchivableDictionary archivableDictionary)
        {
            // A missing key gives null, as does any failure inside CreateFromBytes.
            if(!archivableDictionary.TryGetBytes(SERIALIZATION_KEY, out var bytes))
            {
                return null;
            }

            return CreateFromBytes(bytes);
        }


        /// <summary>
        /// Writes the byte blob onto the instance definition's user dictionary;
        /// ReadFrom(InstanceDefinition) reads it back.
        /// </summary>
        public bool AddInformationTo(InstanceDefinition instanceDefinition)
        {
            return SerializeToArchivableDictionary(instanceDefinition.UserDictionary);
        }

        /// <summary>
        /// Writes the same blob onto the object's attributes; ReadFrom(InstanceObject) reads it
        /// back.
        /// </summary>
        public bool AddInformationTo(InstanceObject instanceObject)
        {
            return SerializeToArchivableDictionary(instanceObject?.Attributes.UserDictionary);
        }



        /// <summary>
        /// Returns null when no blob is stored or it cannot be read.
        /// </summary>
        public static ApeMetaDataTable ReadFrom(InstanceDefinition instanceDefinition)
        {
            return DeserializeFromArchivableDictionary(instanceDefinition.UserDictionary);
        }

        public static ApeMetaDataTable ReadFrom(InstanceObject instanceObject)
        {
            return DeserializeFromArchivableDictionary(instanceObject.Attributes.UserDictionary);
        }

        /// <summary>
        /// Clears all existing user text first, so keys dropped from the table do not linger. It
        /// then writes the type-name and editability dictionaries and one user string per entry.
        /// Null or empty values are written as a single space so each entry is stored with
        /// non-empty text, and DeserializeFromObjectAttributes later reads that space back, not an
        /// empty string.
        /// </summary>
        private void SerializeToObjectAttributes(ObjectAttributes attributes)
        {
            attributes.DeleteAllUserStrings();
            attributes.UserDictionary.Set(DATATYPE_TABLE_KEY, this.CreateDataTypeDictionary());
            attributes.UserDictionary.Set(EDIT_TABLE_KEY, this.CreateEditableDictionary());

            foreach (var item in this)
            {
                string value = item.Value.ReadValue() ;
                if(string.IsNullOrEmpty(value))
                {
                    value = " ";
                }
                attributes.SetUserString(item.Key, value);
            }
        }


        /// <summary>
        /// Returns at once for a null or disposed object. Edits go onto a duplicate of the
        /// attributes, and only ModifyAttributes commits them to the object in its document.
        /// </summary>
        public void MirrorToUserText(InstanceObject instanceObject)
        {
            if (instanceObject == null || instanceObject.Disposed)
            {
                return;
            }
            
            ObjectAttributes attributes = instanceObject.Attributes.Duplicate();
            SerializeToObjectAttributes(attributes);

            instanceObject.Document.Objects.ModifyAttributes(instanceObject.Id, attributes, true);
        }


        /// <summary>
        /// Maps each key to its IsEditable flag, which the reader fetches with TryGetBool.
        /// </summary>
        private ArchivableDictionary CreateEditableDictionary()
        {
            ArchivableDictionary archivableDictionary = new ArchivableDictionary();
            foreach (var item in this)
            {
                archivableDictionary.Set(item.Key, item.Value.IsEditable);
            }

            return archivableDictionary;
        }


        /// <summary>
        /// Maps each key to the text of its Type, which the reader turns back into a type through
        /// Type.GetType or the Color check.
        /// </summary>
        private ArchivableDictionary CreateDataTypeDictionary()
        {
            ArchivableDictionary archivableDictionary = new ArchivableDictionary();
            foreach (var item in this)
            {
                archivableDictionary.Set(item.Key, item.Value.Type.ToString());
            }

            return archivableDictionary;
        }

        private ArchivableDictionary CreateValueDictionary()
        {
            ArchivableDictionary archivableDictionary = new ArchivableDictionary();
            foreach (var item in this)
            {
                archivableDictionary.Set(item.Key, item.Value.ReadValue());
            }

            return archivableDictionary;
        }

        /// <summary>
        /// Rebuilds a table from user text alone. If either side dictionary is missing, every key
        /// becomes an editable string entry; if a key is missing from either dictionary, only that
        /// key does. Keys flagged not editable are skipped, so only editable entries come back.
        /// Otherwise the stored type name and text go to ApeMetaDataFactory.TryParseMetaData, and a
        /// null result drops the key.
        /// </summary>
        public static ApeMetaDataTable DeserializeFromObjectAttributes(ObjectAttributes attributes)
        {
            bool hasDatatypeArchivableDictionary = attributes.UserDictionary.TryGetDictionary(DATATYPE_TABLE_KEY, out ArchivableDictionary datatypeTable);
            bool hasEditTypeArchivableDictionary = attributes.UserDictionary.TryGetDictionary(EDIT_TABLE_KEY, out ArchivableDictionary editTable);
            ApeMetaDataTable result = new ApeMetaDataTable();
            foreach (string keypair in attributes.GetUserStrings().AllKeys)
            {
                var value = attributes.GetUserString(keypair);
                IApeMetaData metaData = null;
                //Doesnt contain both so just assume string
                if (!hasDatatypeArchivableDictionary || !hasEditTypeArchivableDictionary)
                {
                    metaData = new ApeEditableStringMetaData(keypair, value);
                    result.Add(metaData);
                    continue;
                }

                bool hasKeyInDatatype = datatypeTable.TryGetString(keypair, out string type);
                bool hasKeyInEdit = editTable.TryGetBool(keypair, out bool isEdit);

                if (!hasKeyInDatatype || !hasKeyInEdit)
                {
                    metaData = new ApeEditableStringMetaData(keypair, value);
                    result.Add(metaData);
                    continue;
                }

                if (!isEdit)
                {
                    continue;
                }

                // Type.GetType does not resolve System.Drawing.Color from a name that lacks its
                // assembly, so any type text containing that name is mapped to typeof(Color)
                // directly.
                if(!type.Contains("System.Drawing.Color"))
                {
                    metaData = ApeMetaDataFactory.TryParseMetaData(Type.GetType(type), keypair, value);
                }
                else
                {
                    metaData = ApeMetaDataFactory.TryParseMetaData(typeof(Color), keypair, value);
                }

                if(metaData != null)
                {
                    result.Add(metaData);
                }

               
            }

            return result;
        }


        /// <summary>
        /// Keys missing here are added from other. For shared keys, the other entry replaces this
        /// one only when the current entry is editable, so non-editable entries keep their values.
        /// E.g. with editable A and fixed B here, merging A, B and C takes A and C from other and
        /// keeps B.
        /// </summary>
        public void Merge(ApeMetaDataTable other)
        {
            foreach (KeyValuePair<string, IApeMetaData> item in other)
            {
                if (!ContainsKey(item.Key))
                {
                    //Add metadata that doesnt exist before
                    Add(item.Value);
                    continue;
                }

                //Only override value if it is an editable metadata value
                if (this.keyValuePairs[item.Key].IsEditable)
                {
                    keyValuePairs[item.Key] = item.Value;
                }
            }
        }


        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Enumerates the live dictionary, so adding or removing entries during a foreach throws
        /// InvalidOperationException.
        /// </summary>
        public IEnumerator<KeyValuePair<string, IApeMetaData>> GetEnumerator()
        {
            return keyValuePairs.GetEnumerator();
        }

        /// <summary>
        /// Writes the dictionary under the field name, which the protected constructor matches when
        /// reading.
        /// </summary>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(nameof(keyValuePairs), this.keyValuePairs);
        }
    }
}
