// Stand-in for RhinoCommon's Rhino.Collections.ArchivableDictionary: a string-keyed dictionary of simple
// values (numbers, text, guids, points, nested dictionaries...) that can be cloned and archived.
using System;
using System.Collections;
using System.Collections.Generic;
using Rhino.Geometry;

namespace Rhino.Collections
{
  [Serializable]
  public partial class ArchivableDictionary : IEnumerable<KeyValuePair<string, object>>
  {
    readonly Dictionary<string, object> m_items = new Dictionary<string, object>();
    public ArchivableDictionary() { }
    public ArchivableDictionary(int version) { Version = version; }
    public ArchivableDictionary(int version, string name) { Version = version; Name = name; }
    public int Version { get; set; }
    public string Name { get; set; }
    public int Count => m_items.Count;
    public string[] Keys { get { var k = new string[m_items.Count]; m_items.Keys.CopyTo(k, 0); return k; } }
    public object[] Values { get { var v = new object[m_items.Count]; m_items.Values.CopyTo(v, 0); return v; } }
    public object this[string key]
    {
      get => m_items.TryGetValue(key, out var v) ? v : null;
      set => m_items[key] = value is ArchivableDictionary d ? d.Clone() : value;
    }
    public bool ContainsKey(string key) => key != null && m_items.ContainsKey(key);
    public bool Remove(string key) => key != null && m_items.Remove(key);
    public void Clear() => m_items.Clear();
    public bool TryGetValue(string key, out object value) => m_items.TryGetValue(key, out value);

    bool SetValue(string key, object value) { if (key == null) return false; m_items[key] = value; return true; }
    public bool Set(string key, bool val) => SetValue(key, val);
    public bool Set(string key, byte val) => SetValue(key, val);
    public bool Set(string key, sbyte val) => SetValue(key, val);
    public bool Set(string key, short val) => SetValue(key, val);
    public bool Set(string key, ushort val) => SetValue(key, val);
    public bool Set(string key, int val) => SetValue(key, val);
    public bool Set(string key, uint val) => SetValue(key, val);
    public bool Set(string key, long val) => SetValue(key, val);
    public bool Set(string key, float val) => SetValue(key, val);
    public bool Set(string key, double val) => SetValue(key, val);
    public bool Set(string key, decimal val) => SetValue(key, val);
    public bool Set(string key, char val) => SetValue(key, val);
    public bool Set(string key, string val) => SetValue(key, val);
    public bool Set(string key, Guid val) => SetValue(key, val);
    public bool Set(string key, Point3d val) => SetValue(key, val);
    public bool Set(string key, Vector3d val) => SetValue(key, val);
    public bool Set(string key, Plane val) => SetValue(key, val);
    public bool Set(string key, Transform val) => SetValue(key, val);
    public bool Set(string key, Interval val) => SetValue(key, val);
    public bool Set(string key, BoundingBox val) => SetValue(key, val);
    public bool Set(string key, Line val) => SetValue(key, val);
    public bool Set(string key, System.Drawing.Color val) => SetValue(key, val);
    public bool Set(string key, IEnumerable<Guid> val) => SetValue(key, new List<Guid>(val));
    public bool Set(string key, IEnumerable<string> val) => SetValue(key, new List<string>(val));
    public bool Set(string key, IEnumerable<int> val) => SetValue(key, new List<int>(val));
    public bool Set(string key, IEnumerable<double> val) => SetValue(key, new List<double>(val));
    public bool Set(string key, IEnumerable<bool> val) => SetValue(key, new List<bool>(val));
    public bool Set(string key, IEnumerable<Point3d> val) => SetValue(key, new List<Point3d>(val));
    public bool Set(string key, ArchivableDictionary val) => SetValue(key, val?.Clone());
    public bool Set(string key, GeometryBase val) => SetValue(key, val?.Duplicate());
    public bool Set(string key, DocObjects.ObjectAttributes val) => SetValue(key, val?.Duplicate());
    public bool SetEnumValue<T>(string key, T enumValue) where T : struct => SetValue(key, enumValue.ToString());
    public T GetEnumValue<T>(string key) where T : struct => (T)Enum.Parse(typeof(T), (string)m_items[key]);
    public bool TryGetEnumValue<T>(string key, out T enumValue) where T : struct
    {
      enumValue = default(T);
      return m_items.TryGetValue(key, out var v) && v is string s && Enum.TryParse(s, out enumValue);
    }

    bool TryGet<T>(string key, out T value)
    {
      if (key != null && m_items.TryGetValue(key, out var v) && v is T t) { value = t; return true; }
      value = default(T); return false;
    }
    T Get<T>(string key) { if (!m_items.TryGetValue(key, out var v)) throw new KeyNotFoundException(key); return (T)v; }
    T Get<T>(string key, T defaultValue) => TryGet(key, out T v) ? v : defaultValue;
    public bool TryGetBool(string key, out bool value) => TryGet(key, out value);
    public bool TryGetInteger(string key, out int value) => TryGet(key, out value);
    public bool TryGetDouble(string key, out double value)
    {
      if (TryGet(key, out value)) return true;
      if (key != null && m_items.TryGetValue(key, out var v) && (v is int || v is float || v is long)) { value = Convert.ToDouble(v); return true; }
      return false;
    }
    public bool TryGetString(string key, out string value) => TryGet(key, out value);
    public bool TryGetGuid(string key, out Guid value) => TryGet(key, out value);
    public bool TryGetPlane(string key, out Plane value) => TryGet(key, out value);
    public bool TryGetDictionary(string key, out ArchivableDictionary value) => TryGet(key, out value);
    public bool GetBool(string key) => Get<bool>(key);
    public bool GetBool(string key, bool defaultValue) => Get(key, defaultValue);
    public int GetInteger(string key) => Get<int>(key);
    public int GetInteger(string key, int defaultValue) => Get(key, defaultValue);
    public double GetDouble(string key) => Get<double>(key);
    public double GetDouble(string key, double defaultValue) => Get(key, defaultValue);
    public string GetString(string key) => Get<string>(key);
    public string GetString(string key, string defaultValue) => Get(key, defaultValue);
    public Guid GetGuid(string key) => Get<Guid>(key);
    public Guid GetGuid(string key, Guid defaultValue) => Get(key, defaultValue);
    public Point3d GetPoint3d(string key) => Get<Point3d>(key);
    public Point3d GetPoint3d(string key, Point3d defaultValue) => Get(key, defaultValue);
    public Plane GetPlane(string key) => Get<Plane>(key);
    public ArchivableDictionary GetDictionary(string key) => Get<ArchivableDictionary>(key);
    public ArchivableDictionary GetDictionary(string key, ArchivableDictionary defaultValue) => Get(key, defaultValue);

    public void AddContentsFrom(ArchivableDictionary source)
    {
      if (source == null) return;
      foreach (var kv in source.m_items) m_items[kv.Key] = CloneValue(kv.Value);
    }
    public ArchivableDictionary Clone()
    {
      var d = new ArchivableDictionary(Version, Name);
      d.AddContentsFrom(this);
      return d;
    }
    static object CloneValue(object v)
    {
      switch (v)
      {
        case ArchivableDictionary d: return d.Clone();
        case GeometryBase g: return g.Duplicate();
        case DocObjects.ObjectAttributes a: return a.Duplicate();
        case ICloneable c: return c.Clone();
        case IList list when v.GetType().IsGenericType: return Activator.CreateInstance(v.GetType(), list);
        default: return v;
      }
    }
    public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => m_items.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
