/*
 * Keeps one shared list of ApeDocObject entries, one for each block instance in the active Rhino
 * document whose definition ApeDefinitionTable recognises, and keeps that list in step with
 * document edits. Initialize subscribes to Rhino document, undo and idle events, and fills the
 * list from the blocks already present. The event handlers only queue blocks, ids and transforms
 * in private lists. RhinoApp_Idle then drains those queues in a fixed order, so all edits made by
 * one command are handled together after it ends. Blocks whose definitions carry global inputs get
 * their definitions rebuilt when added or moved, and non-rigid transforms of recognised blocks are
 * undone.
 */
using ApeCommon.Adapters;
using ApeCommon.Elements;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Soltavex.Ape.RhinoUtils.Extensions;


namespace ApeCommon.Data.Tables {
    /// <summary>
    /// A singleton for storing and processing the metadata of all rhino document blocks.
    /// </summary>
    public class ApeObjectTable {
        #region FIELDS
        /// <summary>
        /// The tracked entries. The static Add keeps at most one entry per ApeDocObject equality,
        /// and only Add, Remove and a non-merge document open change the list.
        /// </summary>
        private List<ApeDocObject> apeDocumentObjects;
        /// <summary>
        /// Created lazily by the Instance property; every static member reaches the list through
        /// it.
        /// </summary>
        private static ApeObjectTable apeObjectTable;
        /// <summary>
        /// Queues that the document event handlers fill and the Check methods empty during
        /// RhinoApp_Idle; nothing is processed at the moment the event fires.
        /// </summary>
        private List<InstanceObject> NewAddedBlocks = new List<InstanceObject>();
        /// <summary>
        /// Newly added blocks whose definitions have global inputs, held until
        /// CheckBlocksWithAnchoredParams rebuilds them; Command_UndoRedo also reads its count to
        /// detect a redo that starts with none pending.
        /// </summary>
        private List<InstanceObject> BlocksWithAnchoredParams = new List<InstanceObject>();
        private List<InstanceObject> DeletedObjects = new List<InstanceObject>();
        private List<InstanceObject> UndeletedObjects = new List<InstanceObject>();
        /// <summary>
        /// Filled with non-block objects by the transform-time add handler, but
        /// CheckNewAddedObjects empties it at the start of each idle pass, so when
        /// CheckBlocksWithAnchoredParams uses it, it holds only added blocks that needed no
        /// rebuild.
        /// </summary>
        private List<RhinoObject> NewAddedObjects = new List<RhinoObject>();
        private List<InstanceObject> ObjectsBeforeTransform = new List<InstanceObject>();
        /// <summary>
        /// Ids of blocks about to be transformed, or restored after a delete in the same cycle;
        /// CheckScaleTransform and CheckTransformedObjects read and clear it.
        /// </summary>
        private List<System.Guid> TransformedBlockIds = new List<System.Guid>();
        private List<Rhino.Geometry.Transform> PreviousTransforms = new List<Rhino.Geometry.Transform>();
        /// <summary>
        /// Ids of blocks whose table entry was replaced during this idle pass; CheckDeletedObjects
        /// skips them so the matching delete event does not remove the fresh entry.
        /// </summary>
        private List<System.Guid> ReplacedObjects = new List<System.Guid>();

        private bool checkForGlobal { get; set; } = true;

        /// <summary>
        /// Name of the command that closed the last undo record, reused as the name of the undo
        /// record that wraps the rebuild of anchored blocks.
        /// </summary>
        private string lastUndoRecordName = "";

        /// <summary>
        /// Last ids seen by the handlers. RhinoApp_Idle resets them to Guid.Empty, so a delete and
        /// an undelete of the same id are paired only within one idle cycle.
        /// </summary>
        private System.Guid addedObjectID;
        private System.Guid deletedObjectID;
        private System.Guid undeletedObjectID;
        /// <summary>
        /// Instance transform of the most recently deleted block, used as the previous transform
        /// when that same block is undeleted.
        /// </summary>
        private Rhino.Geometry.Transform deletedObjectXform;

        /// <summary>
        /// Serial number of the last finished undo record; CheckBlocksWithAnchoredParams clears
        /// records from this serial before recording its own.
        /// </summary>
        private uint lastUndoRecord;
        #endregion

        #region DELEGATES
        public delegate void OnObjectAdd(object sender, ApeDocObjectAddEvent e);
        #endregion

        /// <summary>
        /// Event to be raised after ApeDocObject has been added.
        /// </summary>
        public static event OnObjectAdd ObjectAdded;

        #region CONSTRUCTORS

