// Stand-in for GH_IO.Serialization.GH_Chunk (McNeel's GH_IO.dll): a named node of an archive
// holding items and child chunks; it is both the reader and the writer that objects are given.
using GH_IO.Types;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Xml.Linq;

namespace GH_IO.Serialization
{
    public partial class GH_Chunk : GH_IReader, GH_IWriter
    {
        private readonly List<GH_Item> items = new List<GH_Item>();
        private readonly List<GH_IChunk> chunks = new List<GH_IChunk>();

        public string Name { get; }
        public int Index { get; }
        public int ItemCount => items.Count;
        public int ChunkCount => chunks.Count;
        public List<GH_Item> Items => items;
        public List<GH_IChunk> Chunks => chunks;

        public GH_Chunk(string name) : this(name, -1) { }

        public GH_Chunk(string name, int index)
        {
            Name = name;
            Index = index;
        }

        public override string ToString() => $"{Name}{(Index >= 0 ? "(" + Index + ")" : "")}: {ItemCount} items, {ChunkCount} chunks";

        #region Reading

        public GH_Item FindItem(string itemName) => FindItem(itemName, -1);

        public GH_Item FindItem(string itemName, int itemIndex) =>
            items.FirstOrDefault(i => i.Index == itemIndex && string.Equals(i.Name, itemName, StringComparison.OrdinalIgnoreCase));

        public bool ItemExists(string itemName) => FindItem(itemName) != null;
        public bool ItemExists(string itemName, int itemIndex) => FindItem(itemName, itemIndex) != null;

        public GH_IReader FindChunk(string chunkName) => FindChunk(chunkName, -1);

        public GH_IReader FindChunk(string chunkName, int chunkIndex) =>
            chunks.OfType<GH_Chunk>().FirstOrDefault(c => c.Index == chunkIndex && string.Equals(c.Name, chunkName, StringComparison.OrdinalIgnoreCase));

        public bool ChunkExists(string chunkName) => FindChunk(chunkName) != null;
        public bool ChunkExists(string chunkName, int chunkIndex) => FindChunk(chunkName, chunkIndex) != null;

        private GH_Item Require(string itemName, int itemIndex)
        {
            var item = FindItem(itemName, itemIndex);
            if (item == null)
                throw new KeyNotFoundException($"Item '{itemName}'{(itemIndex >= 0 ? "(" + itemIndex + ")" : "")} not found in chunk '{Name}'");
            return item;
        }

        public bool GetBoolean(string itemName) => GetBoolean(itemName, -1);
        public bool GetBoolean(string itemName, int itemIndex) => Require(itemName, itemIndex)._bool;
        public int GetInt32(string itemName) => GetInt32(itemName, -1);
        public int GetInt32(string itemName, int itemIndex) => Require(itemName, itemIndex)._int32;
        public long GetInt64(string itemName) => Convert.ToInt64(Require(itemName, -1).InternalData);
        public double GetDouble(string itemName) => GetDouble(itemName, -1);
        public double GetDouble(string itemName, int itemIndex) => Require(itemName, itemIndex)._double;
        public DateTime GetDate(string itemName) => Require(itemName, -1)._date;
        public Guid GetGuid(string itemName) => GetGuid(itemName, -1);
        public Guid GetGuid(string itemName, int itemIndex) => Require(itemName, itemIndex)._guid;
        public string GetString(string itemName) => GetString(itemName, -1);
        public string GetString(string itemName, int itemIndex) => Require(itemName, itemIndex)._string;
        public byte[] GetByteArray(string itemName) => GetByteArray(itemName, -1);
        public byte[] GetByteArray(string itemName, int itemIndex) => Require(itemName, itemIndex)._bytearray;
        public double[] GetDoubleArray(string itemName) => Require(itemName, -1)._doublearray;
        public Color GetDrawingColor(string itemName) => GetDrawingColor(itemName, -1);
        public Color GetDrawingColor(string itemName, int itemIndex) => Require(itemName, itemIndex)._drawing_color;
        public PointF GetDrawingPointF(string itemName) => (PointF)Require(itemName, -1).InternalData;
        public GH_Point3D GetPoint3D(string itemName) => GetPoint3D(itemName, -1);
        public GH_Point3D GetPoint3D(string itemName, int itemIndex) => Require(itemName, itemIndex)._point3d;
        public GH_Plane GetPlane(string itemName) => GetPlane(itemName, -1);
        public GH_Plane GetPlane(string itemName, int itemIndex) => Require(itemName, itemIndex)._plane;
        public GH_Line GetLine(string itemName) => (GH_Line)Require(itemName, -1).InternalData;
        public GH_Interval1D GetInterval1D(string itemName) => (GH_Interval1D)Require(itemName, -1).InternalData;
        public GH_Version GetVersion(string itemName) => Require(itemName, -1)._version;

