/*
 * Keeps a set of editable helper objects in the Rhino document for one block instance, and keeps
 * them tied to that block while the user works. Document, command, layer and definition-table
 * handlers only record what happened in lists and flags. OnIdle then acts on that record in a
 * fixed order: it restores deleted edit objects, strips user data from copies, rebuilds after
 * definition changes, pushes geometry edits back through the adapter, and keeps layers in sync.
 * editObjectIDs and userDataIDs are treated as parallel lists, so an index found in one is used to
 * read the other. The constructor builds the edit objects and registers the handlers;
 * ClearEditObjects and document close detach them.
 */
#region Usings

using ApeCommon.Adapters;
using ApeCommon.Data;
using ApeCommon.Data.Tables;
using ApeCommon.Elements;
using Soltavex.Ape.DynamicEdit;
using Soltavex.Ape.DynamicEdit.CustomObjects;
using Soltavex.Ape.RhinoUtils;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.DocObjects.Custom;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace Soltavex.Ape
{
	public class ApeDynamicEditObject
	{
		#region Members

		/// <summary>
		/// Ids reported by OnSelect since the last idle pass; HandleSelection reads them and then
		/// clears the list.
		/// </summary>
		private List<Guid> selectedObjectIds = new List<Guid>();
		/// <summary>
		/// Document ids of the current edit objects; position i matches position i of userDataIDs.
		/// </summary>
		private List<Guid> editObjectIDs = new List<Guid>();
		/// <summary>
		/// Ids of the ApeCustomUserData attached to the edit objects; used to recognise copies and
		/// geometry-replaced events that belong to this block.
		/// </summary>
		private List<Guid> userDataIDs = new List<Guid>();
		/// <summary>
		/// Only objects that TemporaryLock locked itself, so edit objects that were already locked
		/// or hidden are left as they were when unlocking.
		/// </summary>
		private List<Guid> tempLocked = new List<Guid>();
		/// <summary>
		/// Ids of objects found by CheckForDuplicateObject to carry this block's user data without
		/// being a current edit object.
		/// </summary>
		private List<Guid> duplicatedObjects = new List<Guid>();
		/// <summary>
		/// Edit objects removed from the document at save time; HandleUndelete puts them back on
		/// the next idle pass.
		/// </summary>
		private List<RhinoObject> toUndelete = new List<RhinoObject>();
		/// <summary>
		/// Copies grouped by the user data id they carry; filled by CheckForDuplicateObject and
		/// emptied by HandleDuplicatedObjects.
		/// </summary>
		private Dictionary<Guid, List<RhinoObject>> duplicateEditObjects = new Dictionary<Guid, List<RhinoObject>>();
		/// <summary>
		/// Edit object ids replaced in the current idle cycle, so a delete event for a replaced
		/// object is not taken as a user delete; cleared in OnIdle.
		/// </summary>
		private List<Guid> replacedObjects = new List<Guid>();
		/// <summary>
		/// Edit objects deleted by the user, queued so HandleDeletedObjects can undelete them.
		/// </summary>
		private List<RhinoObject> deletedObjects = new List<RhinoObject>();
		/// <summary>
		/// Edit objects whose layer was changed away from the current layer;
		/// HandleObjectLayerChange moves them back.
		/// </summary>
		private List<Guid> layerChangedObjIds = new List<Guid>();
		/// <summary>
		/// Runtime serials of every edit object and copy seen, so a purge can also remove objects
		/// that are no longer in editObjectIDs.
		/// </summary>
		private List<uint> serialsOfAllEditObjectsEverAdded = new List<uint>();

		Soltavex.Ape.DynamicEdit.ApeCustomGripsEnabler ApeCustomGripsEnabler;


		/// <summary>
		/// These flags are set inside event handlers and read on the next idle pass by OnIdle and
		/// its helpers.
		/// </summary>
		bool TableModified { get; set; }
		bool NewElementCreatedExternally { get; set; }
		bool refresh { get; set; }
		string LastUsedCommand { get; set; }
        string LastUsedRestrictedCommand { get; set; }
        bool commandEnded { get; set; }
        List<Guid> selectedEditObjects { get; set; }
        bool currentLayerChanged { get; set; }
        bool mainBlockStateChanged { get; set; }
        bool gripObjectsSelected { get; set; }
        Guid newElementId { get; set; } = Guid.Empty;

        //controls if objects need to be RESET
        public bool needsUpdateParent { get; set; }
        bool newBlockCreated { get; set; } // to update grips

        /// <summary>
        /// Instance transform of the block, read once in the constructor and passed to
        /// ApeDynamicEditGet.GetEditObjects.
        /// </summary>
        public Transform blockTransform { get; set; }
        public Guid blockGuid { get; set; }
        public ApeCommon.Data.ApeDocObject parentApe { get; set; }
        public List<RhinoObject> customObjects { get; set; }

        #endregion

        #region Methods
        public ApeDynamicEditObject() { }
        /// <summary>
        /// The block id must name an InstanceObject in the document; otherwise instObj is null and
        /// reading InstanceXform throws. Edit objects are generated before the handlers are
        /// registered, so creating them does not feed the add/select handlers.
        /// </summary>
        public ApeDynamicEditObject(ApeDocObject ApeBlock)
        {
            // The field starts out null on every new instance, so each construction creates and
            // registers a grips enabler for ApeCustomCurveGrips.
            if(ApeCustomGripsEnabler == null)
            {
                ApeCustomGripsEnabler = new Soltavex.Ape.DynamicEdit.ApeCustomGripsEnabler();

                CustomObjectGrips.RegisterGripsEnabler(ApeCustomGripsEnabler.TurnOnGripsCurve, typeof(ApeCustomCurveGrips));

            }
            parentApe = ApeBlock;
            blockGuid = ApeBlock.BlockId;
            customObjects = new List<RhinoObject>();
            needsUpdateParent = false;

            InstanceObject instObj = SoltavexApePlugIn.Doc.Objects.FindId(blockGuid) as InstanceObject;
            blockTransform = instObj.InstanceXform;

            GenerateManipulators(null);
            RegisterEvents();

            // Closing any document detaches this object's handlers.
            RhinoDoc.CloseDocument += delegate { DeregisterEvents(); };
            RhinoDoc.ActiveDoc.Views.Redraw();
        }

        /// <summary>
        /// Loops over the adapter's control binders by index and asks GetEditObjects for each
        /// binder's edit objects and user data ids, appending both. It records the runtime serials
        /// of the edit objects collected so far, so ClearEditObjects(true) can purge them later.
        /// </summary>
        public void GenerateManipulators(List<Guid> bindersUpdate)
        {
            for (int i = 0; i < coreBinders.Count; i++)
            {
                editObjectIDs.AddRange(ApeDynamicEditGet.GetEditObjects(elemAdapter, i, blockTransform, blockGuid, out List<Guid> userIDs));
                userDataIDs.AddRange(userIDs);
                foreach (Guid editedObj in editObjectIDs)
                {
                    RhinoObject rhinoObject = SoltavexApePlugIn.Doc.Objects.Find(editedObj);
                    if (rhinoObject != null)
                    {
                        serialsOfAllEditObjectsEverAdded.Add(rhinoObject.RuntimeSerialNumber);
                    }
                }

            }
        }
        public void ReplaceManipulators()
        {
            int count = coreBinders.Count;
            int obj = editObjectIDs.Count;

        }
        /// <summary>
        /// Points the user data of every live edit object at the current elemAdapter; Refresh calls
        /// it after parentApe has been reloaded.
        /// </summary>
        void ReplaceAllBinders()
        {
            for (int ids = 0; ids < editObjectIDs.Count; ids++)
            {
                RhinoObject rHObj = SoltavexApePlugIn.Doc.Objects.FindId(editObjectIDs[ids]);
                if (rHObj != null)
                {
                    ApeCustomUserData customUserData = rHObj.Attributes.UserData.Find(typeof(ApeCustomUserData)) as ApeCustomUserData;
                    if (customUserData != null)
                    {
                        customUserData.Adapter = elemAdapter;
                    }
                }
            }
        }
        public void ReplaceBinder(Guid userDataId)
        {
            if (userDataIDs.Contains(userDataId))
            {
                Guid objectID = editObjectIDs[userDataIDs.IndexOf(userDataId)];
                if (editObjectIDs.Contains(objectID))
                {
                    int id = editObjectIDs.IndexOf(objectID);
                    RhinoObject rHObj = SoltavexApePlugIn.Doc.Objects.FindId(editObjectIDs[id]);
                    if (rHObj != null)
                    {
                        if (rHObj.Attributes.UserData.Find(typeof(ApeCustomUserData)) is ApeCustomUserData customUserData)
                        {
                        }
                    }
                }

            }
        }
        /// <summary>
        /// Handlers are detached first; otherwise each deletion would pass through
        /// RhinoDoc_DeleteRhinoObject and be queued for undelete. The object is looked up before
        /// Delete because Purge needs the RhinoObject. Handlers are not re-attached here, so
        /// callers that keep editing, such as HandleTableModified, must call RegisterEvents.
        /// </summary>
        public void ClearEditObjects(bool purge)
        {
            DeregisterEvents();
            foreach (Guid item in editObjectIDs)
            {
                RhinoObject obj = SoltavexApePlugIn.Doc.Objects.Find(item);
                SoltavexApePlugIn.Doc.Objects.Delete(new ObjRef(item), true, true);
                if (obj != null & purge)
                {
                    SoltavexApePlugIn.Doc.Objects.Purge(obj);
                }
            }
            editObjectIDs.Clear();
            userDataIDs.Clear();
            if (purge)
            {
                foreach (uint item in serialsOfAllEditObjectsEverAdded) //all edit objects that ever existed
                {
                    SoltavexApePlugIn.Doc.Objects.Purge(item);
                }
            }
        }
        // *** E V E N T S *** //

        private void RegisterEvents()
        {
            RhinoApp.Idle += OnIdle;
            RhinoDoc.SelectObjects += OnSelect;
            Command.BeginCommand += Command_BeginCommand;
            Command.EndCommand += Command_EndCommand;
            RhinoDoc.AddRhinoObject += RhinoDoc_AddRhinoObject;
            RhinoDoc.DeleteRhinoObject += RhinoDoc_DeleteRhinoObject;
            RhinoDoc.UndeleteRhinoObject += RhinoDoc_UndeleteRhinoObject;
            RhinoDoc.ReplaceRhinoObject += RhinoDoc_ReplaceRhinoObject;
            ApeCustomUserData.GeometryReplaced += OnGeometryReplaced;
            RhinoDoc.BeginSaveDocument += RhinoDoc_BeginSaveDocument;
            RhinoDoc.ModifyObjectAttributes += RhinoDoc_ModifyObjectAttributes;

            RhinoDoc.LayerTableEvent += RhinoDoc_LayerTableEvent;

            ApeDefinitionTable.Modified += ApeDefinitionTable_OnModify;
        }

        /// <summary>
        /// A delete counts as a user delete only for an edit object that was not replaced in this
        /// idle cycle.
        /// </summary>
        private void RhinoDoc_DeleteRhinoObject(object sender, RhinoObjectEventArgs e)
        {
            if(!replacedObjects.Contains(e.ObjectId) && editObjectIDs.Contains(e.ObjectId))
            {
                deletedObjects.Add(e.TheObject);
            }
        }

        /// <summary>
        /// Records replacements of edit objects only; the id is added once even if several replace
        /// events arrive.
        /// </summary>
        private void RhinoDoc_ReplaceRhinoObject(object sender, RhinoReplaceObjectEventArgs e)
        {
            if (!editObjectIDs.Contains(e.ObjectId))
            {
                return;
            }
            if (!replacedObjects.Contains(e.ObjectId))
            {
                replacedObjects.Add(e.ObjectId);
            }
        }

        /// <summary>
        /// A change of current layer is applied later by HandleCurrentLayerChange. A modification
        /// of the layer that holds the main block sets mainBlockStateChanged, which is checked in
        /// HandleObjectLayerChange.
        /// </summary>
        private void RhinoDoc_LayerTableEvent(object sender, LayerTableEventArgs e)
        {
            if (e.EventType == LayerTableEventType.Current)
            {
                currentLayerChanged = true;
            }
            else if (e.EventType == LayerTableEventType.Modified)
            {
                RhinoObject mainBlock = SoltavexApePlugIn.Doc.Objects.Find(blockGuid);
                if (mainBlock != null && mainBlock.Attributes.LayerIndex == e.LayerIndex)
                {
                    mainBlockStateChanged = true;
                }
            }
        }

        /// <summary>
        /// An edit object moved to any layer other than the current one is queued to be moved back.
        /// A change to the block's own attributes sets mainBlockStateChanged.
        /// </summary>
        private void RhinoDoc_ModifyObjectAttributes(object sender, RhinoModifyObjectAttributesEventArgs e)
        {
            if (editObjectIDs.Contains(e.RhinoObject.Id))
            {
                if (e.NewAttributes.LayerIndex != SoltavexApePlugIn.Doc.Layers.CurrentLayerIndex)
                {
                    layerChangedObjIds.Add(e.RhinoObject.Id);
                }
            }
            else if (e.RhinoObject.Id == blockGuid)
            {
                mainBlockStateChanged = true;
            }
        }

        /// <summary>
        /// When the modified definition's new id equals this element's id, its definition changed
        /// and the edit objects are rebuilt. When the old id matches instead, the element was
        /// replaced by another one, and HandleExternalBlockIDChange follows the new id.
        /// </summary>
        private void ApeDefinitionTable_OnModify(object sender, ApeDefinitionModifyEventArgs e)
        {
            if (e.NewElementId == (elemAdapter.WrappedObject as ElementBase).Id)
            {
                TableModified = true;
            }
            else if (e.OldElementId == (elemAdapter.WrappedObject as ElementBase).Id)
            {
                NewElementCreatedExternally = true;
                newElementId = e.NewElementId;
            }
        }
        /// <summary>
        /// Edit objects are deleted from the document being saved and queued for undelete, so they
        /// are left out of the file. While a CopyToClipboard export of the selection is still
        /// running, nothing is removed. Handlers are detached so these deletes are not queued as
        /// user deletes.
        /// </summary>
        private void RhinoDoc_BeginSaveDocument(object sender, DocumentSaveEventArgs e)
        {
            if (LastUsedCommand == "CopyToClipboard" && !commandEnded && e.ExportSelected)
            {
                return;
            }
            DeregisterEvents();
            foreach (Guid editObjID in editObjectIDs)
            {
                RhinoObject rhinoObject = SoltavexApePlugIn.Doc.Objects.FindId(editObjID);
                if (rhinoObject != null)
                {
                    e.Document.Objects.Delete(rhinoObject, true, true);
                    toUndelete.Add(rhinoObject);
                }
            }
            RegisterEvents();
        }
        /// <summary>
        /// Only user data belonging to this block triggers UpdateAdapterTasks on the next idle
        /// pass.
        /// </summary>
        private void OnGeometryReplaced(object sender, ApeDynamicEditGeometryReplacedEventArgs e)
        {
            if (userDataIDs.Contains(e.UserDataID))
            {
                needsUpdateParent = true;
            }
        }
        void DeregisterEvents()
        {
            RhinoApp.Idle -= OnIdle;
            RhinoDoc.SelectObjects -= OnSelect;
            Command.BeginCommand -= Command_BeginCommand;
            Command.EndCommand -= Command_EndCommand;
            RhinoDoc.AddRhinoObject -= RhinoDoc_AddRhinoObject;
            RhinoDoc.DeleteRhinoObject -= RhinoDoc_DeleteRhinoObject;
            RhinoDoc.UndeleteRhinoObject -= RhinoDoc_UndeleteRhinoObject;
            RhinoDoc.ReplaceRhinoObject -= RhinoDoc_ReplaceRhinoObject;
            ApeCustomUserData.GeometryReplaced -= OnGeometryReplaced;
            RhinoDoc.BeginSaveDocument -= RhinoDoc_BeginSaveDocument;
            RhinoDoc.ModifyObjectAttributes -= RhinoDoc_ModifyObjectAttributes;
            RhinoDoc.LayerTableEvent -= RhinoDoc_LayerTableEvent;

            ApeDefinitionTable.Modified -= ApeDefinitionTable_OnModify;
        }

        /// <summary>
        /// Commands that run unchanged. Any other command, matched by exact case-sensitive English
        /// name, goes through HandleRestrictedCommand when it begins.
        /// </summary>
        static List<string> AllowedCommands = new List<string>(new[]
        {
            "Drag",
            "Move",
            "Rotate",
            "Rotate3D",
            "Save",
            "SaveAs",
            "Enter",
            "Undo",
            "Redo",
            "Trim",
            "Extend",
            "SimplifyCrv",
            "Rebuild",
            "Split",
            "Scale",
            "Scale1D",
            "Scale2D",
            "Copy",
            "CopyToClipboard",
            "Paste",
            "InsertControlPoint",
            "RemoveControlPoint",
            "InsertKnot",
            "RemoveKnot",
            "InsertKink", 
            "ReplaceObjectProxy",
            "SetDisplayMode",
            "PointsOn",
            "PointsOff",
            "EditPtOn"
        });
        void RhinoDoc_AddRhinoObject(object sender, RhinoObjectEventArgs e)
        {
            CheckForDuplicateObject(e.TheObject);
        }
        void RhinoDoc_UndeleteRhinoObject(object sender, RhinoObjectEventArgs e)
        {
            CheckForDuplicateObject(e.TheObject);
        }
        /// <summary>
        /// A restricted command releases its temporary locks when it ends. commandEnded tells
        /// RhinoDoc_BeginSaveDocument whether CopyToClipboard is still running.
        /// </summary>
        void Command_EndCommand(object sender, CommandEventArgs e)
        {
            if (e.CommandEnglishName == LastUsedRestrictedCommand)
            {
                UnlockLockedObjects();
                LastUsedRestrictedCommand = null;
            }
            if (e.CommandEnglishName == LastUsedCommand)
            {
                commandEnded = true;
            }
        }
        /// <summary>
        /// LastUsedRestrictedCommand is recorded after HandleRestrictedCommand, so
        /// Command_EndCommand can unlock when that command ends.
        /// </summary>
        void Command_BeginCommand(object sender, CommandEventArgs e)
        {
            if (!AllowedCommands.Contains(e.CommandEnglishName))
            {
                HandleRestrictedCommand();
                LastUsedRestrictedCommand = e.CommandEnglishName;
            }
            LastUsedCommand = e.CommandEnglishName;
            commandEnded = false;
        }
        /// <summary>
        /// Only collects ids; the selection is handled by HandleSelection on idle.
        /// </summary>
        void OnSelect(object source, RhinoObjectSelectionEventArgs e)
        {
            RhinoDoc.SelectObjects -= OnSelect;
            foreach (RhinoObject rhinoObject in e.RhinoObjects)
            {
                selectedObjectIds.Add(rhinoObject.Id);
            }
            RhinoDoc.SelectObjects += OnSelect;
        }
        /// <summary>
        /// The order matters. HandleDuplicatedObjects runs before HandleDeletedObjects so that an
        /// original that was replaced by its copy is taken out of deletedObjects and not restored.
        /// HandleNewBlockCreation runs before UpdateAdapterTasks, so a block created by
        /// UpdateAdapterTasks is refreshed on the following idle pass.
        /// </summary>
        void OnIdle(object source, EventArgs e)
        {
            HandleSelection();
            HandleDuplicatedObjects();
            HandleUndelete();
            HandleDeletedObjects();
            if (replacedObjects.Count > 0)
            {
                replacedObjects.Clear();
            }
            HandleTableModified();
            HandleExternalBlockIDChange();
            HandleNewBlockCreation();
            if (needsUpdateParent)
            {
                UpdateAdapterTasks();
            }
            // Temporary locks last at most until the next idle pass, or until the restricted
            // command ends.
            UnlockLockedObjects();
            HandleObjectLayerChange();
            HandleCurrentLayerChange();
        }
        /// <summary>
        /// If one batch holds both the main block and any edit object, all edit objects are
        /// deselected and the block stays selected. For example, a window selection catching the
        /// block and two edit curves leaves only the block selected.
        /// </summary>
        void HandleSelection()
        {
            if (selectedObjectIds.Count > 0)
            {
                bool mainBlockSelected = false;
                bool dynEditSelected = false;
                foreach (Guid currentID in selectedObjectIds)
                {
                    if (blockGuid == currentID)
                    {
                        mainBlockSelected = true;
                    }
                    else if (editObjectIDs.Contains(currentID))
                    {
                        dynEditSelected = true;
                    }
                    if (mainBlockSelected && dynEditSelected)
                    {
                        SoltavexApePlugIn.Doc.Objects.Select(editObjectIDs, false);
                        break;
                    }
                }
                selectedObjectIds.Clear();
            }
        }
        /// <summary>
        /// GetSelectedObjects(false, true) leaves out lights and includes grips. If edit objects or
        /// grips are selected, the edit objects are hidden while Enter runs and then shown again.
        /// Otherwise the visible edit objects are locked so the restricted command cannot pick
        /// them.
        /// </summary>
        void HandleRestrictedCommand()
        {
            var objs = SoltavexApePlugIn.Doc.Objects.GetSelectedObjects(false, true).ToList();
            selectedEditObjects = new List<Guid>();
            foreach (RhinoObject obj in objs)
            {
                if (editObjectIDs.Contains(obj.Id))
                {
                    selectedEditObjects.Add(obj.Id);
                }
                //if there is a grip object in between too, don't lock
                else if (obj is GripObject)
                {
                    gripObjectsSelected = true;
                }
            }

            if (selectedEditObjects.Count > 0 || gripObjectsSelected)
            {
                selectedEditObjects.ForEach(x => SoltavexApePlugIn.Doc.Objects.Hide(x, true));
                // Enter is in AllowedCommands, so running it here does not come back into this
                // method.
                RhinoApp.RunScript("Enter", false);
                selectedEditObjects.ForEach(x => SoltavexApePlugIn.Doc.Objects.Show(x, true));
                gripObjectsSelected = false;
            }
            else
            {
                TemporaryLock();
            }
        }

        /// <summary>
        /// Handlers are detached while the queued objects are moved back to the current layer, so
        /// these CommitChanges calls are not queued again. If the block is locked or hidden and its
        /// layer is locked or hidden too, ApeDynED.Remove is called for this block.
        /// </summary>
        void HandleObjectLayerChange()
        {
            if (layerChangedObjIds.Count > 0)
            {
                RhinoDoc.ModifyObjectAttributes -= RhinoDoc_ModifyObjectAttributes;
                foreach (Guid guid in layerChangedObjIds)
                {
                    RhinoObject obj = SoltavexApePlugIn.Doc.Objects.Find(guid);
                    if (obj != null)
                    {
                        obj.Attributes.LayerIndex = SoltavexApePlugIn.Doc.Layers.CurrentLayerIndex;
                        obj.CommitChanges();
                    }
                }
                layerChangedObjIds.Clear();
                RhinoDoc.ModifyObjectAttributes += RhinoDoc_ModifyObjectAttributes;
            }
            if (mainBlockStateChanged)
            {
                RhinoObject mainBlock = SoltavexApePlugIn.Doc.Objects.Find(blockGuid);
                if (mainBlock != null)
                {
                    if (mainBlock.IsLocked || mainBlock.IsHidden)
                    {
                        Layer mainBlockLayer = SoltavexApePlugIn.Doc.Layers[mainBlock.Attributes.LayerIndex];
                        if (mainBlockLayer.IsLocked || !mainBlockLayer.IsVisible)
                        {
                            ApeDynED.Remove(blockGuid);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Moves every edit object to the new current layer, with the attribute handler detached so
        /// these moves are not queued by RhinoDoc_ModifyObjectAttributes.
        /// </summary>
        void HandleCurrentLayerChange()
        {
            if (currentLayerChanged)
            {
                RhinoDoc.ModifyObjectAttributes -= RhinoDoc_ModifyObjectAttributes;
                foreach (var item in editObjectIDs)
                {
                    var obj = SoltavexApePlugIn.Doc.Objects.Find(item);
                    if (obj != null)
                    {
                        obj.Attributes.LayerIndex = SoltavexApePlugIn.Doc.Layers.CurrentLayerIndex;
                        obj.CommitChanges();
                    }
                }
                RhinoDoc.ModifyObjectAttributes += RhinoDoc_ModifyObjectAttributes;
                currentLayerChanged = false;
            }
        }

        /// <summary>
        /// If ApeDynED reports editing as disabled for this block, all handlers are detached and
        /// nothing is rebuilt. Otherwise the old edit objects are purged, the display is removed,
        /// parentApe is reloaded, and edit objects and handlers are created again.
        /// </summary>
        void HandleTableModified()
        {
            if (TableModified)
            {
                if (!ApeDynED.IsEditEnabled(blockGuid))
                {
                    DeregisterEvents();
                    return;
                }

                ClearEditObjects(true);
                ApeDynED.RemoveDisplay(blockGuid);
                parentApe = ApeObjectTable.GetFromBlockId(blockGuid);

                GenerateManipulators(null);
                RegisterEvents();
                RhinoDoc.ActiveDoc.Views.Redraw();

                TableModified = false;
            }
        }
        /// <summary>
        /// Finds the definition of the new element and switches to the first document object that
        /// uses it, then calls Refresh. Any exception is ignored, and the flags are reset in
        /// finally, so each external change is tried only once.
        /// </summary>
        private void HandleExternalBlockIDChange()
        {
            if (NewElementCreatedExternally && newElementId != Guid.Empty)
            {
                try
                {
                    ApeDefinition def = ApeDefinitionTable.GetFromGeometryID(newElementId);
                    if (def != null)
                    {
                        var OBJcollection = ApeObjectTable.GetFromDefinitionIndex(def.Index);
                        ApeDocObject apeBlock = OBJcollection?.FirstOrDefault();
                        if (apeBlock != null)
                        {
                            blockGuid = apeBlock.BlockId;
                            Refresh();
                        }
                    }
                }
                catch
                {
                }
                finally
                {
                    NewElementCreatedExternally = false;
                    newElementId = Guid.Empty;
                }
            }
        }
        #region TempLocking
        /// <summary>
        /// Starts a new list each time and locks only edit objects that exist and are visible and
        /// unlocked, recording each one so UnlockLockedObjects can undo exactly these locks.
        /// </summary>
        void TemporaryLock()
        {
            tempLocked = new List<Guid>();

            foreach (Guid editObjID in editObjectIDs)
            {
                RhinoObject editObj = SoltavexApePlugIn.Doc.Objects.Find(editObjID);
                if (editObj != null && !editObj.IsHidden && !editObj.IsLocked)
                {
                    SoltavexApePlugIn.Doc.Objects.Lock(editObjID, true);
                    tempLocked.Add(editObjID);
                }
            }
            SoltavexApePlugIn.Doc.Views.Redraw();
        }
        /// <summary>
        /// Unlocks and forgets the recorded objects, and redraws only when something was locked.
        /// </summary>
        void UnlockLockedObjects()
        {
            if (tempLocked.Count > 0)
            {
                foreach (var editObj in tempLocked)
                {
                    SoltavexApePlugIn.Doc.Objects.Unlock(editObj, true);
                }
                tempLocked.Clear();
                SoltavexApePlugIn.Doc.Views.Redraw();
            }
        }
        #endregion TempLocking

        public bool ContainsUserData(Guid id)
        {
            return userDataIDs.Contains(id);
        }
        public bool ContainsEditObject(Guid id)
        {
            return editObjectIDs.Contains(id);
        }

        #region Duplication
        /// <summary>
        /// An object carrying user data of this block has its serial recorded. If its id is not a
        /// current edit object, it is a copy and is grouped under its user data id for
        /// HandleDuplicatedObjects.
        /// </summary>
        private void CheckForDuplicateObject(RhinoObject rhinoObject)
        {
            var customUD = rhinoObject.Attributes.UserData.Find(typeof(ApeCustomUserData)) as ApeCustomUserData;
            if (customUD != null && userDataIDs.Contains(customUD.UserDataID))
            {
                serialsOfAllEditObjectsEverAdded.Add(rhinoObject.RuntimeSerialNumber);
                if (!editObjectIDs.Contains(rhinoObject.Id))
                {
                    duplicatedObjects.Add(rhinoObject.Id);
                    if (duplicateEditObjects.ContainsKey(customUD.UserDataID))
                    {
                        duplicateEditObjects[customUD.UserDataID].Add(rhinoObject);
                    }
                    else
                    {
                        duplicateEditObjects.Add(customUD.UserDataID, new List<RhinoObject>() { rhinoObject });
                    }
                }
            }
        }

        /// <summary>
        /// For each group, the matching edit object is taken out of deletedObjects. If that edit
        /// object still exists, every copy loses its ApeCustomUserData and display and becomes
        /// plain geometry. If it is gone, the copy with the longest curve takes its place in
        /// editObjectIDs and its geometry is passed to ReplaceGeometry, using the user data read
        /// from the first copy.
        /// </summary>
        private void HandleDuplicatedObjects()
        {
            if (duplicateEditObjects.Count > 0)
            {
                foreach (var objects in duplicateEditObjects)
                {
                    Guid key = objects.Key;
                    if (userDataIDs.Contains(key))
                    {
                        int index = userDataIDs.IndexOf(key);
                        Guid editObjID = editObjectIDs[index];
                        deletedObjects.RemoveAll((RhinoObject x) => x.Id == editObjID);
                        RhinoObject origobj = SoltavexApePlugIn.Doc.Objects.Find(editObjID);
                        var customUD = objects.Value[0].Attributes.UserData.Find(typeof(ApeCustomUserData)) as ApeCustomUserData;

                        int geomIndex = GetValidGeometryIndex(objects.Value);

                        bool callDelete = false;
                        for (int i = 0; i < objects.Value.Count; i++)
                        {
                            if (i == geomIndex && origobj == null)
                            {
                                //if the edit status has been overridden we need to
                                // mimic a replace object
                                editObjectIDs[index] = objects.Value[i].Id;
                                RhinoObject replacingObj = SoltavexApePlugIn.Doc.Objects.Find(objects.Value[i].Id);
                                // When ReplaceGeometry rejects the geometry,
                                // ApeDynED.ReplaceWrongGeometry is given the stored user data
                                // geometry, a message is written, and the loop stops.
                                if (!customUD.ReplaceGeometry(replacingObj))
                                {
                                    ApeDynED.ReplaceWrongGeometry(editObjectIDs[index], customUD.Geometry);
                                    RhinoApp.WriteLine("Geometry has been reverted as a result of invalid Input");
                                    callDelete = true;
                                    break;
                                }
                                continue;
                            }
                            if (objects.Value[i].Attributes.UserData.Find(typeof(ApeCustomUserData)) is ApeCustomUserData copyUD)
                            {
                                objects.Value[i].Attributes.UserData.Remove(copyUD);
                            }
                            ApeDynED.RemoveDisplay(objects.Value[i].Id);
                        }
                        // On failure every copy except the one at geomIndex is deleted, with the
                        // delete handler detached meanwhile.
                        if (callDelete)
                        {
                            RhinoDoc.DeleteRhinoObject -= RhinoDoc_DeleteRhinoObject;
                            for (int i = 0; i < objects.Value.Count; i++)
                            {
                                if (i != geomIndex)
                                {
                                    SoltavexApePlugIn.Doc.Objects.Delete(objects.Value[i].Id, true);
                                }
                            }
                            RhinoDoc.DeleteRhinoObject += RhinoDoc_DeleteRhinoObject;
                        }
                    }
                }
                SoltavexApePlugIn.Doc.Views.Redraw();
                duplicateEditObjects.Clear();
            }
        }

        /// <summary>
        /// Undeletes queued edit objects unless Rhino has already disposed them.
        /// </summary>
        private void HandleDeletedObjects()
        {
            if (deletedObjects.Count > 0)
            {
                foreach (RhinoObject rhinoObject in deletedObjects)
                {
                    if (!rhinoObject.Disposed)
                    {
                        SoltavexApePlugIn.Doc.Objects.Undelete(rhinoObject);
                    }
                }
                deletedObjects.Clear();
            }
        }

        /// <summary>
        /// Returns the index of the longest curve, keeping the first of equal lengths; returns 0
        /// when no item is a curve of positive length. For example, lengths [not a curve, 5, 8, 8]
        /// give 2.
        /// </summary>
        private int GetValidGeometryIndex(List<RhinoObject> rhinoObjects)
        {
            int index = 0;
            double length = 0;
            for (int i = 0; i < rhinoObjects.Count; i++)
            {
                Curve geom = rhinoObjects[i].Geometry as Curve;
                if (geom != null && geom.GetLength() > length)
                {
                    length = geom.GetLength();
                    index = i;
                }
            }
            return index;
        }
        #endregion Duplication
        #region Replacing
        /// <summary>
        /// Puts back the objects removed at save time. Handlers are detached so these undelete
        /// events are not processed as new objects.
        /// </summary>
        private void HandleUndelete()
        {
            if (toUndelete.Count > 0)
            {
                DeregisterEvents();
                foreach (RhinoObject item in toUndelete)
                {
                    if (!item.Disposed)
                    {
                        SoltavexApePlugIn.Doc.Objects.Undelete(item);
                    }
                }
                RegisterEvents();
                toUndelete.Clear();
            }
        }
        /// <summary>
        /// Set by UpdateAdapterTasks after a new block id was returned.
        /// </summary>
        void HandleNewBlockCreation()
        {
            if (newBlockCreated)
            {
                Refresh();
                newBlockCreated = false;
            }
        }
        /// <summary>
        /// Idle and Modified handlers are detached so the Modified event raised by
        /// ApeDefinitionTable.Modify is not seen as a table change for this block. If Modify
        /// returns Guid.Empty, the previous block id is kept and needsUpdateParent stays true, so
        /// the update is tried again on the next idle pass.
        /// </summary>
        public void UpdateAdapterTasks()
        {
            RhinoApp.Idle -= OnIdle;
            ApeDefinitionTable.Modified -= ApeDefinitionTable_OnModify;
            var priorId = blockGuid;
            if (elemAdapter is IRhinoUIAdapter x)
            {
                x.UpdateAllInstances = false;
            }

            blockGuid = ApeDefinitionTable.Modify(elemAdapter, true, true);
            if (blockGuid == Guid.Empty)
            {
                blockGuid = priorId;
                RhinoApp.Idle += OnIdle;
                ApeDefinitionTable.Modified += ApeDefinitionTable_OnModify;
                return;
            }

            newBlockCreated = true;
            needsUpdateParent = false;

            RhinoApp.Idle += OnIdle;
            ApeDefinitionTable.Modified += ApeDefinitionTable_OnModify;
        }

        /// <summary>
        /// Reloads parentApe for the current blockGuid, deselects the block, and points the user
        /// data at the new adapter through ReplaceAllBinders.
        /// </summary>
        public void Refresh()
        {
            parentApe = ApeObjectTable.GetFromBlockId(blockGuid);
            SoltavexApePlugIn.Doc.Objects.Select(blockGuid, false);
            ReplaceAllBinders();
            SoltavexApePlugIn.Doc.Views.Redraw();
            refresh = false;
        }
        #endregion Replacing
        #endregion Methods
        ApeDocObject GetDocObject()
        {
            return ApeObjectTable.GetFromBlockId(blockGuid);
        }
        /// <summary>
        /// Read from parentApe on every access, so it follows any reassignment of parentApe; it
        /// needs parentApe to be set.
        /// </summary>
        public IUIAdapter elemAdapter
        {
            get
            {
                return parentApe.UIAdapter;
            }
        }
        /// <summary>
        /// Its count sets how many binder indices GenerateManipulators asks for.
        /// </summary>
        public IList<IControlBinder> coreBinders
        {
            get
            {
                return elemAdapter.ControlBinders;
            }
        }
    }
}