        /// <summary>
        /// Private, so the Instance property is the only way to obtain the table.
        /// </summary>
        ApeObjectTable() {
            apeDocumentObjects = new List<ApeDocObject>();
        }

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Set when a redo begins with no anchored blocks pending. The matching end of redo then
        /// sets skipAnchoredBlocks, so blocks re-added by the redo are not queued for another
        /// rebuild.
        /// </summary>
        private bool noNewObjectsBeforeRedo { get; set; }
        private bool TransformEventsRegistered { get; set; }
        /// <summary>
        /// Set by BeforeTransformObjects for non-rigid transforms and cleared by
        /// CheckScaleTransform on every idle pass.
        /// </summary>
        private bool ScaleOperation { get; set; }
        /// <summary>
        /// One-shot flag: CheckNewAddedObjects honours it for the current pass and then resets it.
        /// </summary>
        private bool skipAnchoredBlocks { get; set; }
        /// <summary>
        /// Created on first access and reused after that; Initialize must still be called to attach
        /// events and fill the list.
        /// </summary>
        public static ApeObjectTable Instance {
            get {
                if (apeObjectTable == null) {
                    apeObjectTable = new ApeObjectTable();
                }
                return apeObjectTable;
            }
        }
        public static int Count { get { return Instance.apeDocumentObjects.Count; } }
        public ApeDocObject this[int index] { get { return Instance.apeDocumentObjects[index]; } }
        /// <summary>
        /// True while any of the add, delete or undelete queues is still waiting for the next idle
        /// pass.
        /// </summary>
        public static bool ChangesPending {
            get {
                return
                (Instance.NewAddedBlocks.Count +
                 Instance.DeletedObjects.Count +
                 Instance.UndeletedObjects.Count) > 0;
            }
        }
        #endregion

        #region METHODS
        private void _Initialize() {
            RegisterEvents();
            Populate();
        }
        /// <summary>
        /// The transform observers are not attached here; they are attached after a document open,
        /// or by the idle check when no open has attached them.
        /// </summary>
        private void RegisterEvents() {
            RhinoDoc.BeginOpenDocument += RhinoDoc_BeginOpenDocument;
            RhinoDoc.AddRhinoObject += RhinoDoc_AddRhinoObject;
            RhinoDoc.DeleteRhinoObject += RhinoDoc_DeleteRhinoObject;
            RhinoDoc.EndOpenDocument += RhinoDoc_EndOpenDocument;
            RhinoDoc.UndeleteRhinoObject += RhinoDoc_UndeleteRhinoObject;
            Command.UndoRedo += Command_UndoRedo;
            RhinoApp.Idle += RhinoApp_Idle;
        }
        /// <summary>
        /// Attaches or detaches BeforeTransformObjects and the transform-time add handler as a
        /// pair, and records the state so RhinoApp_Idle can attach them when needed.
        /// </summary>
        private void RegisterTransformObservingEvents(bool deregister) {
            if (deregister) {
                RhinoDoc.BeforeTransformObjects -= RhinoDoc_BeforeTransformObjects;
                RhinoDoc.AddRhinoObject -= RhinoDoc_AddRhinoObject_ForTransform;
            }
            else {
                RhinoDoc.AddRhinoObject += RhinoDoc_AddRhinoObject_ForTransform;
                RhinoDoc.BeforeTransformObjects += RhinoDoc_BeforeTransformObjects;
            }

            TransformEventsRegistered = !deregister;
        }

        /// <summary>
        /// Records each block's id, current transform and object before Rhino applies the
        /// transform, so the idle pass can compare against them.
        /// </summary>
        private void RhinoDoc_BeforeTransformObjects(object sender, RhinoTransformObjectsEventArgs e) {
            foreach (var obj in e.Objects) {
                if (obj is InstanceObject block) {
                    TransformedBlockIds.Add(block.Id);
                    PreviousTransforms.Add(block.InstanceXform);
                    ObjectsBeforeTransform.Add(block);
                }
            }

            // Any transform that is not rigid, such as a scale or shear, flags the pass so that
            // CheckScaleTransform undoes it.
            if (e.Transform.RigidType == Rhino.Geometry.TransformRigidType.NotRigid) {
                ScaleOperation = true;
            }
        }

        /// <summary>
        /// The serial and command name captured at the end of recording feed the rebuild in
        /// CheckBlocksWithAnchoredParams.
        /// </summary>
        private void Command_UndoRedo(object sender, UndoRedoEventArgs e) {

            if (e.IsEndRecording) {
                lastUndoRecord = e.UndoSerialNumber;
                lastUndoRecordName = Command.LookupCommandName(e.CommandId, true);
            }
            // while dealing with redo, blocks with anchored or no changes to them will need to have global parameter values adjusted as well
            if (e.IsBeginRedo) {

                // If a redo starts while anchored blocks are still pending, nothing is flagged and
                // those blocks are processed normally.
                if (BlocksWithAnchoredParams.Count == 0) {
                    noNewObjectsBeforeRedo = true;
                    return;
                }
            }
            else if (e.IsEndRedo && noNewObjectsBeforeRedo) {
                // Drops anything queued during the redo and tells the next CheckNewAddedObjects
                // not to queue re-added blocks for another rebuild.
                BlocksWithAnchoredParams.Clear();
                skipAnchoredBlocks = true;
                noNewObjectsBeforeRedo = false;
            }
        }

