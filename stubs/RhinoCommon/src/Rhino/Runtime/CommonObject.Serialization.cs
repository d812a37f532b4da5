// Stand-in for RhinoCommon's serialization of geometry and attributes (CommonObject is ISerializable in
// RhinoCommon, so BinaryFormatter and Json.NET store such objects through it). Here an object's state is its
// fields, written as one self-contained binary blob (nested Rhino objects included, user data left out), and the
// serialization constructor of each class reads it back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Rhino.DocObjects.Custom;

namespace Rhino.Runtime
{
  public partial class CommonObject : ISerializable
  {
    /// <summary>
    /// The whole state goes under this one key as a stub-only binary blob, while Rhino stores an
    /// openNURBS archive instead, so data written by one cannot be read by the other.
    /// </summary>
    const string StateKey = "RhinoCommonState";

    protected CommonObject() { }

    /// <summary>Takes the fields of the object stored by GetObjectData.</summary>
    protected CommonObject(SerializationInfo info, StreamingContext context)
    {
      var bytes = (byte[])info.GetValue(StateKey, typeof(byte[]));
      object stored;
      using (var ms = new MemoryStream(bytes)) stored = StateFormatter().Deserialize(ms);
      if (stored == null || stored.GetType() != GetType()) throw new SerializationException("Stored Rhino object is a " + stored?.GetType().Name + ", not a " + GetType().Name);
      foreach (var field in StateFields(GetType())) field.SetValue(this, field.GetValue(stored));
    }

    public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
    {
      using (var ms = new MemoryStream())
      {
        StateFormatter().Serialize(ms, this);
        info.AddValue(StateKey, ms.ToArray());
      }
    }

    /// <summary>The instance fields that make up an object's state (not user data, events or [NonSerialized] fields).</summary>
    internal static IEnumerable<FieldInfo> StateFields(Type type)
    {
      for (var t = type; t != null && t != typeof(object); t = t.BaseType)
        foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
          if (!f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType) && f.FieldType != typeof(UserDataList))
            yield return f;
    }

    /// <summary>A formatter that writes Rhino objects field by field, so one blob holds a whole object graph.</summary>
    static BinaryFormatter StateFormatter()
    {
      var selector = new SurrogateSelector();
      selector.ChainSelector(new StateSelector());
      return new BinaryFormatter { SurrogateSelector = selector };
    }

    sealed partial class StateSelector : ISurrogateSelector
    {
      ISurrogateSelector m_next;
      static readonly StateSurrogate s_surrogate = new StateSurrogate();
      public void ChainSelector(ISurrogateSelector selector) => m_next = selector;
      public ISurrogateSelector GetNextSelector() => m_next; // called by .NET serialization through ISurrogateSelector
      public ISerializationSurrogate GetSurrogate(Type type, StreamingContext context, out ISurrogateSelector selector)
      {
        if (typeof(CommonObject).IsAssignableFrom(type)) { selector = this; return s_surrogate; }
        selector = null;
        return m_next?.GetSurrogate(type, context, out selector);
      }
    }

    sealed partial class StateSurrogate : ISerializationSurrogate
    {
      static string Key(FieldInfo f) => f.DeclaringType.FullName + "." + f.Name;
      public void GetObjectData(object obj, SerializationInfo info, StreamingContext context)
      {
        foreach (var f in StateFields(obj.GetType())) info.AddValue(Key(f), f.GetValue(obj), f.FieldType);
      }
      // called by BinaryFormatter through ISerializationSurrogate when it reads a Rhino object
      public object SetObjectData(object obj, SerializationInfo info, StreamingContext context, ISurrogateSelector selector)
      {
        foreach (var f in StateFields(obj.GetType())) f.SetValue(obj, info.GetValue(Key(f), f.FieldType));
        return obj;
      }
    }
  }
}

namespace Rhino.Geometry
{
  public partial class GeometryBase
  {
    protected GeometryBase(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
  }
  public partial class Point
  {
    protected Point(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
  }
  public partial class PointCloud
  {
    protected PointCloud(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
  }
  public partial class TextDot
  {
    protected TextDot(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
  }
  public partial class Curve
  {
    protected Curve(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
  }
  public partial class LineCurve
  {
    protected LineCurve(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
  }
  public partial class PolylineCurve
  {
    protected PolylineCurve(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
  }
  public partial class ArcCurve
  {
    protected ArcCurve(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
  }
  public partial class NurbsCurve
  {
    protected NurbsCurve(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
  }
  public partial class PolyCurve
  {
    protected PolyCurve(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
  }
  public partial class Brep
  {
    protected Brep(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
  }
  public partial class BrepVertex
  {
    protected BrepVertex(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
  }
  public partial class BrepEdge
  {
    protected BrepEdge(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
  }
  public partial class BrepTrim
  {
    protected BrepTrim(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
  }
  public partial class BrepFace
  {
    protected BrepFace(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
  }
  public partial class Surface
  {
    protected Surface(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
  }
  public partial class PlaneSurface
  {
    protected PlaneSurface(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
  }
  public partial class ClippingPlaneSurface
  {
    protected ClippingPlaneSurface(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
  }
  public partial class NurbsSurface
  {
    protected NurbsSurface(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
  }
  public partial class SphereSurface
  {
    protected SphereSurface(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
  }
  public partial class Extrusion
  {
    protected Extrusion(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
  }
  public partial class Mesh
  {
    protected Mesh(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
  }
}

namespace Rhino.Geometry
{
  public partial class InstanceReferenceGeometry
  {
    protected InstanceReferenceGeometry(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
  }
}

namespace Rhino.DocObjects
{
  public partial class Layer
  {
    protected Layer(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
  }
  public partial class ObjectAttributes
  {
    protected ObjectAttributes(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }
  }
}
