// Stand-in for the grip members of RhinoCommon's Rhino.DocObjects.RhinoObject: grips turned on and off (custom
// grips offered to the registered enablers first, else the object's standard grips), read and selected.
using System.Linq;
using Rhino.DocObjects.Custom;

namespace Rhino.DocObjects
{
  public partial class RhinoObject
  {
    internal CustomObjectGrips m_grips;
    /// <summary>Turning grips on makes them (custom ones when an enabler gives them); off drops them.</summary>
    public bool GripsOn
    {
      get => m_grips != null;
      set
      {
        if (value == (m_grips != null)) return;
        if (!value) { m_grips = null; return; }
        CustomObjectGrips.OfferEnablers(this);
        if (m_grips == null && Geometry != null) m_grips = new StandardObjectGrips(this);
      }
    }
    /// <summary>True when one of the object's grips is selected.</summary>
    public bool GripsSelected => m_grips != null && m_grips.Grips.Any(g => g.m_selected);
    /// <summary>The object's grips, or null when they are off.</summary>
    public GripObject[] GetGrips() => m_grips?.Grips.ToArray();
    /// <summary>Replaces the object's grips by these custom grips (turning grips on).</summary>
    public void EnableCustomGrips(CustomObjectGrips customGrips)
    {
      if (customGrips == null) return;
      customGrips.OwnerObject = this;
      m_grips = customGrips;
    }
  }
}