        /// <summary>
        /// Transform observing resumes only once opening is complete, so objects created by the
        /// open itself are not treated as transforms.
        /// </summary>
        private void RhinoDoc_EndOpenDocument(object sender, DocumentOpenEventArgs e) {
            RegisterTransformObservingEvents(false);
        }

        private void RhinoDoc_UndeleteRhinoObject(object sender, RhinoObjectEventArgs e) {

            undeletedObjectID = e.ObjectId;

            if (e.TheObject is InstanceObject block) {

                // A delete followed by an undelete of the same id in one idle cycle is handled as
                // a transform, with the transform the block had when deleted as its previous
                // transform.
                if (deletedObjectID == undeletedObjectID) {
                    TransformedBlockIds.Add(block.Id);
                    PreviousTransforms.Add(deletedObjectXform);
                }

                // Undeleted blocks go through the same path as added ones.
                NewAddedBlocks.Add(block);
            }
        }

        /// <summary>
        /// Only blocks are queued, but every deleted id is remembered so
        /// RhinoDoc_UndeleteRhinoObject can pair it.
        /// </summary>
        private void RhinoDoc_DeleteRhinoObject(object sender, RhinoObjectEventArgs e) {
            deletedObjectID = e.ObjectId;
            if (e.TheObject is InstanceObject block) {
                deletedObjectXform = block.InstanceXform;
                DeletedObjects.Add(block);
            }
        }

        private void RhinoDoc_AddRhinoObject(object sender, RhinoObjectEventArgs e) {
            if (e.TheObject is InstanceObject block) {
                NewAddedBlocks.Add(block);
            }
        }
        /// <summary>
        /// Only non-block objects are kept here; blocks arrive through RhinoDoc_AddRhinoObject.
        /// </summary>
        private void RhinoDoc_AddRhinoObject_ForTransform(object sender, RhinoObjectEventArgs e) {

            addedObjectID = e.ObjectId;

            if (!(e.TheObject is InstanceObject)) {
                NewAddedObjects.Add(e.TheObject);
            }
        }

        private void RhinoDoc_BeginOpenDocument(object sender, DocumentOpenEventArgs e) {
            // A merge keeps the current entries. A plain open empties the table and stops
            // transform observing until EndOpenDocument.
            if (!e.Merge) {
                apeDocumentObjects.Clear();
                RegisterTransformObservingEvents(true);
            }
        }

        /// <summary>
        /// Order matters. Adds are read first so ReplacedObjects is filled before
        /// CheckDeletedObjects runs, and CheckScaleTransform runs before CheckTransformedObjects so
        /// an undone scale leaves no transform queued.
        /// </summary>
        private void RhinoApp_Idle(object sender, System.EventArgs e) {

            CheckNewAddedObjects();
            CheckBlocksWithAnchoredParams();
            CheckUndeletedObjects();
            CheckDeletedObjects();

            CheckScaleTransform();
            CheckTransformedObjects();

            if (!TransformEventsRegistered) {
                RegisterTransformObservingEvents(false);
            }

            addedObjectID = System.Guid.Empty;
            deletedObjectID = System.Guid.Empty;
            undeletedObjectID = System.Guid.Empty;
        }

        /// <summary>
        /// Locked and hidden blocks are included; Add ignores blocks whose definition
        /// ApeDefinitionTable does not know.
        /// </summary>
        private void Populate() {
            var filter = new ObjectEnumeratorSettings {
                NormalObjects = true,
                LockedObjects = true,
                HiddenObjects = true,
                ActiveObjects = true
            };

            foreach (var item in Instances.Doc.Objects.FindByFilter(filter)) {
                if (item is InstanceObject block) {
                    Add(block);
                }
            }
        }
        /// <summary>
        /// reads custom note (metadata) from the given block and converts it to an ApeDocObject
        /// </summary>
        private ApeDocObject ReadFromBlock(InstanceObject instanceObject) {

            // Returns null when the block's definition is not registered in ApeDefinitionTable.
            var apeElement = ApeDefinitionTable.GetFromIDefIndex(instanceObject.InstanceDefinition.Index);

            if (apeElement != null) {

                var newApeDocObject = new ApeDocObject(apeElement, instanceObject);

                ApeCommon.MetaData.ApeMetaDataTable apeMetaDataTable = MetaData.ApeMetaDataTable.ReadFrom(instanceObject);

                // Missing metadata does not stop the entry from being created: the gap is logged
                // and an empty table is used instead.
                if (apeMetaDataTable != null) {
                    newApeDocObject.MetaData = apeMetaDataTable;
                }
                else {

                    Serilog.Log.Warning($"Failed to load meta data when reading instanceObject {instanceObject}");
                    newApeDocObject.MetaData = new ApeCommon.MetaData.ApeMetaDataTable();
                }
                return newApeDocObject;
            }
            else {
                return null;
            }
        }


