/*
 * The constructor snapshots the ids of visible and locked objects and the serial number of the
 * newest object, then subscribes to command-start and block-definition-table events. While
 * subscribed, any BlockEdit command is answered with a scripted Enter, and the index of each added
 * block definition is recorded. Callers lock the snapshot with Lock. Dispose unsubscribes,
 * restores locks, gathers the objects newer than the saved serial number and deletes them along
 * with the recorded definitions.
 */
using System.Collections.Generic;
using Rhino;
using Rhino.DocObjects;
using Rhino.Commands;
using System.Linq;
using System;
using Rhino.FileIO;
using Rhino.DocObjects.Tables;

namespace Soltavex.Ape.RhinoUtils.Utilities {
    /// <summary>
    /// Edit session: records the visible and locked objects at start, refuses BlockEdit while
    /// active, and on Dispose unlocks what was not locked at start and deletes objects and block definitions added
    /// during the session.
    /// </summary>
    public class LockForEdit : IDisposable {
        protected List<Guid> VisibleObjectsAtStart { get; set; }
        protected List<Guid> LockedObjectsAtStart { get; set; }
        /// <summary>
        /// Objects whose runtime serial number is above this one count as added during the session.
        /// A value of 0 marks a document that was empty at start.
        /// </summary>
        protected uint RecentObjectSerialNumber { get; set; } = 0;
        private List<Guid> AllObjectsAddedInEditMode { get; set; } = new List<Guid>();
        private List<int> AllInstanceDefinitionsAddedInEditMode { get; set; } = new List<int>();
        /// <summary>
        /// Evaluated once per instance, before the constructor body runs.
        /// </summary>
        public bool BlockEditorOpenAtStart { get; private set; } = BlockEditorCheck.IsInBlockEditMode();
        public bool IsDisposed { get; protected set; } = false;
        protected RhinoDoc Doc { get; private set; }

        public LockForEdit(RhinoDoc doc) {
            Doc = doc;
            // The snapshot is taken before the events are hooked.
            Initialize();
            RegisterEvents();
        }

        private void RegisterEvents() {
            Command.BeginCommand += OnBeginCommand;
            RhinoDoc.InstanceDefinitionTableEvent += RhinoDoc_InstanceDefinitionTableEvent;
        }

        private void RhinoDoc_InstanceDefinitionTableEvent(object sender, InstanceDefinitionTableEventArgs e) {
            if(e.EventType == InstanceDefinitionTableEventType.Added) {
                AllInstanceDefinitionsAddedInEditMode.Add(e.InstanceDefinitionIndex);
            }
        }

        protected virtual void Initialize() {
            var mostRecentObject = RhinoDoc.ActiveDoc.Objects.MostRecentObject();
            // UInt32.MinValue is 0, the value GetNewlyAddedObjects treats as an empty starting
            // document.
            RecentObjectSerialNumber = mostRecentObject != null ? mostRecentObject.RuntimeSerialNumber : UInt32.MinValue;
            SetAllVisibleObjects();
            SetAllLockedObjects();
        }

        public void Lock() {
            foreach (var idObj in VisibleObjectsAtStart) {
                Doc.Objects.Lock(idObj, true);
            }
        }
        public void Unlock() {
            // Unlocks only objects that were visible and not locked at start, so earlier locks
            // survive. With visible {A,B} and A locked, only B is unlocked.
            foreach (var idObj in VisibleObjectsAtStart.Except(LockedObjectsAtStart)) {
                Doc.Objects.Unlock(idObj, true);
            }
        }

        public void GetNewlyAddedObjects() {
            if(RecentObjectSerialNumber == 0) {
                // If there was not any objects in the document at start
                RecentObjectSerialNumber = 0;
                AllObjectsAddedInEditMode = RhinoDoc.ActiveDoc.Objects.AllObjectsSince(RecentObjectSerialNumber)?.Select(x => x.Id).ToList();
                // For an empty starting document, the object with runtime serial number 0 is also
                // collected, if it exists.
                var Geom = Doc.Objects.Find(0);
                if (Geom != null) {
                    AllObjectsAddedInEditMode.Add(Geom.Id);
                }
            } else {
                AllObjectsAddedInEditMode = RhinoDoc.ActiveDoc.Objects.AllObjectsSince(RecentObjectSerialNumber)?.Select(x => x.Id).ToList();
            }
        }

        private void DeleteObjectsAddedInEditMode() {
            foreach(var id in AllObjectsAddedInEditMode) {
                Doc.Objects.Delete(id, true);
            }
        }

        private void DeleteInstanceDefinitionsAddedInEditMode() {
            foreach(var index in AllInstanceDefinitionsAddedInEditMode) {
                // Each recorded definition is deleted together with its references, quietly.
                Doc.InstanceDefinitions.Delete(index, true, true);
            }
        }

        private void SetAllVisibleObjects() {
            VisibleObjectsAtStart = new List<Guid>();
            foreach (var obj in Doc.Objects) {
                if (!obj.IsHidden) {
                    VisibleObjectsAtStart.Add(obj.Id);
                }
            }
        }

        private void SetAllLockedObjects() {
            LockedObjectsAtStart = new List<Guid>();
            foreach (var obj in Doc.Objects) {
                if (obj.IsLocked) {
                    LockedObjectsAtStart.Add(obj.Id);
                }
            }
        }

        private void DenyBlockEdit() {
            // The scripted Enter is sent while the first selected object, if any, is hidden, and
            // that object is shown again afterwards.
            var firstSelectedObject = Doc.Objects.GetSelectedObjects(false, false).FirstOrDefault();
            if (firstSelectedObject != null) {
                Doc.Objects.Hide(firstSelectedObject.Id, true);
                RhinoApp.RunScript("Enter", false);
                Doc.Objects.Show(firstSelectedObject.Id, true);
            } else {
                RhinoApp.RunScript("Enter", false);
            }
        }

        protected virtual void OnBeginCommand(object sender, CommandEventArgs e) {
            if (e.CommandEnglishName == "BlockEdit") {
                DenyBlockEdit();
            }
        }

        protected virtual void OnEndCommand(object sender, CommandEventArgs e) {
            if(e.CommandEnglishName == "BlockEdit") {
                return;
            }
        }

        /// <summary>
        /// Handlers are removed first so no further events reach this instance. Unlock and
        /// collection must come before the deletions. Every step shares one try, so an exception
        /// silently skips the remaining steps, and IsDisposed is set in any case.
        /// </summary>
        public virtual void Dispose() {
            Command.BeginCommand -= OnBeginCommand;
            RhinoDoc.InstanceDefinitionTableEvent -= RhinoDoc_InstanceDefinitionTableEvent;
            try {
                Unlock();
                GetNewlyAddedObjects();
                DeleteObjectsAddedInEditMode();
                DeleteInstanceDefinitionsAddedInEditMode();
            } catch {
            } finally {
                IsDisposed = true;
            }
        }
    }
}
