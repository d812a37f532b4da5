// Stand-in for RhinoCommon's Rhino.DocObjects.Custom.UserData and UserDataList: user data classes are
// copied through their OnDuplicate hook and written/read through Write/Read with a plain archive.
using System;
using System.Collections;
using System.Collections.Generic;
using Rhino.FileIO;
using Rhino.Geometry;
using Rhino.Runtime;

namespace Rhino.DocObjects.Custom
{
  public abstract partial class UserData : IDisposable
  {
    protected UserData() { }
    public virtual string Description => GetType().Name;
    public virtual bool ShouldWrite => false;
    public CommonObject Parent { get; internal set; }
    public Transform Transform { get; set; } = Transform.Identity;
    protected virtual void OnDuplicate(UserData source) { }
    protected virtual void OnTransform(Transform transform) { Transform = transform * Transform; }
    protected virtual bool Read(BinaryArchiveReader archive) => true;
    protected virtual bool Write(BinaryArchiveWriter archive) => true;

    /// <summary>A new instance of the same class (public or non-public parameterless constructor) given OnDuplicate(this).</summary>
    internal UserData Duplicate()
    {
      UserData copy;
      try { copy = (UserData)Activator.CreateInstance(GetType(), true); }
      catch (MissingMethodException) { return null; }
      copy.Transform = Transform;
      copy.OnDuplicate(this);
      return copy;
    }
    internal void ApplyTransform(Transform xform) => OnTransform(xform);
    internal bool WriteTo(BinaryArchiveWriter archive) => Write(archive);
    internal bool ReadFrom(BinaryArchiveReader archive) => Read(archive);
    /// <summary>
    /// Dispose does nothing in this stub, which holds no native data. In RhinoCommon, Dispose
    /// releases the native user data that the object wraps.
    /// </summary>
    public void Dispose() { }
  }

  public partial class UserDataList : IEnumerable<UserData>
  {
    readonly CommonObject m_parent;
    readonly List<UserData> m_items = new List<UserData>();
    internal UserDataList(CommonObject parent) { m_parent = parent; }
    public int Count => m_items.Count;
    /// <summary>Adds the data; one instance per class, as in Rhino.</summary>
    public bool Add(UserData userdata)
    {
      if (userdata == null || m_items.Contains(userdata) || m_items.Exists(u => u.GetType() == userdata.GetType())) return false;
      userdata.Parent = m_parent; m_items.Add(userdata);
      return true;
    }
    public bool Remove(UserData userdata) { if (!m_items.Remove(userdata)) return false; userdata.Parent = null; return true; }
    public UserData Find(Type userdataType) => m_items.Find(u => userdataType.IsInstanceOfType(u));
    public bool Contains(Guid userdataId) => m_items.Exists(u => u.GetType().GUID == userdataId);
    public void Purge() => m_items.Clear();
    internal void TransformAll(Transform xform) { foreach (var u in m_items) u.ApplyTransform(xform); }
    public IEnumerator<UserData> GetEnumerator() => m_items.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }
}