        private void UpdateMetadata() {
        }
        /// <summary>
        /// Blocks that ReadFromBlock cannot map are skipped silently.
        /// </summary>
        private void Add(InstanceObject block) {
            var apeDocObj = ReadFromBlock(block);
            if (apeDocObj != null) {
                Add(apeDocObj);
            }
        }
        /// <summary>
        /// Detaches the add, delete and undelete handlers so the replacement done by Transform
        /// below is not queued as a user edit; they are reattached at the end.
        /// </summary>
        private void scaleAsPerUnitSystem(List<ApeDocObject> apeDocObjects) {
            RhinoDoc.AddRhinoObject -= RhinoDoc_AddRhinoObject;
            RhinoDoc.DeleteRhinoObject -= RhinoDoc_DeleteRhinoObject;
            RhinoDoc.UndeleteRhinoObject -= RhinoDoc_UndeleteRhinoObject;

            foreach (var apeDocObject in apeDocObjects) {
                // Untracked entries are left alone, including the null entries that come from the
                // InstanceObject overload, and so are entries not flagged WronglyScaled.
                if (!Contains(apeDocObject) || !apeDocObject.WronglyScaled) {
                    continue;
                }
                var block = apeDocObject.GetBlock();

                var doc = block.Document;
                var id = block.Id;

                var scale = block.InstanceXform.GetUniformScaleFactor(block.Document.ModelAbsoluteTolerance);

                // A factor of -1 skips the block.
                if (scale == -1) continue;

                // The unit ratio is divided by the current scale, so the result carries exactly
                // the unit ratio. For example, element units in millimetres, model units in metres
                // and a current scale of 1 give 0.001 / 1 = 0.001.
                var rescaleFactor = RhinoMath.UnitScale(apeDocObject.Definition.ElementBase.ElementUnitSystem,
                    block.Document.ModelUnitSystem) / scale;
                var translationXform =
                    Rhino.Geometry.Transform.Translation(
                        new Rhino.Geometry.Point3d(block.InsertionPoint.X,
                            block.InsertionPoint.Y,
                            block.InsertionPoint.Z) * rescaleFactor - block.InsertionPoint);
                var scalingXform = Rhino.Geometry.Transform.Scale(block.InsertionPoint, rescaleFactor);

                // Scaling about the insertion point P by f and then translating by f·P − P maps
                // any point x to f·x, so the block is scaled by f about the world origin. With P =
                // (1000, 0, 0) and f = 0.001, P ends at (1, 0, 0).
                var result = block.Document.Objects.Transform(block.Id, translationXform * scalingXform, true);
                var newBlock = doc.Objects.FindId(result) as InstanceObject;
                // The old entry is replaced by one read from the object that Transform returned.
                if (newBlock != null) {
                    Remove(apeDocObject);
                    Add(newBlock);
                }              

            }
            Soltavex.Ape.RhinoUtils.Utilities.Selection.Reselect(Instances.Doc);

            RhinoDoc.AddRhinoObject += RhinoDoc_AddRhinoObject;
            RhinoDoc.DeleteRhinoObject += RhinoDoc_DeleteRhinoObject;
            RhinoDoc.UndeleteRhinoObject += RhinoDoc_UndeleteRhinoObject;
        }

        /// <summary>
        /// Entries equal to an existing one are ignored, and ObjectAdded is raised only when an
        /// entry is actually added.
        /// </summary>
        private static void Add(ApeDocObject apeDocObject) {
            if (!Contains(apeDocObject)) {       
                Instance.apeDocumentObjects.Add(apeDocObject);
                if (ObjectAdded != null) {
                    ObjectAdded(Instance, new ApeDocObjectAddEvent(apeDocObject));
                }
               
            }
        }

        private static bool Remove(ApeDocObject apeDocObject) {
            return Instance.apeDocumentObjects.Remove(apeDocObject);
        }
        /// <summary>
        /// Uses List.Contains, so ApeDocObject equality decides what counts as a match.
        /// </summary>
        public static bool Contains(ApeDocObject apeDocumentObject) {
            return Instance.apeDocumentObjects.Contains(apeDocumentObject);
        }

