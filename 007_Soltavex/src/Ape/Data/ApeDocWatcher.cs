/*
 * Tracks which Ape objects are selected in the Rhino document and whether a block edit is in
 * progress, and passes this on through static events. The Rhino and ApeObjectTable handlers only
 * set flags or queue data. The real work runs on RhinoApp.Idle, in this order: reread the selected
 * block instances and map them to Ape objects through ApeObjectTable, raise ObjectSelection, raise
 * at most one of the older single-select, deselect-all or many-select events, refresh adapters of
 * newly added objects, then check whether a block edit has ended. When BlockEdit starts with
 * nothing selected, the visible, unlocked Ape block references are locked and their ids kept so
 * they can be unlocked when the edit ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ApeCommon.Data;
using ApeCommon.Data.Tables;
using ApeCommon.Elements;
using Newtonsoft.Json;
using Soltavex.Ape;
using Soltavex.Ape.Core.Elements;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using Rhino.UI;
using Serilog;

namespace Ape.Data
{
    internal class ApeDocWatcher
    {
        /// <summary>
        /// Created on first use of Instance; its constructor subscribes all handlers, so creating
        /// it is what starts the watching.
        /// </summary>
        private static ApeDocWatcher docWatcher;


        //  Flags
        private bool selectionChanged;
        /// <summary>
        /// These three flags are set only by GetSelectedApeObjects and cleared only by
        /// HandleSingleApeObjectSelection, or by the catch blocks of the selection handlers.
        /// </summary>
        private bool singleApeObjectSelectedFlag;
        private bool apeObjectsDeselectedAllFlag;
        private bool manyApeObjectSelectedFlag;
        /// <summary>
        /// True after BlockEdit starts without a usable selected block; the next selection that
        /// leaves exactly one block instance selected becomes blockUnderEdit.
        /// </summary>
        private bool blockEditWithoutSelectingBlock;
        private bool inBlockEdit;

        /// <summary>
        /// The instance whose edit is being followed; CheckBlockEditStatus clears it and unlocks
        /// the blocks once it reports IsNormal.
        /// </summary>
        private InstanceObject blockUnderEdit;
        private List<ApeDocObject> _selectedDocObjects = new List<ApeDocObject>();
        private List<InstanceObject> _selectedApeBlocks = new List<InstanceObject>();
        /// <summary>
        /// Filled from ApeObjectTable.ObjectAdded and emptied on idle by HandleNewAddedDocObjects.
        /// </summary>
        private List<ApeDocObject> _newAddedObjects = new List<ApeDocObject>();
        /// <summary>
        /// Only ids recorded here are unlocked after the edit, so references that were already
        /// locked before it stay locked.
        /// </summary>
        private List<Guid> lockedForEdit = new List<Guid>();


        public static event EventHandler<ApeObjectSelectEventArgs> ObjectSelect_OLD;
        public static event EventHandler<Soltavex.Ape.Data.ApeSelectionEventArgs> ObjectSelection;
        public static event EventHandler<ApeObjectDeselectAllEventArgs> DeselectAll;
        public static event EventHandler<ApeObjectSelectManyEventArgs> SelectMany;


        /// <summary>
        /// Private so the only way to create it is through Instance, which subscribes the handlers
        /// exactly once.
        /// </summary>
        private ApeDocWatcher()
        {
            RegisterEvents();
        }

        #region Singleton
        public static ApeDocWatcher Instance
        {
            get
            {
                if (docWatcher == null)
                    docWatcher = new ApeDocWatcher();
                return docWatcher;
            }
        }
        #endregion

        /// <summary>
        /// Returns the live list, but GetSelectedApeObjects replaces the list on every refresh, so
        /// a reference a caller keeps goes stale after the next selection change.
        /// </summary>
        public static List<ApeDocObject> SelectedDocObjects
        {
            get
            {
                return Instance._selectedDocObjects;
            }
        }
        public static List<InstanceObject> SelectedApeBlocks
        {
            get
            {
                return Instance._selectedApeBlocks;
            }
        }
        private void _Initialize()
        {

        }

        private void RegisterEvents()
        {
            RhinoDoc.SelectObjects += OnSelectRhinoObjects;
            // Deselection goes to the same handler, so selecting and deselecting both just mark
            // the selection as changed.
            RhinoDoc.DeselectObjects += OnSelectRhinoObjects;
            RhinoDoc.DeselectAllObjects += OnDeselectAllRhinoObjects;
            Command.BeginCommand += OnBeginCommand;
            Command.EndCommand += OnEndCommand;
            RhinoApp.Idle += OnIdle;
            RhinoDoc.BeginOpenDocument += OnBeginOpenDocument;
            RhinoDoc.AddRhinoObject += OnAddObject;
            ApeObjectTable.ObjectAdded += ApeObjectTable_ObjectAdded;
        }

        private void ApeObjectTable_ObjectAdded(object sender, ApeDocObjectAddEvent e)
        {
            // Only queues the object; adapter refresh waits for the next idle.
            _newAddedObjects.Add(e.AddedObject);
        }

        private void OnAddObject(object sender, RhinoObjectEventArgs e)
        {
            
        }

        private void OnBeginOpenDocument(object sender, DocumentOpenEventArgs e)
        {
            // A merge keeps the current selection and the lock list; a normal open clears both.
            if (!e.Merge)
            {
                ApeDocWatcher.SelectedApeBlocks.Clear();
                ApeDocWatcher.SelectedDocObjects.Clear();
                this.lockedForEdit.Clear();
            }
        }

        private void GetSelectedApeObjects(RhinoDoc doc)
        {
            // Taken before the lists are replaced, so it tells whether any Ape object was selected
            // before this refresh.
            bool hadSelection = _selectedDocObjects?.Count > 0;
            _selectedDocObjects = new List<ApeDocObject>();
            _selectedApeBlocks = new List<InstanceObject>();

            // Only selected block instances are read; other selected geometry is ignored.
            List<InstanceObject> instObjs = doc.Objects.GetObjectsByType<InstanceObject>(new ObjectEnumeratorSettings
            {
                ObjectTypeFilter = ObjectType.InstanceReference,
                SelectedObjectsFilter = true,
            }).ToList();


            foreach (var iObj in instObjs)
            {
                ApeDocObject aObj = ApeObjectTable.GetFromBlockId(iObj.Id);

                // Instances that ApeObjectTable does not know are skipped, so _selectedDocObjects
                // and _selectedApeBlocks stay index-aligned.
                if (aObj != null)
                {
                    _selectedDocObjects.Add(aObj);
                    _selectedApeBlocks.Add(iObj);
                }
            }


            // Also requires exactly one selected instance in total: with one Ape block and one
            // plain block selected, the counts are 1 and 2, so no flag is set here, and the many
            // flag is not set either.
            if (_selectedDocObjects.Count == 1 && instObjs.Count == 1)
            {
                singleApeObjectSelectedFlag = true;
            }
            // For example, two Ape objects were selected and now only curves are: hadSelection is
            // true and the count is 0, so deselect-all is flagged.
            if (hadSelection && _selectedDocObjects.Count == 0)
            {
                apeObjectsDeselectedAllFlag = true;
            }
            if (_selectedDocObjects.Count > 1)
            {
                manyApeObjectSelectedFlag = true;
            }

        }

        /// <summary>
        /// Returns early while ApeObjectTable has pending changes and leaves selectionChanged set,
        /// so the refresh is tried again on a later idle. It does not clear the flag itself:
        /// HandleSelectionChange runs right after it on the same idle, reads the selection again
        /// and clears it.
        /// </summary>
        private void HandleSelectionChange_OLD(RhinoDoc doc)
        {
            if (ApeObjectTable.ChangesPending)
                return;

            if (selectionChanged)
            {
                try
                {
                    GetSelectedApeObjects(doc);
                }
                catch (Exception exception)
                {
                    // On failure the lists and all flags are reset, so no event is raised from a
                    // partial result.
                    _selectedDocObjects = new List<ApeDocObject>();
                    _selectedApeBlocks = new List<InstanceObject>();

                    singleApeObjectSelectedFlag = false;
                    apeObjectsDeselectedAllFlag = false;
                    manyApeObjectSelectedFlag = false;

                    Log.Error(exception, "Selection change handle: " + exception.Message);

                    RhinoApp.WriteLine(exception.Message);
                }

            }
        }

        /// <summary>
        /// Runs on every selection event but only acts while blockEditWithoutSelectingBlock is set;
        /// the first moment exactly one block instance is selected, that instance is taken as the
        /// block under edit.
        /// </summary>
        private void CheckSelectionChangeUnderBlockEdit(RhinoDoc doc)
        {

            List<InstanceObject> instObjs = doc.Objects.GetObjectsByType<InstanceObject>(new ObjectEnumeratorSettings
            {
                ObjectTypeFilter = ObjectType.InstanceReference,
                SelectedObjectsFilter = true,
            }).ToList();
            if (blockEditWithoutSelectingBlock && instObjs.Count == 1)            
            {
                blockUnderEdit = instObjs[0];
                blockEditWithoutSelectingBlock = false;
            }
        }

        /// <summary>
        /// Raises at most one legacy event per idle, checked in the order single, deselect-all,
        /// many. The flag of the branch taken is cleared in finally even if a listener throws; any
        /// other set flag waits for a later idle.
        /// </summary>
        private void HandleSingleApeObjectSelection(RhinoDoc doc)
        {
            if (singleApeObjectSelectedFlag)
            {
                try
                {
                    // All values come from the first entry, which the single flag guarantees is
                    // the only selected Ape object.
                    ApeObjectSelectEventArgs selArgs = new ApeObjectSelectEventArgs
                    {
                        SelectedElement = _selectedDocObjects[0].Definition.ElementBase,
                        InstanceDefinitionIndex = _selectedDocObjects[0].Definition.InstanceDefinitionIndex,
                        SelectedBlock = _selectedDocObjects[0].GetBlock(),
                        SelectedElementAdapter = _selectedDocObjects[0].UIAdapter,
                        WronglyScaled = _selectedDocObjects[0].WronglyScaled,
                    };
                    OnApeObjectSelect_OLD(selArgs);
                }
                catch(Exception ex)
                {
                    Log.Error(ex, "ApeSingleSelection: " + ex.Message);
                }
                finally
                {
                    singleApeObjectSelectedFlag = false;
                }

            }
            else if (apeObjectsDeselectedAllFlag)
            {
                try
                {
                    ApeObjectDeselectAllEventArgs selArgs = new ApeObjectDeselectAllEventArgs
                    {
                    };
                    OnApeObjectsDeselectAll(selArgs);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "ApeDeselectAll: " + ex.Message);
                }
                finally
                {
                    apeObjectsDeselectedAllFlag = false;
                }

            }
            else if (manyApeObjectSelectedFlag)
            {
                try
                {
                    ApeObjectSelectManyEventArgs selArgs = new ApeObjectSelectManyEventArgs
                    {
                        SelectedObjects = _selectedDocObjects.ToArray(),
                    };
                    OnManyApeObjectsSelect(selArgs);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "ApeManySelect: " + ex.Message);
                }
                finally
                {
                    manyApeObjectSelectedFlag = false;
                }

            }
        }


        /// <summary>
        /// Raises ObjectSelection with the whole selection, including an empty array, each time the
        /// selection changed. selectionChanged is cleared in finally, so a refresh that throws is
        /// not retried.
        /// </summary>
        private void HandleSelectionChange(RhinoDoc doc)
        {
            if (ApeObjectTable.ChangesPending)
                return;

            if (selectionChanged)
            {
                try
                {
                    GetSelectedApeObjects(doc);
                    Soltavex.Ape.Data.ApeSelectionEventArgs selArgs = new Soltavex.Ape.Data.ApeSelectionEventArgs
                    {
                        SelectedObjects = _selectedDocObjects.ToArray(),
                    };
                    OnApeObjectSelect(selArgs);

                }
                catch (Exception exception)
                {
                    _selectedDocObjects = new List<ApeDocObject>();
                    _selectedApeBlocks = new List<InstanceObject>();

                    singleApeObjectSelectedFlag = false;
                    apeObjectsDeselectedAllFlag = false;
                    manyApeObjectSelectedFlag = false;

                    Log.Error(exception, "Selection change handle: " + exception.Message);

                    RhinoApp.WriteLine(exception.Message);
                }
                finally
                {

                    selectionChanged = false;
                }

            }
        }

        private void HandleNewAddedDocObjects()
        {
            if (_newAddedObjects.Count > 0)
            {
                foreach (var newObj in _newAddedObjects)
                {
                    // The as-cast gives null for elements that are not GHElement, so only Hopper
                    // elements with script components get their adapter refreshed.
                    if ((newObj.Definition?.ElementBase as Soltavex.Ape.Core.Elements.Hopper.GHElement) is Soltavex.Ape.Core.Elements.Hopper.GHElement ghElement && ghElement.HasScriptComponents)
                    {
                        newObj.RefreshAdapter();
                    }                    
                }

                // Cleared after the loop, so each queued object is visited on exactly one idle.
                _newAddedObjects.Clear();
            }
        }

        private void OnApeObjectSelect_OLD(ApeObjectSelectEventArgs e)
        {
            // The watcher is the sender; with no subscribers nothing happens.
            ObjectSelect_OLD?.Invoke(this, e);



        }
        private void OnApeObjectSelect(Soltavex.Ape.Data.ApeSelectionEventArgs e)
        {
            ObjectSelection?.Invoke(this, e);



        }
        private void OnApeObjectsDeselectAll(ApeObjectDeselectAllEventArgs e)
        {
            DeselectAll?.Invoke(this, e);



        }
        private void OnManyApeObjectsSelect(ApeObjectSelectManyEventArgs e)
        {

            SelectMany?.Invoke(this, e);



        }

        /// <summary>
        /// Runs when BlockEdit starts. One selected Ape block: it is hidden while "Enter" is sent
        /// and then shown again, and it is not tracked. One selected non-Ape block: it is tracked
        /// directly. Nothing selected: Ape blocks are locked so they can't be picked, and tracking
        /// waits for CheckSelectionChangeUnderBlockEdit. Any other selection only sets the flags.
        /// </summary>
        private void HandleBlockEditCommand(RhinoDoc doc)
        {
            blockEditWithoutSelectingBlock = true;
            inBlockEdit = true;

            List<RhinoObject> rhObjs = doc.Objects.GetSelectedObjects(false, false).ToList();

            if (rhObjs.Count == 1)
            {
                if (rhObjs[0] is InstanceObject iObj)
                {
                    ApeDefinition aDef = ApeDefinitionTable.GetFromIDefIndex(iObj.InstanceDefinition.Index);
                    if (aDef != null)
                    {
                        // The instance is hidden only for the RunScript call and shown again right
                        // after.
                        doc.Objects.Hide(iObj.Id, true);
                        RhinoApp.RunScript("Enter", false);
                        doc.Objects.Show(iObj.Id, true);
                        blockEditWithoutSelectingBlock = false;
                    }
                    else
                    {
                        blockEditWithoutSelectingBlock = false;
                        blockUnderEdit = iObj;
                    }
                }

            }
            else if (rhObjs.Count == 0)
            {
                LockApeBlocksForEdit(doc);
            }

        }

        private void LockApeBlocksForEdit(RhinoDoc doc)
        {
            // Replaces the list, so ids still held from an earlier lock that was never undone are
            // dropped.
            lockedForEdit = new List<Guid>();
            for (int i = 0; i < ApeDefinitionTable.Count; i++)
            {
                var aDef = ApeDefinitionTable.Instance[i];

                foreach (var iObj in doc.InstanceDefinitions[aDef.InstanceDefinitionIndex].GetReferences(0))
                {

                    // Hidden or already locked references are skipped so they are never recorded,
                    // and the later unlock leaves them as they were.
                    if (iObj.IsHidden || iObj.IsLocked)
                        continue;
                    doc.Objects.Lock(iObj.Id, true);
                    lockedForEdit.Add(iObj.Id);
                }
            }

            // Redraws so the new lock state shows at once.
            doc.Views.Redraw();
        }

        private void UnlockApeBlocksAfterBlockEdit(RhinoDoc doc)
        {
            try
            {
                if (lockedForEdit.Count > 0)
                {
                    foreach (var gId in lockedForEdit)
                    {
                        RhinoObject rO = doc.Objects.Find(gId);
                        // References deleted during the edit are no longer found and are skipped.
                        if (rO == null)
                            continue;
                        if (rO.IsLocked)
                        {
                            doc.Objects.Unlock(gId, true);
                        }
                    }
                    doc.Views.Redraw();
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Unlock after block edit: " + e.Message);
            }
            finally
            {
                // Cleared in finally even if unlocking throws, so a failed unlock is not attempted
                // again.
                lockedForEdit.Clear();
            }

        }

        /// <summary>
        /// Polled on every idle; when the tracked instance reports IsNormal again, the edit is
        /// treated as finished and the locked blocks are released.
        /// </summary>
        private void CheckBlockEditStatus()
        {
            if (blockUnderEdit != null)
            {
                if (blockUnderEdit.IsNormal)
                {
                    blockUnderEdit = null;
                    inBlockEdit = false;
                    UnlockApeBlocksAfterBlockEdit(SoltavexApePlugIn.Doc);
                }
            }
        }

        #region Events
        /// <summary>
        /// Calling this creates the singleton and so registers the handlers; _Initialize itself
        /// does nothing.
        /// </summary>
        public static void Initialize()
        {
            Instance._Initialize();
        }       

        private void OnInstanceDefinitionTableChange(object sender, InstanceDefinitionTableEventArgs e)
        {
            InstanceDefinitionTableEventType iDefEvent = e.EventType;

            // Reference definitions are ignored before the event type is looked at.
            if (e.NewState.IsReference) return;

            switch (iDefEvent)
            {
                case InstanceDefinitionTableEventType.Modified:
                    {

                        break;
                    }
                case InstanceDefinitionTableEventType.Deleted:
                    {

                        break;
                    }
                case InstanceDefinitionTableEventType.Added:
                    {
                        break;
                    }
            }
        }
        /// <summary>
        /// Only records the change (and may capture the block under edit); reading the selection
        /// waits for idle.
        /// </summary>
        private void OnSelectRhinoObjects(object sender, RhinoObjectSelectionEventArgs e)
        {
            selectionChanged = true;
            CheckSelectionChangeUnderBlockEdit(e.Document);
        }

        private void OnDeselectAllRhinoObjects(object sender, RhinoDeselectAllObjectsEventArgs e)
        {
            selectionChanged = true;
          
        }



        private void OnBeginCommand(object sender, CommandEventArgs e)
        {
            // Matching on the English command name means the check still works when Rhino runs in
            // another language.
            if(e.CommandEnglishName == "BlockEdit")
            {
                HandleBlockEditCommand(e.Document);
            }
        }
        private void OnEndCommand(object sender, CommandEventArgs e)
        {
            // If a block is being tracked, unlocking is left to CheckBlockEditStatus; otherwise
            // the locks are released as soon as the command ends.
            if(e.CommandEnglishName == "BlockEdit" && blockUnderEdit == null)
            {
                UnlockApeBlocksAfterBlockEdit(e.Document);
            }
        }
        /// <summary>
        /// Order matters: the selection handlers set the flags that HandleSingleApeObjectSelection
        /// reads on the same idle.
        /// </summary>
        private void OnIdle(object sender, EventArgs e)
        {

            HandleSelectionChange_OLD(SoltavexApePlugIn.Doc);
            HandleSelectionChange(SoltavexApePlugIn.Doc);
            HandleSingleApeObjectSelection(SoltavexApePlugIn.Doc);
            HandleNewAddedDocObjects();
            CheckBlockEditStatus();
        }

        #endregion
    }

    public class ApeObjectDeselectAllEventArgs : EventArgs
    {

    }
    public class ApeObjectSelectEventArgs : EventArgs
    {
        public ElementBase SelectedElement { get; set; }
        public int InstanceDefinitionIndex { get; set; }
        public ApeCommon.Adapters.IUIAdapter SelectedElementAdapter { get; set; }

        public Rhino.DocObjects.InstanceObject SelectedBlock { get; set; }

        public bool WronglyScaled { get; set; }

    }


    /// <summary>
    /// Two entries are equal when their source definitions refer to the same definition. Every
    /// instance hashes to 0, which keeps hashing consistent with that Equals but puts all instances
    /// in one bucket.
    /// </summary>
    public class GHSourceDocObject
    {
        public List<Guid> ElementIds { get; internal set; } = new List<Guid>();

        public Soltavex.Ape.Core.Elements.Hopper.GHSourceDefinition SourceDefinition
        {
            get; internal set;
        }


        public override bool Equals(object obj)
        {
            if (this == null && obj == null)
                return true;
            if (this != null && obj == null)
                return false;
            if (this == null && obj != null)
                return false;
            if (obj is GHSourceDocObject oGHSourceDocObject && SourceDefinition.RefersToSameDefinition(oGHSourceDocObject.SourceDefinition))
                return true;
            else
                return false;
        }

        public override int GetHashCode()
        {
            return 0;
        }
    }

}
