/*
 * Takes a snapshot of the active document when constructed, so objects can be locked during an
 * operation, restored afterwards, and objects added in between found and deleted. The constructor
 * records the ids of visible objects, the ids of objects already locked, and the serial number of
 * the newest object. It then subscribes to the command-begin event, which Dispose removes again.
 * Lock and Unlock act only on the snapshot lists, and DeleteNewlyCreated reads the list that
 * GetNewlyAddedObjects fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;

namespace Soltavex.RhinoUtils
{
    public class LockForEdit : IDisposable
    {
        List<Guid> visibleObjsAtStart { get; set; }

        List<Guid> lockedObjsAtStart { get; set; }

        uint recentObjectSerialNumber { get; set; }

        public List<Guid> newlyAddedObjects { get; set; }

        /// <summary>
        /// Property initializers run before the constructor body, so this is read before Initialize
        /// takes the snapshot.
        /// </summary>
        bool blockEditorOpenAtStart { get; set; } = BlockEditorCheck.IsInBlockEditMode();

        public LockForEdit()
        {
            Initialize();
            RegisterEvents();
        }

        private void RegisterEvents()
        {
            Command.BeginCommand += OnBeginCommand;
        }

        void Initialize()
        {
            var recentObject = RhinoDoc.ActiveDoc.Objects.MostRecentObject();
            // Zero is stored when the document has no objects, and this is the value
            // GetNewlyAddedObjects later passes to AllObjectsSince.
            recentObjectSerialNumber = recentObject == null ? 0 : recentObject.RuntimeSerialNumber;

            visibleObjsAtStart = new List<Guid>();
            lockedObjsAtStart = new List<Guid>();
            foreach (var rhObj in RhinoDoc.ActiveDoc.Objects)
            {
                if (!rhObj.IsHidden) visibleObjsAtStart.Add(rhObj.Id);
                if (rhObj.IsLocked) lockedObjsAtStart.Add(rhObj.Id);
            }
        }

        public void Lock()
        {
            foreach (Guid id in visibleObjsAtStart)
                RhinoDoc.ActiveDoc.Objects.Lock(id, true);
        }

        public void Unlock()
        {
            // Ids that were locked before the snapshot are left out, so they stay locked; with A,
            // B and C visible and B already locked, only A and C are unlocked.
            foreach (Guid id in visibleObjsAtStart.Except(lockedObjsAtStart))
                RhinoDoc.ActiveDoc.Objects.Unlock(id, true);
        }

        public void GetNewlyAddedObjects()
        {
            // Stays null if AllObjectsSince returns null, and until this runs the list that
            // DeleteNewlyCreated loops over is not set.
            newlyAddedObjects = RhinoDoc.ActiveDoc.Objects.AllObjectsSince(recentObjectSerialNumber)?.Select(x => x.Id).ToList();
        }

        public void DeleteNewlyCreated()
        {
            foreach (Guid id in newlyAddedObjects)
                RhinoDoc.ActiveDoc.Objects.Delete(id, true);
        }

        private void OnBeginCommand(object sender, CommandEventArgs e)
        {

            // When BlockEdit starts, the first selected object is hidden while an Enter is
            // scripted, then shown again; with nothing selected, only the Enter is sent.
            if (e.CommandEnglishName == "BlockEdit")
            {
                RhinoObject rhObj = RhinoDoc.ActiveDoc.Objects.GetSelectedObjects(false, false).FirstOrDefault();
                if (rhObj != null)
                {
                    RhinoDoc.ActiveDoc.Objects.Hide(rhObj.Id, true);
                    RhinoApp.RunScript("Enter", false);
                    RhinoDoc.ActiveDoc.Objects.Show(rhObj.Id, true);
                }
                else
                {
                    RhinoApp.RunScript("Enter", false);
                }
            }
        }

        private void OnEndCommand(object sender, CommandEventArgs e)
        {
            if (e.CommandEnglishName == "BlockEdit")
            {

            }
        }

        private void OnIdle(object sender, EventArgs e)
        {

        }


        public void Dispose()
        {
            Command.BeginCommand -= OnBeginCommand;
        }
    }
}
