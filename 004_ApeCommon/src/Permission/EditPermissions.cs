/*
 * Base for per-element edit checks: the constructor runs Analyze, which subclasses use to set the
 * two flags.
 */
using ApeCommon.Elements;
using System.Collections.Generic;

namespace ApeCommon.Permission
{
  public abstract class EditPermissions<T> : IEditPermissions where T : ElementBase
  {
    protected abstract void Analyze(T t);
    public bool EditAllowed { get; protected set; }
    public bool Unauthorized { get; protected set; }
    /// <summary>
    /// Analyze runs before any subclass constructor body, so it cannot rely on values those bodies
    /// set.
    /// </summary>
    public EditPermissions(T t)
    {
      Analyze(t);
    }
    /// <summary>
    /// The base returns null rather than an empty list.
    /// </summary>
    public virtual List<string> GetErrorMessages()
    {
      return null;
    }
    bool IEditPermissions.EditAllowed { get { return EditAllowed; } set { EditAllowed = value; } }
    bool IEditPermissions.Unauthorized { get { return Unauthorized; } set { Unauthorized = value; } }
  }
}