        private bool TryGet<T>(string itemName, ref T value, Func<GH_Item, T> read)
        {
            var item = FindItem(itemName);
            if (item == null)
                return false;
            value = read(item);
            return true;
        }

        public bool TryGetBoolean(string itemName, ref bool value) => TryGet(itemName, ref value, i => i._bool);
        public bool TryGetInt32(string itemName, ref int value) => TryGet(itemName, ref value, i => i._int32);
        public bool TryGetInt64(string itemName, ref long value) => TryGet(itemName, ref value, i => Convert.ToInt64(i.InternalData));
        public bool TryGetDouble(string itemName, ref double value) => TryGet(itemName, ref value, i => i._double);
        public bool TryGetDate(string itemName, ref DateTime value) => TryGet(itemName, ref value, i => i._date);
        public bool TryGetGuid(string itemName, ref Guid value) => TryGet(itemName, ref value, i => i._guid);
        public bool TryGetString(string itemName, ref string value) => TryGet(itemName, ref value, i => i._string);
        public bool TryGetPlane(string itemName, ref GH_Plane value) => TryGet(itemName, ref value, i => i._plane);
        public bool TryGetPoint3D(string itemName, ref GH_Point3D value) => TryGet(itemName, ref value, i => i._point3d);

        #endregion

        #region Writing

        public GH_IWriter CreateChunk(string chunkName) => CreateChunk(chunkName, -1);

        public GH_IWriter CreateChunk(string chunkName, int chunkIndex)
        {
            var chunk = new GH_Chunk(chunkName, chunkIndex);
            chunks.Add(chunk);
            return chunk;
        }

        public bool RemoveItem(string itemName) => items.RemoveAll(i => i.Index == -1 && string.Equals(i.Name, itemName, StringComparison.OrdinalIgnoreCase)) > 0;

        public bool RemoveChunk(string chunkName) => chunks.RemoveAll(c => c.Index == -1 && string.Equals(c.Name, chunkName, StringComparison.OrdinalIgnoreCase)) > 0;

        /// <summary>Setting an item that exists (same name and index) replaces it.</summary>
        private void Set(string itemName, int itemIndex, GH_Types type, object value)
        {
            if (string.IsNullOrEmpty(itemName))
                throw new ArgumentException("Archive items need a name", nameof(itemName));
            var item = new GH_Item(itemName, itemIndex, type, value);
            int at = items.FindIndex(i => i.Index == itemIndex && string.Equals(i.Name, itemName, StringComparison.OrdinalIgnoreCase));
            if (at >= 0)
                items[at] = item;
            else
                items.Add(item);
        }

