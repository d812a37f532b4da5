// Stand-in for RhinoCommon's Rhino.FileIO.BinaryArchiveReader/Writer: a plain binary stream of the values
// that user data writes and reads back (no 3dm chunk layout).
using System;
using System.Collections.Generic;
using System.IO;
using Rhino.Collections;
using Rhino.Geometry;

namespace Rhino.FileIO
{
  public partial class BinaryArchiveWriter
  {
    readonly BinaryWriter m_writer;
    public BinaryArchiveWriter(Stream stream) { m_writer = new BinaryWriter(stream); }
    /// <summary>
    /// No method in this stub sets this flag. A write that fails throws from the underlying
    /// BinaryWriter instead. In RhinoCommon, the archive records a failed write in this flag.
    /// </summary>
    public bool WriteErrorOccured { get; set; }
    public void WriteBool(bool value) => m_writer.Write(value);
    public void WriteByte(byte value) => m_writer.Write(value);
    public void WriteInt(int value) => m_writer.Write(value);
    public void WriteDouble(double value) => m_writer.Write(value);
    public void WriteString(string value) { m_writer.Write(value != null); if (value != null) m_writer.Write(value); }
    public void WriteGuid(Guid value) => m_writer.Write(value.ToByteArray());
    public void WritePoint3d(Point3d value) { WriteDouble(value.X); WriteDouble(value.Y); WriteDouble(value.Z); }
    public void WriteVector3d(Vector3d value) { WriteDouble(value.X); WriteDouble(value.Y); WriteDouble(value.Z); }
    public void WritePlane(Plane value) { WritePoint3d(value.Origin); WriteVector3d(value.XAxis); WriteVector3d(value.YAxis); WriteVector3d(value.ZAxis); }
    public void WriteTransform(Transform value) { for (int r = 0; r < 4; r++) for (int c = 0; c < 4; c++) WriteDouble(value[r, c]); }
    public void WriteStringArray(IEnumerable<string> value) { var l = new List<string>(value); WriteInt(l.Count); foreach (var s in l) WriteString(s); }
    public void WriteGuidArray(IEnumerable<Guid> value) { var l = new List<Guid>(value); WriteInt(l.Count); foreach (var g in l) WriteGuid(g); }
    /// <summary>Writes each entry with a type tag; values of other types are written as text.</summary>
    public void WriteDictionary(ArchivableDictionary dictionary)
    {
      WriteInt(dictionary.Version); WriteString(dictionary.Name); WriteInt(dictionary.Count);
      foreach (var kv in dictionary)
      {
        WriteString(kv.Key);
        switch (kv.Value)
        {
          case bool b: WriteByte(1); WriteBool(b); break;
          case int i: WriteByte(2); WriteInt(i); break;
          case double d: WriteByte(3); WriteDouble(d); break;
          case string s: WriteByte(4); WriteString(s); break;
          case Guid g: WriteByte(5); WriteGuid(g); break;
          case Point3d p: WriteByte(6); WritePoint3d(p); break;
          case Vector3d v: WriteByte(7); WriteVector3d(v); break;
          case Plane pl: WriteByte(8); WritePlane(pl); break;
          case ArchivableDictionary sub: WriteByte(9); WriteDictionary(sub); break;
          case List<Guid> gl: WriteByte(10); WriteGuidArray(gl); break;
          case List<string> sl: WriteByte(11); WriteStringArray(sl); break;
          case Transform t: WriteByte(12); WriteTransform(t); break;
          // Any other value type, such as a float or a Color, is written under tag 0 as invariant
          // text. The default case in ReadDictionary then returns it as a string, so its type is
          // not restored. RhinoCommon's archive stores those types as themselves.
          default: WriteByte(0); WriteString(Convert.ToString(kv.Value, System.Globalization.CultureInfo.InvariantCulture)); break;
        }
      }
    }
  }

  public partial class BinaryArchiveReader
  {
    readonly BinaryReader m_reader;
    public BinaryArchiveReader(Stream stream) { m_reader = new BinaryReader(stream); }
    public bool ReadErrorOccured { get; set; }
    public bool ReadBool() => m_reader.ReadBoolean();
    public byte ReadByte() => m_reader.ReadByte();
    public int ReadInt() => m_reader.ReadInt32();
    public double ReadDouble() => m_reader.ReadDouble();
    public string ReadString() => m_reader.ReadBoolean() ? m_reader.ReadString() : null;
    public Guid ReadGuid() => new Guid(m_reader.ReadBytes(16));
    public Point3d ReadPoint3d() => new Point3d(ReadDouble(), ReadDouble(), ReadDouble());
    public Vector3d ReadVector3d() => new Vector3d(ReadDouble(), ReadDouble(), ReadDouble());
    public Plane ReadPlane() { var p = Plane.WorldXY; p.Origin = ReadPoint3d(); p.XAxis = ReadVector3d(); p.YAxis = ReadVector3d(); p.ZAxis = ReadVector3d(); return p; }
    public Transform ReadTransform() { var t = new Transform(); for (int r = 0; r < 4; r++) for (int c = 0; c < 4; c++) t[r, c] = ReadDouble(); return t; }
    public string[] ReadStringArray() { var a = new string[ReadInt()]; for (int i = 0; i < a.Length; i++) a[i] = ReadString(); return a; }
    public Guid[] ReadGuidArray() { var a = new Guid[ReadInt()]; for (int i = 0; i < a.Length; i++) a[i] = ReadGuid(); return a; }
    public ArchivableDictionary ReadDictionary()
    {
      var d = new ArchivableDictionary(ReadInt(), ReadString());
      int n = ReadInt();
      for (int i = 0; i < n; i++)
      {
        var key = ReadString();
        switch (ReadByte())
        {
          case 1: d.Set(key, ReadBool()); break;
          case 2: d.Set(key, ReadInt()); break;
          case 3: d.Set(key, ReadDouble()); break;
          case 4: d.Set(key, ReadString()); break;
          case 5: d.Set(key, ReadGuid()); break;
          case 6: d.Set(key, ReadPoint3d()); break;
          case 7: d.Set(key, ReadVector3d()); break;
          case 8: d.Set(key, ReadPlane()); break;
          case 9: d.Set(key, ReadDictionary()); break;
          case 10: d.Set(key, (IEnumerable<Guid>)ReadGuidArray()); break;
          case 11: d.Set(key, (IEnumerable<string>)ReadStringArray()); break;
          case 12: d.Set(key, ReadTransform()); break;
          default: d.Set(key, ReadString()); break;
        }
      }
      return d;
    }
  }
}
