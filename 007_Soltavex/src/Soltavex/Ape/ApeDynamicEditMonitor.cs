/*
 * Tracks the blocks that currently have dynamic editing turned on and keeps them, their custom
 * user data and their display conduits in step with changes made in the Rhino document. Document
 * event handlers do almost nothing themselves: they queue object or block ids into lists and
 * dictionaries. The RhinoApp.Idle handler then drains those queues in a fixed order, and each step
 * clears its queue when done. Steps that edit the document detach the matching handler first and
 * reattach it afterwards, so the plug-in's own Replace, Delete or Transform calls are not queued
 * as user edits. The remaining protected members back the static API of the singleton subclass.
 */
using ApeCommon;
using ApeCommon.Data;
using ApeCommon.Data.Tables;
using Soltavex.Ape.DynamicEdit.CustomObjects;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Display;
using Rhino.FileIO;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Soltavex.Ape
{
    public class ApeDynamicEditMonitor
    {
        #region Reference (Events)
        /// <summary>
        /// Raised after blocks are added to or removed from the active set through _Add, _Remove or
        /// ClearAll, but not by the idle steps that rebuild edit objects.
        /// </summary>
        public delegate void OnActiveBlocksChangeHandler(object sender, EventArgs e);
        public static event OnActiveBlocksChangeHandler OnActiveBlocksChange;
        private List<ApeDynamicEditObject> blocksActive { get; set; } = new List<ApeDynamicEditObject>();
        /// <summary>
        /// Filled in step with TransformedBlockRuntimeSerials, so index i of both lists describes
        /// the same transformed block.
        /// </summary>
        private List<Guid> TransformedBlockIds = new List<Guid>();
        private List<uint> TransformedBlockRuntimeSerials = new List<uint>();
        private List<Guid> DeletedBlockIds = new List<Guid>();
        private List<Guid> ModifiedBlocks = new List<Guid>();
        private List<Guid> RefreshedAdapters = new List<Guid>();
        private List<Guid> newAddedObjectsForDisplayCheck = new List<Guid>();
        private List<Guid> deletedObjectsForDisplayCheck = new List<Guid>();
        private Dictionary<Guid, DisplayConduit> DisplayConduits = new Dictionary<Guid, DisplayConduit>();
        private Dictionary<Guid, bool> ActiveBlocksReplacedGeometry = new Dictionary<Guid, bool>();
        private Dictionary<Guid, List<Guid>> modifiedBinders = new Dictionary<Guid, List<Guid>>();
        /// <summary>
        /// Keyed by object id; Item1 is the first object seen being replaced since the last idle
        /// pass, and Item2 is the latest replacement.
        /// </summary>
        private Dictionary<Guid, Tuple<RhinoObject, RhinoObject>> replacedObjects = new Dictionary<Guid, Tuple<RhinoObject, RhinoObject>>();
        /// <summary>
        /// Holds the pre-edit geometry of objects whose custom user data rejected the new geometry;
        /// the next idle pass writes it back into the document.
        /// </summary>
        private Dictionary<Guid, GeometryBase> failedToReplace = new Dictionary<Guid, GeometryBase>();
        private Dictionary<Guid, List<RhinoObject>> duplicateEditObjects = new Dictionary<Guid, List<RhinoObject>>();
        #endregion

        #region Constructers (1)
        public ApeDynamicEditMonitor()
        {
            RegisterDynmaicEditEvents();

            foreach (var item in blocksActive)
            {
                ActiveBlocksReplacedGeometry.Add(item.blockGuid, false);
                modifiedBinders.Add(item.blockGuid, new List<Guid>());
            }
        }
        #endregion

        #region void (19)

        void RegisterDynmaicEditEvents()
        {
            //Geometry has been swapped by user
            RhinoDoc.ReplaceRhinoObject += OnObjectReplace;
            //Display ///
            RhinoDoc.AddRhinoObject += OnAddDisplay;
            RhinoDoc.AddRhinoObject += OnAddObject;
            RhinoDoc.DeleteRhinoObject += OnDeleteDisplay;
            RhinoDoc.UndeleteRhinoObject += OnUndeleteDisplay;
            RhinoDoc.UndeleteRhinoObject += OnUndeleteObject;
            RhinoDoc.BeginOpenDocument += OnBeginOpenDocument;

            //Transformations
            RhinoDoc.BeforeTransformObjects += OnObjectTransformed;
            //Deleting
            RhinoDoc.DeleteRhinoObject += OnObjectDeleted;
            //GH Output Document Refreshed
            ApeDocObject.AdapterRefresh += OnAdapterRefresh;
            RhinoApp.Idle += OnEditIdle;


            //ESC  stop all
            RhinoApp.EscapeKeyPressed += OnEscapeKey;
        }

        /// <summary>
        /// Turns off every conduit when a document is opened in place of the current one, so
        /// drawings tied to the closed document stop showing. A merge (import) keeps them.
        /// </summary>
        void OnBeginOpenDocument(object sender, DocumentOpenEventArgs e)
        {
            if (!e.Merge)
            {
                foreach (var dc in DisplayConduits)
                {
                    dc.Value.Enabled = false;
                }
            }
        }

        void OnAddObject(object sender, RhinoObjectEventArgs e)
        {
        }

        /// <summary>
        /// Escape clears dynamic editing only when no command is running and nothing is selected,
        /// grips included. With a selection, a first Escape only deselects, and a second Escape
        /// clears everything.
        /// </summary>
        void OnEscapeKey(object sender, EventArgs e)
        {
            if (!Command.InCommand())
            {
                if (SoltavexApePlugIn.Doc.Objects.GetSelectedObjects(true, true).Count() == 0)
                {
                    ClearAll();
                }
            }
        }

        void OnUndeleteObject(object sender, RhinoObjectEventArgs e)
        {
        }

        /// <summary>
        /// Only records the replacement; the work happens on idle. If an object is replaced again
        /// before then, the first old object is kept. For example, A replaced by B and then B by C
        /// gives (A, C), so user data is read from the original object.
        /// </summary>
        private void OnObjectReplace(object source, Rhino.DocObjects.RhinoReplaceObjectEventArgs e)
        {
            RhinoDoc.ReplaceRhinoObject -= OnObjectReplace;
            //Keeping note of the replaced geometries in the document - for later use
            if (!replacedObjects.ContainsKey(e.ObjectId))
            {
            replacedObjects.Add(e.ObjectId, new Tuple<RhinoObject, RhinoObject>(e.OldRhinoObject, e.NewRhinoObject));

            }
            else
            {
                replacedObjects[e.ObjectId] = new Tuple<RhinoObject, RhinoObject>(replacedObjects[e.ObjectId].Item1, e.NewRhinoObject);
            }


            RhinoDoc.ReplaceRhinoObject += OnObjectReplace;
        }

        [Obsolete]
        void CheckReplacedGeometry()
        {
            RhinoDoc.ReplaceRhinoObject -= OnObjectReplace;
            var ActiveBlockIds = ActiveBlocksReplacedGeometry.Keys.ToList();
            foreach (var blockId in ActiveBlockIds)
            {
                if (ActiveBlocksReplacedGeometry[blockId])
                {
                    var index = ActiveBlockIds.IndexOf(blockId);
                    var adpo = blocksActive[index];
                    adpo.UpdateAdapterTasks();
                    adpo.GenerateManipulators(modifiedBinders.Keys.ToList());
                    ActiveBlocksReplacedGeometry[blockId] = false;
                }
            }
            modifiedBinders.Clear();
            RhinoDoc.ReplaceRhinoObject += OnObjectReplace;
        }

        /// <summary>
        /// Moves ApeCustomUserData from each replaced object onto its replacement, then asks that
        /// data to adopt the new geometry. Success queues the id to get a new conduit. Failure
        /// saves the old geometry for the next idle pass, because HandleFailedToReplace runs before
        /// this method in OnEditIdle. The old conduit is queued for removal, and removal runs
        /// before re-adding, so the object ends up with one rebuilt conduit.
        /// </summary>
        void HandleReplacedGeometries()
        {
            //running both of these two methods on idle
            if (replacedObjects.Count > 0)
            {
                RhinoDoc.ReplaceRhinoObject -= OnObjectReplace;

                foreach (var item in replacedObjects)
                {
                    // Skips entries whose original object is no longer part of a document or whose
                    // attributes are disposed, since their user data cannot be read.
                    if (item.Value.Item1.Document != null && !item.Value.Item1.Attributes.Disposed)
                    {
                        if (item.Value.Item1.Attributes.UserData.Find(typeof(ApeCustomUserData)) is ApeCustomUserData cud)
                        {
                            item.Value.Item2.Attributes.UserData.Add(cud);
                            deletedObjectsForDisplayCheck.Add(item.Key);
                        }

                        var rhinoObject = SoltavexApePlugIn.Doc.Objects.Find(item.Key);
                        if (rhinoObject != null)
                        {
                            if (rhinoObject.Attributes.UserData.Find(typeof(ApeCustomUserData)) is ApeCustomUserData userData)
                            {
                                if (userData.ReplaceGeometry(rhinoObject))
                                {
                                    newAddedObjectsForDisplayCheck.Add(item.Key);
                                }
                                else
                                {
                                    // Keeps only the first saved geometry for an id, so a later
                                    // failure cannot overwrite the state that will be restored.
                                    if (!failedToReplace.ContainsKey(item.Key))
                                    {
                                        failedToReplace.Add(item.Key, item.Value.Item1.Geometry);
                                    }
                                }
                            }
                        }
                    }
                }

                replacedObjects.Clear();
                RhinoDoc.ReplaceRhinoObject += OnObjectReplace;
            }
        }

        /// <summary>
        /// Writes the saved geometry back for each failed object. Only Curve and Brep geometry is
        /// restored. If a Replace fails, the selection is cleared and the Replace is tried once
        /// more. Any exception ends the loop without the message. The handler is reattached and the
        /// queue is cleared in every case, so a failing revert is not retried.
        /// </summary>
        void HandleFailedToReplace()
        {
            if (failedToReplace.Count > 0)
            {
                // Detached so the revert is not recorded as a new user replacement, which would
                // send it back through HandleReplacedGeometries.
                RhinoDoc.ReplaceRhinoObject -= OnObjectReplace;
                try
                {
                    foreach (var item in failedToReplace)
                    {
                        var geom = item.Value;
                        if (geom is Curve)
                        {
                            var curve = (Curve)geom;
                            if (!SoltavexApePlugIn.Doc.Objects.Replace(item.Key, curve))
                            {
                                SoltavexApePlugIn.Doc.Objects.UnselectAll();
                                SoltavexApePlugIn.Doc.Objects.Replace(item.Key, curve);
                            }
                        }
                        else if (geom is Brep)
                        {
                            var brep = (Brep)geom;
                            if (!SoltavexApePlugIn.Doc.Objects.Replace(item.Key, brep))
                            {
                                SoltavexApePlugIn.Doc.Objects.UnselectAll();
                                SoltavexApePlugIn.Doc.Objects.Replace(item.Key, brep);
                            }
                        }
                    }
                    RhinoApp.WriteLine("Some geometries have been reverted as a result of invalid Input");
                }
                catch
                {
                }
                RhinoDoc.ReplaceRhinoObject += OnObjectReplace;
                failedToReplace.Clear();
            }

        }

        /// <summary>
        /// A conduit is disabled before it leaves the dictionary so that it stops drawing; ids
        /// without a conduit are ignored.
        /// </summary>
        void HandleDeletedObjectsForDisplay()
        {
            if (deletedObjectsForDisplayCheck.Count > 0)
            {
                try
                {
                    foreach (var item in deletedObjectsForDisplayCheck)
                    {
                        if (DisplayConduits.ContainsKey(item))
                        {
                            DisplayConduits[item].Enabled = false;
                            DisplayConduits.Remove(item);
                        }
                    }
                }
                catch
                {

                }

                SoltavexApePlugIn.Doc.Views.Redraw();
                deletedObjectsForDisplayCheck.Clear();
            }
        }

        /// <summary>
        /// Added and undeleted objects are queued without filtering. Here only objects that still
        /// exist, are not disposed and carry ApeCustomUserData get a conduit, at most one per id.
        /// CustomDisplaySwitcher chooses the conduit type from the object.
        /// </summary>
        void HandleNewAddedObjectsForDisplay()
        {
            if (newAddedObjectsForDisplayCheck.Count > 0)
            {
                try
                {
                    foreach (var objguid in newAddedObjectsForDisplayCheck)
                    {
                        var obj = SoltavexApePlugIn.Doc.Objects.Find(objguid);

                        if (obj != null && !obj.Disposed && obj.Attributes.UserData.Find(typeof(ApeCustomUserData)) != null)
                        {
                            if (!DisplayConduits.ContainsKey(objguid))
                            {
                                var dc = ApeCustomDisplayObject.CustomDisplaySwitcher(obj);
                                DisplayConduits.Add(objguid, dc);
                            }
                        }
                    }
                }
                catch
                {

                }

                SoltavexApePlugIn.Doc.Views.Redraw();

                newAddedObjectsForDisplayCheck.Clear();

            }
        }

        /// <summary>
        /// Runs before the transform is applied. It records each instance object that has an Ape
        /// object table entry, together with its current runtime serial number, so the idle pass
        /// can tell whether the object was actually replaced.
        /// </summary>
        void OnObjectTransformed(object source, Rhino.DocObjects.RhinoTransformObjectsEventArgs e)
        {
            foreach (var obj in e.Objects)
            {
                if (obj is Rhino.DocObjects.InstanceObject)
                {
                    if (ApeObjectTable.GetFromBlockId(obj.Id) != null)//if not it could be a Ape Datatag since they are blocks too - dont delete these
                    {
                        TransformedBlockIds.Add(obj.Id);
                        TransformedBlockRuntimeSerials.Add(obj.RuntimeSerialNumber);
                    }
                }
            }
        }

        /// <summary>
        /// Deletions of blocks already queued as transformed are ignored. A transform that moves an
        /// object deletes the old document object under the same id, and HandleTransformedBlocks
        /// handles that case.
        /// </summary>
        void OnObjectDeleted(object source, RhinoObjectEventArgs e)
        {
            if (e.TheObject is Rhino.DocObjects.InstanceObject)
            {
                var id = e.ObjectId;

                if (ApeObjectTable.GetFromBlockId(id) != null && !TransformedBlockIds.Contains(id))//if not it could be a Ape Datatag since they are blocks too - dont delete these
                {
                    DeletedBlockIds.Add(id);
                }
            }

        }

        /// <summary>
        /// The order matters. Failures saved by the previous pass are reverted before new
        /// replacements are checked. Blocks queued as modified by the previous pass are rebuilt
        /// before transforms re-queue them. Conduits are removed before they are added, so a
        /// replaced object keeps one fresh conduit.
        /// </summary>
        void OnEditIdle(object source, EventArgs e)
        {

            HandleFailedToReplace();
            HandleReplacedGeometries();

            HandleModifiedBlocks();
            HandleTransformedBlocks();
            HandleDeletedBlocks();
            HandleRefreshedAdapters();
            HandleDeletedObjectsForDisplay();
            HandleNewAddedObjectsForDisplay();

        }

        /// <summary>
        /// A runtime serial number that differs from the one recorded before the transform means
        /// the document now holds a new object under that id. The block's edit objects are then
        /// cleared without the full cleanup flag, the block leaves the active set without raising
        /// OnActiveBlocksChange, and the next idle pass rebuilds it through ModifiedBlocks. Blocks
        /// whose definition has global inputs are left untouched.
        /// </summary>
        void HandleTransformedBlocks()
        {

            if (TransformedBlockIds.Count > 0)
            {
                // Detached so that transforms raised while edit objects are cleared are not queued
                // into the lists this loop reads by index.
                RhinoDoc.BeforeTransformObjects -= OnObjectTransformed;

                for (int i = 0; i < TransformedBlockIds.Count; i++)
                {
                    var id = TransformedBlockIds[i];

                    var obj = SoltavexApePlugIn.Doc.Objects.FindId(id);
                    var mObj = ApeObjectTable.GetFromBlockId(id);
                    if (mObj == null || !mObj.Definition.ElementBase.HasGlobalInputs())
                    {
                        if (obj.RuntimeSerialNumber != TransformedBlockRuntimeSerials[i])
                        {

                            var dynamicEditObject = blocksActive.Where(x => x.blockGuid == id).FirstOrDefault();
                            if (dynamicEditObject != null)
                            {
                                dynamicEditObject.ClearEditObjects(false);
                                blocksActive.Remove(dynamicEditObject);
                                ModifiedBlocks.Add(id);//an made need adjusting its geom -> therefore treat it as modified
                            }
                        }
                    }
                }
                TransformedBlockIds.Clear();
                TransformedBlockRuntimeSerials.Clear();

                RhinoDoc.BeforeTransformObjects += OnObjectTransformed;
            }
        }

        /// <summary>
        /// Each active block whose instance was deleted is cleared and removed, and
        /// OnActiveBlocksChange is raised. Blocks that are not active are dropped from the queue.
        /// </summary>
        void HandleDeletedBlocks()
        {
            if (DeletedBlockIds.Count > 0)
            {
                // Detached because clearing edit objects can delete document objects. The handler
                // would then add to DeletedBlockIds while the foreach enumerates it, and the
                // enumeration would throw InvalidOperationException.
                RhinoDoc.DeleteRhinoObject -= OnObjectDeleted;

                foreach (var id in DeletedBlockIds)
                {
                    var dynamicEditObject = blocksActive.Where(x => x.blockGuid == id).FirstOrDefault();
                    if (dynamicEditObject != null)
                    {
                        dynamicEditObject.ClearEditObjects(true);
                        _Remove(id);
                    }
                }
                DeletedBlockIds.Clear();
                SoltavexApePlugIn.Doc.Views.Redraw();

                RhinoDoc.DeleteRhinoObject += OnObjectDeleted;
            }
        }

        /// <summary>
        /// Builds a fresh ApeDynamicEditObject from the current table entry for each queued block.
        /// Blocks with no entry are skipped. No duplicate check is made and no event is raised.
        /// </summary>
        void HandleModifiedBlocks()
        {
            if (ModifiedBlocks.Count > 0)
            {
                foreach (var id in ModifiedBlocks)
                {
                    var mObj = ApeObjectTable.GetFromBlockId(id);
                    if (mObj != null)
                    {
                        var dynamicEditObject = new ApeDynamicEditObject(mObj);
                        blocksActive.Add(dynamicEditObject);
                    }
                }
                ModifiedBlocks.Clear();
                SoltavexApePlugIn.Doc.Views.Redraw();
            }
        }

        /// <summary>
        /// Refresh is applied only to adapters whose block is active; other refresh notices are
        /// discarded with the queue.
        /// </summary>
        void HandleRefreshedAdapters()
        {
            {
                if (RefreshedAdapters.Count > 0)
                {
                    foreach (var id in RefreshedAdapters)
                    {
                        var dynamicEditObject = blocksActive.Where(x => x.blockGuid == id).FirstOrDefault();
                        if (dynamicEditObject != null)
                        {
                            dynamicEditObject.Refresh();
                        }
                    }
                    RefreshedAdapters.Clear();
                }
            }
        }
        /// <summary>
        /// Clears every active block and its edit objects, raises OnActiveBlocksChange, and deletes
        /// each conduit's document object that still exists. Each conduit is disabled before the
        /// dictionary is emptied. The delete events this raises reach the idle queues, where they
        /// find no conduit left.
        /// </summary>
        public void ClearAll()
        {
            for (int i = 0; i < blocksActive.Count; i++)
            {
                blocksActive[i].ClearEditObjects(true);
            }
            blocksActive.Clear();
            TransformedBlockIds.Clear();
            DeletedBlockIds.Clear();
            OnActiveBlocksChange?.Invoke(this, new EventArgs());
            foreach (var dc in DisplayConduits)
            {
                if (SoltavexApePlugIn.Doc.Objects.FindId(dc.Key) != null)
                {
                    SoltavexApePlugIn.Doc.Objects.Delete(dc.Key, true);
                }
                dc.Value.Enabled = false;
            }
            DisplayConduits.Clear();
        }

        private void OnAddDisplay(object source, RhinoObjectEventArgs e)
        {
            (newAddedObjectsForDisplayCheck).Add(e.ObjectId);
        }

        private void OnDeleteDisplay(object source, RhinoObjectEventArgs e)
        {
            deletedObjectsForDisplayCheck.Add(e.ObjectId);
        }

        private void OnUndeleteDisplay(object sender, RhinoObjectEventArgs e)
        {
            newAddedObjectsForDisplayCheck.Add(e.ObjectId);
        }

        void OnAdapterRefresh(object sender, ApeDocObjectAdapterRefreshEventArgs e)
        {
            RefreshedAdapters.Add(e.DocObject.BlockId);
        }

        /// <summary>
        /// Compares on blockGuid, so any edit object for the block counts, not only a specific
        /// instance.
        /// </summary>
        protected bool _IsEditEnabled(Guid blockID)
        {
            return blocksActive.Where(x => x.blockGuid == blockID).FirstOrDefault() != null;
        }

        protected int _CountActiveBlocks()
        {
            return blocksActive.Count;
        }


        /// <summary>
        /// Uniqueness is by blockGuid: adding a second edit object for a block already active does
        /// nothing and raises no event.
        /// </summary>
        protected void _Add(ApeDynamicEditObject apeDynamicEditObject)
        {
            if (!Contains(apeDynamicEditObject))
            {
                blocksActive.Add(apeDynamicEditObject);
                OnActiveBlocksChange?.Invoke(this, new EventArgs());
            }
        }

        /// <summary>
        /// Clears and removes the first edit object found for the block, then raises
        /// OnActiveBlocksChange. An unknown id is a no-op with no event.
        /// </summary>
        protected void _Remove(Guid blockID)
        {
            var dynamicEditObject = blocksActive.Where(x => x.blockGuid == blockID).FirstOrDefault();
            if (dynamicEditObject != null)
            {
                dynamicEditObject.ClearEditObjects(true);
                blocksActive.Remove(dynamicEditObject);
                OnActiveBlocksChange?.Invoke(this, new EventArgs());
            }
        }
        protected void _RemoveDisplayConduit(Guid parentID)
        {
            if (DisplayConduits.ContainsKey(parentID))
            {
                DisplayConduits[parentID].Enabled = false;
                DisplayConduits.Remove(parentID);
            }
        }
        /// <summary>
        /// Only Curve geometry is written back; other geometry types leave the object unchanged.
        /// The replace handler is detached so this write is not treated as a user replacement.
        /// </summary>
        protected void _ReplaceWrongGeometry(Guid id, GeometryBase geometryBase)
        {
            RhinoDoc.ReplaceRhinoObject -= OnObjectReplace;
            if (geometryBase is Curve)
            {
                SoltavexApePlugIn.Doc.Objects.Replace(id, (Curve)geometryBase);
            }
            RhinoDoc.ReplaceRhinoObject += OnObjectReplace;
        }
        protected bool Contains(ApeDynamicEditObject apeDynamicEditObject)
        {
            return blocksActive.Where(x => x.blockGuid == apeDynamicEditObject.blockGuid).FirstOrDefault() != null;
        }

        /// <summary>
        /// Returns the first active edit object for the block, or null when editing is not enabled
        /// for it.
        /// </summary>
        protected ApeDynamicEditObject _GetFromBlockID(Guid blockID)
        {
            return blocksActive.Where(x => x.blockGuid == blockID).FirstOrDefault();
        }

        #endregion
    }
}
