/*
 * Wraps a Rhino curve object so that it keeps its own curve in Geometry, follows document
 * transforms and copies, and reports when it needs redrawing. A transform is applied to the base
 * object first, then to Geometry, and then NeedsRefresh is set so that PropertyChanged fires. A
 * duplicate copies Geometry from an ApeCustomCurve source before the base handling runs.
 */
using Rhino.DocObjects;
using Rhino.DocObjects.Custom;
using Soltavex.Ape.RhinoUtils.Utilities;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Soltavex.Ape.RhinoUtils
{
  public class ApeCustomCurve : CustomCurveObject, IApeCustomObject, INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    public void OnPropertyChanged([CallerMemberName] string propertyName = "")
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public Rhino.Geometry.GeometryBase Geometry { get; set; }

    private bool _refresh { get; set; }

    /// <summary>
    /// PropertyChanged fires, named "NeedsRefresh", only when the value actually changes, so
    /// setting true twice notifies once.
    /// </summary>
    public bool NeedsRefresh
    {
      get => _refresh;
      set
      {
        if (_refresh != value)
        {
          _refresh = value;
          OnPropertyChanged();
        }
      }
    }

    public ApeCustomCurve() { }

    public ApeCustomCurve(Rhino.Geometry.Curve curve)
      : base(curve)
    {
      Geometry = curve;
    }

    protected override void OnSelectionChanged()
    {
      base.OnSelectionChanged();
    }

    protected override void OnTransform(Rhino.Geometry.Transform transform)
    {
      base.OnTransform(transform);
      var newGeo = Geometry as Rhino.Geometry.Curve;
      // Geometry is transformed in place so the stored curve stays aligned with the moved document
      // object.
      newGeo.Transform(transform);
      Geometry = newGeo;
      NeedsRefresh = true;
    }

    /// <summary>
    /// A duplicate made by the document takes a copy of the source's Geometry, but only when the
    /// source is an ApeCustomCurve.
    /// </summary>
    protected override void OnDuplicate(Rhino.DocObjects.RhinoObject source)
    {
      var other = source as ApeCustomCurve;
      if (other != null)
      {
        Geometry = other.Geometry?.Duplicate();
      }

      base.OnDuplicate(source);
    }

    protected override void OnDraw(Rhino.Display.DrawEventArgs e)
    {
      base.OnDraw(e);
    }
  }
}