        /// <summary>
        /// Linear scan that returns a new list, which is empty when no entry uses that definition
        /// index.
        /// </summary>
        public static List<ApeDocObject> GetFromDefinitionIndex(int i) {
            return Instance.apeDocumentObjects.Where(x => x.DefinitionIndex == i).ToList();
        }
        public static void Initialize() {
            Instance._Initialize();
        }
        /// <summary>
        /// Returns the first entry with that block id, or null.
        /// </summary>
        public static ApeDocObject GetFromBlockId(System.Guid blockID) {
            return Instance.apeDocumentObjects.Where(x => x.BlockId == blockID).FirstOrDefault();
        }
        public static void ScaleAsPerUnitSystem(ApeDocObject apeDocObject, RhinoDoc doc) {
            Instance.scaleAsPerUnitSystem(new List<ApeDocObject> { apeDocObject });
        }
        public static void ScaleAsPerUnitSystem(List<ApeDocObject> apeDocObjects, RhinoDoc doc) {
            Instance.scaleAsPerUnitSystem(apeDocObjects);
        }
        /// <summary>
        /// Untracked blocks are ignored.
        /// </summary>
        public static void ScaleAsPerUnitSystem(InstanceObject block) {
            var apeObject = GetFromBlockId(block.Id);
            if (apeObject != null) {
                ScaleAsPerUnitSystem(apeObject, block.Document);
            }
        }
        /// <summary>
        /// Untracked blocks map to null, and scaleAsPerUnitSystem then skips them.
        /// </summary>
        public static void ScaleAsPerUnitSystem(List<InstanceObject> blocks) {
            var apeObjects = blocks.Select(x => GetFromBlockId(x.Id)).ToList();
            Instance.scaleAsPerUnitSystem(apeObjects);
        }
        #region private methods
        /// <summary>
        /// Turns each queued, still-alive block into an entry. An entry that already exists is
        /// replaced and its id noted in ReplacedObjects, and blocks with global inputs are queued
        /// for CheckBlocksWithAnchoredParams unless a redo asked to skip them.
        /// </summary>
        private void CheckNewAddedObjects() {
            if (NewAddedBlocks.Count > 0) {

                for (var i = 0; i < NewAddedBlocks.Count; i++) {
                    if (!NewAddedBlocks[i].Disposed) {
                        var newAddedObject = ReadFromBlock(NewAddedBlocks[i]);
                        if (newAddedObject != null) {
                            IUIAdapter adapter = null;
                            // MatchState is called with the entry's UIAdapter before the old entry
                            // is removed. The id is recorded so the delete event for the same
                            // block does not remove the new entry.
                            if (Contains(newAddedObject)) {
                                adapter = newAddedObject.UIAdapter;
                                newAddedObject.MatchState(adapter);
                                Remove(newAddedObject);
                                ReplacedObjects.Add(newAddedObject.BlockId);
                            }
                            Add(newAddedObject);
                            if (newAddedObject.Definition.ElementBase.HasGlobalInputs() && !skipAnchoredBlocks) {
                                BlocksWithAnchoredParams.Add(NewAddedBlocks[i]);
                                continue;
                            }
                        }
                    }
                }
                NewAddedBlocks.Clear();
            }
            // Both flags are reset on every pass, so skipAnchoredBlocks affects only the pass
            // right after the redo.
            if (!checkForGlobal) {
                checkForGlobal = true;
            }
            if (skipAnchoredBlocks) {
                skipAnchoredBlocks = false;
            }

            // Empties the transform-time list before CheckBlocksWithAnchoredParams refills it with
            // its own blocks.
            NewAddedObjects.Clear();
        }

