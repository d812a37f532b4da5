// Stand-in for RhinoCommon's Rhino.Runtime.CommonObject: the base of geometry and attributes, carrying user data,
// a user dictionary and user strings, all copied when the object is duplicated.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using Rhino.Collections;
using Rhino.DocObjects.Custom;

namespace Rhino.Runtime
{
  [Serializable]
  public partial class CommonObject : IDisposable
  {
    UserDataList m_userData;
    ArchivableDictionary m_userDictionary;
    Dictionary<string, string> m_userStrings = new Dictionary<string, string>();

    public virtual bool IsValid => true;
    public bool IsDocumentControlled { get; internal set; }
    public bool Disposed { get; private set; }
    public UserDataList UserData => m_userData ?? (m_userData = new UserDataList(this));
    public ArchivableDictionary UserDictionary => m_userDictionary ?? (m_userDictionary = new ArchivableDictionary());
    public bool HasUserData => (m_userData != null && m_userData.Count > 0) || (m_userDictionary != null && m_userDictionary.Count > 0);

    public bool SetUserString(string key, string value)
    {
      if (key == null) return false;
      if (value == null) m_userStrings.Remove(key); else m_userStrings[key] = value;
      return true;
    }
    public string GetUserString(string key) => key != null && m_userStrings.TryGetValue(key, out var v) ? v : null;
    public NameValueCollection GetUserStrings()
    {
      var c = new NameValueCollection();
      foreach (var kv in m_userStrings) c.Add(kv.Key, kv.Value);
      return c;
    }
    public void DeleteAllUserStrings() => m_userStrings.Clear();

    /// <summary>Copies user strings, the user dictionary and user data (through UserData.OnDuplicate) from source.</summary>
    internal void CopyUserContentFrom(CommonObject source)
    {
      m_userStrings = new Dictionary<string, string>(source.m_userStrings);
      m_userDictionary = source.m_userDictionary?.Clone();
      m_userData = null;
      if (source.m_userData != null)
        foreach (var ud in source.m_userData)
        {
          var copy = ud.Duplicate();
          if (copy != null) UserData.Add(copy);
        }
    }

    /// <summary>A member-wise copy with its own user content; subclasses deep-copy their own fields in OnDuplicated.</summary>
    internal CommonObject DuplicateCommon()
    {
      var c = (CommonObject)MemberwiseClone();
      c.IsDocumentControlled = false;
      c.CopyUserContentFrom(this);
      c.OnDuplicated();
      return c;
    }
    internal virtual void OnDuplicated() { }

    public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
    protected virtual void Dispose(bool disposing) { Disposed = true; }
  }
}