        public void SetBoolean(string itemName, bool itemValue) => Set(itemName, -1, GH_Types.gh_bool, itemValue);
        public void SetBoolean(string itemName, int itemIndex, bool itemValue) => Set(itemName, itemIndex, GH_Types.gh_bool, itemValue);
        public void SetInt32(string itemName, int itemValue) => Set(itemName, -1, GH_Types.gh_int32, itemValue);
        public void SetInt32(string itemName, int itemIndex, int itemValue) => Set(itemName, itemIndex, GH_Types.gh_int32, itemValue);
        public void SetInt64(string itemName, long itemValue) => Set(itemName, -1, GH_Types.gh_int64, itemValue);
        public void SetDouble(string itemName, double itemValue) => Set(itemName, -1, GH_Types.gh_double, itemValue);
        public void SetDouble(string itemName, int itemIndex, double itemValue) => Set(itemName, itemIndex, GH_Types.gh_double, itemValue);
        public void SetDate(string itemName, DateTime itemValue) => Set(itemName, -1, GH_Types.gh_date, itemValue);
        public void SetGuid(string itemName, Guid itemValue) => Set(itemName, -1, GH_Types.gh_guid, itemValue);
        public void SetGuid(string itemName, int itemIndex, Guid itemValue) => Set(itemName, itemIndex, GH_Types.gh_guid, itemValue);
        public void SetString(string itemName, string itemValue) => Set(itemName, -1, GH_Types.gh_string, itemValue);
        public void SetString(string itemName, int itemIndex, string itemValue) => Set(itemName, itemIndex, GH_Types.gh_string, itemValue);
        public void SetByteArray(string itemName, byte[] itemValue) => Set(itemName, -1, GH_Types.gh_bytearray, itemValue);
        public void SetByteArray(string itemName, int itemIndex, byte[] itemValue) => Set(itemName, itemIndex, GH_Types.gh_bytearray, itemValue);
        public void SetDoubleArray(string itemName, double[] itemValue) => Set(itemName, -1, GH_Types.gh_doublearray, itemValue);
        public void SetDrawingColor(string itemName, Color itemValue) => Set(itemName, -1, GH_Types.gh_drawing_color, itemValue);
        public void SetDrawingColor(string itemName, int itemIndex, Color itemValue) => Set(itemName, itemIndex, GH_Types.gh_drawing_color, itemValue);
        public void SetDrawingPointF(string itemName, PointF itemValue) => Set(itemName, -1, GH_Types.gh_drawing_pointf, itemValue);
        public void SetPoint3D(string itemName, GH_Point3D itemValue) => Set(itemName, -1, GH_Types.gh_point3d, itemValue);
        public void SetPoint3D(string itemName, int itemIndex, GH_Point3D itemValue) => Set(itemName, itemIndex, GH_Types.gh_point3d, itemValue);
        public void SetPlane(string itemName, GH_Plane itemValue) => Set(itemName, -1, GH_Types.gh_plane, itemValue);
        public void SetPlane(string itemName, int itemIndex, GH_Plane itemValue) => Set(itemName, itemIndex, GH_Types.gh_plane, itemValue);
        public void SetLine(string itemName, GH_Line itemValue) => Set(itemName, -1, GH_Types.gh_line, itemValue);
        public void SetInterval1D(string itemName, GH_Interval1D itemValue) => Set(itemName, -1, GH_Types.gh_interval1d, itemValue);
        public void SetVersion(string itemName, GH_Version itemValue) => Set(itemName, -1, GH_Types.gh_version, itemValue);
        public void SetVersion(string itemName, int major, int minor, int revision) => SetVersion(itemName, new GH_Version(major, minor, revision));

        #endregion

        #region XML text

        internal XElement ToXml(string elementName)
        {
            var element = new XElement(elementName, new XAttribute("name", Name));
            if (Index >= 0)
                element.Add(new XAttribute("index", Index));
            if (items.Count > 0)
            {
                element.Add(new XElement("items", new XAttribute("count", items.Count),
                    items.Select(i =>
                    {
                        // Items are written with a type_name attribute only; Grasshopper's own XML
                        // archives also give each item a type_code attribute, which this stub
                        // neither writes nor reads.
                        var x = new XElement("item", new XAttribute("name", i.Name), new XAttribute("type_name", i.Type.ToString()), i.Text());
                        if (i.HasIndex)
                            x.Add(new XAttribute("index", i.Index));
                        return x;
                    })));
            }
            if (chunks.Count > 0)
                element.Add(new XElement("chunks", new XAttribute("count", chunks.Count), chunks.OfType<GH_Chunk>().Select(c => c.ToXml("chunk"))));
            return element;
        }

        internal static GH_Chunk FromXml(XElement element)
        {
            var indexAttribute = element.Attribute("index");
            var chunk = new GH_Chunk((string)element.Attribute("name"), indexAttribute == null ? -1 : (int)indexAttribute);
            var itemsElement = element.Element("items");
            if (itemsElement != null)
            {
                foreach (var x in itemsElement.Elements("item"))
                {
                    var itemIndex = x.Attribute("index");
                    var type = (GH_Types)Enum.Parse(typeof(GH_Types), (string)x.Attribute("type_name"));
                    chunk.items.Add(GH_Item.FromText((string)x.Attribute("name"), itemIndex == null ? -1 : (int)itemIndex, type, x.Value));
                }
            }
            var chunksElement = element.Element("chunks");
            if (chunksElement != null)
            {
                foreach (var x in chunksElement.Elements("chunk"))
                    chunk.chunks.Add(FromXml(x));
            }
            return chunk;
        }

        #endregion
    }
}