        /// <summary>
        /// Rebuilds the definitions of newly added blocks with global inputs that sit away from
        /// their base plane, and replaces the command's undo record with one that covers the
        /// rebuild.
        /// </summary>
        private void CheckBlocksWithAnchoredParams() {

            if (BlocksWithAnchoredParams.Count > 0) {

                // see if the blocks are moved before they are updated because of the global variables
                for (int i = BlocksWithAnchoredParams.Count - 1; i >= 0; i--) {
                    // Walks backwards so RemoveAt does not skip entries. Blocks also found in
                    // TransformedBlockIds are left to CheckTransformedObjects.
                    var block = BlocksWithAnchoredParams[i];
                    if (block.Disposed || TransformedBlockIds.Contains(block.Id)) {
                        BlocksWithAnchoredParams.RemoveAt(i);
                        continue;
                    }
                    // The block's placement is WorldXY moved by its instance transform; a block
                    // whose plane equals BaseBlockPlane needs no rebuild.
                    var basePlane = Rhino.Geometry.Plane.WorldXY;
                    basePlane.Transform(block.InstanceXform);
                    var blockElement = ApeDefinitionTable.GetFromIDefIndex(block.InstanceDefinition.Index);
                    if (blockElement == null ||
                        !blockElement.ElementBase.HasGlobalInputs() ||
                        basePlane == blockElement.ElementBase.BaseBlockPlane ||
                        !blockElement.ElementBase.Loaded) {
                        // Blocks that need no rebuild are still deleted and undeleted below, so
                        // that their re-adding falls inside the new undo record.
                        BlocksWithAnchoredParams.RemoveAt(i);
                        NewAddedObjects.Add(block);
                    }
                }
                // With nothing left to rebuild, the command's own undo record stays as it is.
                if (BlocksWithAnchoredParams.Count == 0) {
                    NewAddedObjects.Clear();
                    checkForGlobal = false;
                    return;
                }

                // Removes undo records from the last command's serial onward, since the record
                // begun below stands in for them.
                Instances.Doc.ClearUndoRecords(lastUndoRecord, true);

                // Handlers are detached so the deletes, replacements and undeletes below are not
                // queued again; they are reattached after the record ends.
                RhinoDoc.AddRhinoObject -= RhinoDoc_AddRhinoObject;
                RhinoDoc.DeleteRhinoObject -= RhinoDoc_DeleteRhinoObject;
                RhinoDoc.UndeleteRhinoObject -= RhinoDoc_UndeleteRhinoObject;
                RhinoDoc.BeforeTransformObjects -= RhinoDoc_BeforeTransformObjects;

                foreach (var item in BlocksWithAnchoredParams) {
                    Instances.Doc.Objects.Delete(item);
                }

                foreach (var item in NewAddedObjects) {
                    if (!item.Disposed) {
                        Instances.Doc.Objects.Delete(item);
                    }

                }

                // Falls back to a fixed name when no command name was captured.
                string undoRecordName = string.IsNullOrWhiteSpace(lastUndoRecordName) ? "ApeElementAdd" : lastUndoRecordName;


                var undoSerial = Instances.Doc.BeginUndoRecord(undoRecordName);

                for (int i = 0; i < BlocksWithAnchoredParams.Count; i++) {
                    var item = BlocksWithAnchoredParams[i];


                    var newBlockXform = item.InstanceXform;
                    var apeElement = ApeDefinitionTable.GetFromIDefIndex(item.InstanceDefinition.Index);

                    var baseToNewBlockInverseXform = newBlockXform;
                    // The inverse of the instance transform maps world points into the block's
                    // local frame, and PlaneToPlane then maps WorldXY onto BaseBlockPlane; it
                    // applies second because Rhino transforms compose right to left. For example,
                    // with a block translated by (10, 0, 0) and BaseBlockPlane equal to WorldXY, a
                    // global input at (10, 5, 0) becomes (0, 5, 0).
                    baseToNewBlockInverseXform.TryGetInverse(out var newBlockToBaseInverseXform);

                    var newElementbase = apeElement.ElementBase.Copy();
                    newElementbase.TransformGlobalInputs(Rhino.Geometry.Transform.PlaneToPlane(Rhino.Geometry.Plane.WorldXY, newElementbase.BaseBlockPlane) * newBlockToBaseInverseXform);

                    // When ReplaceDefinition returns Guid.Empty, the old entry stays in the table.
                    var newBlock = ElementBase.ReplaceDefinition(Instances.Doc, item, newElementbase, false);
                    if (newBlock != System.Guid.Empty) {
                        var newApeObject = Instances.Doc.Objects.FindId(newBlock) as InstanceObject;
                        // The new definition is registered first, because ReadFromBlock only maps
                        // blocks whose definition ApeDefinitionTable knows.
                        ApeDefinitionTable.Instance.Add(newApeObject.InstanceDefinition);
                        var updatedApeObj = ReadFromBlock(newApeObject);
                        var oldApeObj = GetFromBlockId(item.Id);
                        // UI state is carried over from the old entry before it is swapped out.
                        updatedApeObj.MatchState(oldApeObj.UIAdapter);
                        Remove(oldApeObj);
                        Add(updatedApeObj);

                    }
                }

                foreach (var item in NewAddedObjects) {
                    Instances.Doc.Objects.Undelete(item);
                }
                Instances.Doc.EndUndoRecord(undoSerial);


                RhinoDoc.AddRhinoObject += RhinoDoc_AddRhinoObject;
                RhinoDoc.DeleteRhinoObject += RhinoDoc_DeleteRhinoObject;
                RhinoDoc.UndeleteRhinoObject += RhinoDoc_UndeleteRhinoObject;
                RhinoDoc.BeforeTransformObjects += RhinoDoc_BeforeTransformObjects;

                Instances.Doc.Views.Redraw();

                // Both queues are emptied whether or not each replacement succeeded.
                BlocksWithAnchoredParams.Clear();
                NewAddedObjects.Clear();
            }
        }
        [System.Obsolete]
        private void CheckForGlobal() {
            try {
                for (int i = BlocksWithAnchoredParams.Count - 1; i >= 0; i--) {
                    var block = BlocksWithAnchoredParams[i];
                    if (block.Disposed) {
                        BlocksWithAnchoredParams.RemoveAt(i);
                        continue;
                    }
                    var blockXform = block.InstanceXform;
                    var basePlane = Rhino.Geometry.Plane.WorldXY;
                    basePlane.Transform(blockXform);
                    var apeElement = ApeDefinitionTable.GetFromIDefIndex(block.InstanceDefinition.Index);
                    if (apeElement == null) {
                        BlocksWithAnchoredParams.RemoveAt(i);
                        NewAddedObjects.Add(block);
                        continue;
                    }

                    if (!apeElement.ElementBase.HasGlobalInputs()) {

                        BlocksWithAnchoredParams.RemoveAt(i);
                        NewAddedObjects.Add(block);
                        continue;
                    }
                    if (basePlane == apeElement.ElementBase.BaseBlockPlane) {
                        BlocksWithAnchoredParams.RemoveAt(i);
                        NewAddedObjects.Add(block);
                    }
                    else if (!apeElement.ElementBase.Loaded) {
                        BlocksWithAnchoredParams.RemoveAt(i);
                        NewAddedObjects.Add(block);
                        continue;
                    }
                }

                if (BlocksWithAnchoredParams.Count == 0) {
                    NewAddedObjects.Clear();
                    checkForGlobal = false;
                    return;
                }


                RhinoDoc.AddRhinoObject -= RhinoDoc_AddRhinoObject_ForTransform;

                Instances.Doc.ClearUndoRecords(lastUndoRecord, true);

                foreach (var item in BlocksWithAnchoredParams) {
                    Instances.Doc.Objects.Delete(item);
                }

                foreach (var item in NewAddedObjects) {
                    if (!item.Disposed) {

                        Instances.Doc.Objects.Delete(item);
                    }

                }

                string undoRecordName = string.IsNullOrWhiteSpace(lastUndoRecordName) ? "ApeElementAdd" : lastUndoRecordName;
                var undoSerial = Instances.Doc.BeginUndoRecord(undoRecordName);

                for (int i = 0; i < BlocksWithAnchoredParams.Count; i++) {

                    var item = BlocksWithAnchoredParams[i];


                    var newBlockXform = item.InstanceXform;
                    var apeElement = ApeDefinitionTable.GetFromIDefIndex(item.InstanceDefinition.Index);

                    var baseToNewBlockInverseXform = newBlockXform;
                    baseToNewBlockInverseXform.TryGetInverse(out var newBlockToBaseInverseXform);

                    var newElementbase = apeElement.ElementBase.Copy();
                    newElementbase.TransformGlobalInputs(Rhino.Geometry.Transform.PlaneToPlane(Rhino.Geometry.Plane.WorldXY, newElementbase.BaseBlockPlane) * newBlockToBaseInverseXform);

                    ElementBase.ReplaceDefinition(Instances.Doc, item, newElementbase, false);


                }

                foreach (var item in NewAddedObjects) {
                    Instances.Doc.Objects.Undelete(item);
                }
                Instances.Doc.EndUndoRecord(undoSerial);


                RhinoDoc.AddRhinoObject += RhinoDoc_AddRhinoObject_ForTransform;
                Instances.Doc.Views.Redraw();

                return;
            }
            catch {

                return;
            }
            finally {
                BlocksWithAnchoredParams.Clear();
                NewAddedObjects.Clear();
                checkForGlobal = false;
            }
        }
        /// <summary>
        /// Removes entries for deleted blocks, skipping ids re-added in the same pass; a null from
        /// ReadFromBlock matches no entry. Both lists are cleared together, so ReplacedObjects
        /// lasts only one pass.
        /// </summary>
        private void CheckDeletedObjects() {
            if (DeletedObjects.Count > 0) {
                foreach (var item in DeletedObjects) {
                    if (!item.Disposed) {
                        if (ReplacedObjects.Contains(item.Id)) {
                            continue;
                        }
                        var apeObject = ReadFromBlock(item);
                        if (Contains(apeObject)) {
                            Remove(apeObject);
                        }
                    }
                }
                DeletedObjects.Clear();
                ReplacedObjects.Clear();
            }
        }
        /// <summary>
        /// Applies the same replace-or-add handling as CheckNewAddedObjects, but without queuing
        /// blocks that have global inputs.
        /// </summary>
        private void CheckUndeletedObjects() {
            if (UndeletedObjects.Count > 0) {

                foreach (var item in UndeletedObjects) {
                    if (item.Disposed) {
                        continue;
                    }

                    IUIAdapter adapter = null;
                    var apeObject = ReadFromBlock(item);

                    if (apeObject != null) {
                        if (Contains(apeObject)) {
                            adapter = apeObject.UIAdapter;
                            apeObject.MatchState(adapter);
                            Remove(apeObject);
                            ReplacedObjects.Add(apeObject.BlockId);
                        }
                        Add(apeObject);
                    }
                }
                UndeletedObjects.Clear();
            }
        }
        /// <summary>
        /// If a non-rigid transform touched any recognised block, the whole command is undone, its
        /// redo records are dropped so it cannot be redone, and the selection is cleared. One match
        /// is enough, hence the break.
        /// </summary>
        private void CheckScaleTransform() {
            if (ScaleOperation) {

                foreach (var item in TransformedBlockIds) {
                    var transformedObject = Instances.Doc.Objects.FindId(item) as InstanceObject;
                    if (transformedObject != null && !transformedObject.Disposed) {
                        if (ApeDefinitionTable.GetFromIDefIndex(transformedObject.InstanceDefinition.Index) != null) {
                            Instances.Doc.Undo();

                            // Closes an undo record left open after Undo, when one is active and
                            // its serial is nonzero.
                            uint recordId = Instances.Doc.CurrentUndoRecordSerialNumber;
                            if (Instances.Doc.UndoActive && recordId != 0) {
                                Instances.Doc.EndUndoRecord(recordId);
                            }
                            Instances.Doc.ClearRedoRecords();
                            ScaleOperation = false;


                            Rhino.RhinoApp.WriteLine("Cannot scale 'Adaptive Parts Enviroment' blocks");
                            Instances.Doc.Objects.UnselectAll();
                            break;
                        }
                    }
                }

                // Clearing the transform queues here leaves CheckTransformedObjects nothing to
                // process for the undone command.
                TransformedBlockIds.Clear();
                PreviousTransforms.Clear();
                ObjectsBeforeTransform.Clear();


            }
            // Reset on every pass, including when no recognised block was scaled.
            ScaleOperation = false;
        }

