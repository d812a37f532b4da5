/*
 * Removes the related objects of any deleted object whose user data holds a ClippingBoxObject,
 * tests whether the stored ReminderDate has passed, and sets a first-time error-reporting
 * preference.
 */
using Rhino;
using System;

namespace Soltavex.Acapulco
{
  public partial class AcapulcoPlugIn : Rhino.PlugIns.PlugIn
  {
    internal static void CheckDeletedObjects()
    {
      // Equal counts are taken to mean every deletion came from a replacement, so nothing is
      // removed; the lists are reset either way.
      if (Deleted.Count != Replaced.Count)
      {
        uint undo_sn = RhinoDoc.ActiveDoc.BeginUndoRecord("Deleting BrepBounds");
        try
        {
          for (int i = Deleted.Count - 1; i >= 0; i--)
          {
            if (Deleted[i].Attributes.UserData.Find(typeof(ClippingBoxObject)) is ClippingBoxObject bounduserdata)
            {
              // Delete related objects
              bounduserdata.Delete(RhinoDoc.ActiveDoc);
            }
          }
        }
        catch { }
        finally
        {
          RhinoDoc.ActiveDoc.EndUndoRecord(undo_sn);
        }
      }

      Deleted = new System.Collections.Generic.List<Rhino.DocObjects.RhinoObject>();
      Replaced = new System.Collections.Generic.List<Rhino.DocObjects.RhinoObject>();
    }

    /// <summary>
    /// True only when today is strictly after the stored ReminderDate; on that date itself it
    /// returns false.
    /// </summary>
    internal static bool IsTomorrow()

    {
      bool isTomorrow = false;
      DateTime today = DateTime.Today;
      DateTime reminderDay = Instance.Settings.GetDate("ReminderDate");
      if (DateTime.Compare(today, reminderDay) > 0)
        isTomorrow = true;
      return isTomorrow;
    }

    private void SetUserPreferencesFirstTime()
    {
      Instance.Settings.SetBool("ReportErrors", true);
    }
  }
}
