// Stand-in for the GH_IO serialization interfaces (McNeel's GH_IO.dll): an object that writes
// itself into an archive chunk and reads itself back, and the chunk as reader and writer.
using GH_IO.Types;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace GH_IO
{
    public partial interface GH_ISerializable
    {
        bool Write(Serialization.GH_IWriter writer);
        bool Read(Serialization.GH_IReader reader);
    }
}

namespace GH_IO.Serialization
{
    public partial interface GH_IChunk
    {
        string Name { get; }
        int Index { get; }
        int ItemCount { get; }
        int ChunkCount { get; }
        List<GH_Item> Items { get; }
        List<GH_IChunk> Chunks { get; }
    }

    public partial interface GH_IReader : GH_IChunk
    {
        GH_Item FindItem(string itemName);
        GH_Item FindItem(string itemName, int itemIndex);
        bool ItemExists(string itemName);
        bool ItemExists(string itemName, int itemIndex);
        GH_IReader FindChunk(string chunkName);
        GH_IReader FindChunk(string chunkName, int chunkIndex);
        bool ChunkExists(string chunkName);
        bool ChunkExists(string chunkName, int chunkIndex);

        /// <summary>
        /// Only part of Grasshopper's GH_IReader getters appear here; the library's interface also
        /// has others, such as GetSingle and GetDrawingRectangle, which code built against this
        /// stub cannot call.
        /// </summary>
        bool GetBoolean(string itemName);
        bool GetBoolean(string itemName, int itemIndex);
        int GetInt32(string itemName);
        int GetInt32(string itemName, int itemIndex);
        long GetInt64(string itemName);
        double GetDouble(string itemName);
        double GetDouble(string itemName, int itemIndex);
        DateTime GetDate(string itemName);
        Guid GetGuid(string itemName);
        Guid GetGuid(string itemName, int itemIndex);
        string GetString(string itemName);
        string GetString(string itemName, int itemIndex);
        byte[] GetByteArray(string itemName);
        byte[] GetByteArray(string itemName, int itemIndex);
        double[] GetDoubleArray(string itemName);
        Color GetDrawingColor(string itemName);
        Color GetDrawingColor(string itemName, int itemIndex);
        PointF GetDrawingPointF(string itemName);
        GH_Point3D GetPoint3D(string itemName);
        GH_Point3D GetPoint3D(string itemName, int itemIndex);
        GH_Plane GetPlane(string itemName);
        GH_Plane GetPlane(string itemName, int itemIndex);
        GH_Line GetLine(string itemName);
        GH_Interval1D GetInterval1D(string itemName);
        GH_Version GetVersion(string itemName);

        bool TryGetBoolean(string itemName, ref bool value);
        bool TryGetInt32(string itemName, ref int value);
        bool TryGetInt64(string itemName, ref long value);
        bool TryGetDouble(string itemName, ref double value);
        bool TryGetDate(string itemName, ref DateTime value);
        bool TryGetGuid(string itemName, ref Guid value);
        bool TryGetString(string itemName, ref string value);
        bool TryGetPlane(string itemName, ref GH_Plane value);
        bool TryGetPoint3D(string itemName, ref GH_Point3D value);
    }

    public partial interface GH_IWriter : GH_IChunk
    {
        GH_IWriter CreateChunk(string chunkName);
        GH_IWriter CreateChunk(string chunkName, int chunkIndex);
        bool RemoveItem(string itemName);
        bool RemoveChunk(string chunkName);

        /// <summary>
        /// As with the reader, only part of Grasshopper's GH_IWriter setters are declared here; the
        /// library also has others, such as SetSingle and SetDrawingRectangle.
        /// </summary>
        void SetBoolean(string itemName, bool itemValue);
        void SetBoolean(string itemName, int itemIndex, bool itemValue);
        void SetInt32(string itemName, int itemValue);
        void SetInt32(string itemName, int itemIndex, int itemValue);
        void SetInt64(string itemName, long itemValue);
        void SetDouble(string itemName, double itemValue);
        void SetDouble(string itemName, int itemIndex, double itemValue);
        void SetDate(string itemName, DateTime itemValue);
        void SetGuid(string itemName, Guid itemValue);
        void SetGuid(string itemName, int itemIndex, Guid itemValue);
        void SetString(string itemName, string itemValue);
        void SetString(string itemName, int itemIndex, string itemValue);
        void SetByteArray(string itemName, byte[] itemValue);
        void SetByteArray(string itemName, int itemIndex, byte[] itemValue);
        void SetDoubleArray(string itemName, double[] itemValue);
        void SetDrawingColor(string itemName, Color itemValue);
        void SetDrawingColor(string itemName, int itemIndex, Color itemValue);
        void SetDrawingPointF(string itemName, PointF itemValue);
        void SetPoint3D(string itemName, GH_Point3D itemValue);
        void SetPoint3D(string itemName, int itemIndex, GH_Point3D itemValue);
        void SetPlane(string itemName, GH_Plane itemValue);
        void SetPlane(string itemName, int itemIndex, GH_Plane itemValue);
        void SetLine(string itemName, GH_Line itemValue);
        void SetInterval1D(string itemName, GH_Interval1D itemValue);
        void SetVersion(string itemName, GH_Version itemValue);
        void SetVersion(string itemName, int major, int minor, int revision);
    }
}