        /// <summary>
        /// For each moved block whose definition has loaded global inputs, maps those inputs into
        /// the block's frame and updates the definition.
        /// </summary>
        private void CheckTransformedObjects() {
            if (TransformedBlockIds.Count > 0) {

                for (int i = 0; i < TransformedBlockIds.Count; i++) {
                    var transformedObject = Instances.Doc.Objects.FindId(TransformedBlockIds[i]) as InstanceObject;

                    if (transformedObject != null && !transformedObject.Disposed) {

                        var transformedObjectXform = transformedObject.InstanceXform;

                        var apeElement = ApeDefinitionTable.GetFromIDefIndex(transformedObject.InstanceDefinition.Index);
                        if (apeElement != null) {

                            Rhino.Geometry.Transform reflectRotateMove;
                            // Maps world points back into the block's local frame, composed with
                            // PlaneToPlane exactly as in CheckBlocksWithAnchoredParams.
                            transformedObjectXform.TryGetInverse(out reflectRotateMove);

                            if (apeElement.ElementBase.HasGlobalInputs()) {
                                if (apeElement.ElementBase.Loaded) {
                                    var newElementBase = apeElement.ElementBase.Copy();
                                    newElementBase.TransformGlobalInputs(Rhino.Geometry.Transform.PlaneToPlane(Rhino.Geometry.Plane.WorldXY, newElementBase.BaseBlockPlane) * reflectRotateMove);

                                    var apeDocObject = GetFromBlockId(transformedObject.Id);
                                    // Editing a shared definition would change every other
                                    // instance, so this block gets a replacement definition and a
                                    // new entry. An unshared definition is modified in place, and
                                    // its entry stays with its adapter refreshed.
                                    if (transformedObject.InstanceDefinition.HasMoreThanOneReference()) {

                                        var newBlock = ElementBase.ReplaceDefinition(Instances.Doc, transformedObject, newElementBase, false);
                                        var newApeObject = Instances.Doc.Objects.FindId(newBlock) as InstanceObject;
                                        if (newApeObject != null) {
                                            var newApeDocObject = ReadFromBlock(newApeObject);
                                            if (newApeDocObject != null) {
                                                Add(newApeDocObject);

                                            }
                                            if (apeDocObject != null) {
                                                Remove(apeDocObject);
                                            }

                                        }
                                    }
                                    else {
                                        ApeDefinitionTable.ModifyExisting(newElementBase, apeElement.ElementBase, transformedObject, 0, false, false);
                                        if (apeDocObject != null) {
                                            apeDocObject.RefreshAdapter();
                                        }

                                    }
                                }
                            }

                        }
                    }
                }
                Instances.Doc.Views.Redraw();
            }
            // Cleared on every pass, so each transform is handled at most once.
            TransformedBlockIds.Clear();
            PreviousTransforms.Clear();
            ObjectsBeforeTransform.Clear();
        }
        #endregion
        #endregion
    }
}
