/*
 * Runs an interactive edit session on a copy of an element that sits in the document as a block
 * instance, leaving the original untouched until changes are applied. StartEdit shows the element
 * block in wireframe, moves every cutter feature out of the copy into its own cutter block in the
 * document, shows a translucent gray preview of the copy's geometry and opens the edit form.
 * Instance objects added to the document during the session are recorded. ProcessChanges folds any
 * that resolve to cutter proxies back into the copy, in the element block's local space, and
 * ApplyChanges then writes the copy over the original. Dispose restores the block's display and
 * clears undo and redo records made since the editor was built.
 */
using ApeCommon.Data.Tables;
using ApeCommon.Elements;
using ApeCommon.Elements.Features;
using ApeCommon.Elements.Features.ProxyFeatures;
using Soltavex.Ape.Display;
using Soltavex.Ape.RhinoUtils.Extensions;
using Soltavex.Ape.RhinoUtils.Utilities;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Soltavex.Ape.EditMode
{
    public class ApeElementEditor : LockForEdit
    {
        internal ElementBase OriginalElement_ForEdit { get; private set; }

        internal ElementBase CopyOfElement_ForEdit { get; private set; }

        internal InstanceObject ElementBlock { get; private set; }

        private BrepDisplay BrepConduit { get; set; }

        private List<Cutter> Cutters { get; set; }

        private uint NextUndoRecordSerial { get; set; }

        private bool UpdateAllInstances { get; set; }

        private EditFormEto EditForm { get; set; }

        /// <summary>
        /// IDs of instance objects added to the document during the session, covering both the
        /// cutter blocks placed by AddCuttersToDocument and ones the user adds; ProcessChanges
        /// empties the list.
        /// </summary>
        private List<Guid> AddedBlockObjects { get; set; } = new List<Guid>();

        public ApeElementEditor(ElementBase elementToEdit, InstanceObject elementBlock, RhinoDoc doc, bool updateAllInstances) : base(doc)
        {
            OriginalElement_ForEdit = elementToEdit;
            // Edits go to this copy; the original is only passed to the definition table in
            // ApplyChanges.
            CopyOfElement_ForEdit = OriginalElement_ForEdit.Copy();
            ElementBlock = elementBlock;
            // The serial is taken before any edit, so ClearUndoRedoRecords drops only records
            // created during this session.
            NextUndoRecordSerial = doc.NextUndoRecordSerialNumber;
            // Must run before AddCuttersToDocument, which removes these cutters from the copy.
            SetInitialCutters();
            RegisterEvents();
            UpdateAllInstances = updateAllInstances;
        }

        private void SetInitialCutters()
        {
            Cutters = CopyOfElement_ForEdit.Features.OfType<Cutter>().ToList();
        }

        private void RegisterEvents()
        {
            RhinoDoc.AddRhinoObject += RhinoDoc_AddRhinoObject;
        }

        private void RhinoDoc_AddRhinoObject(object sender, RhinoObjectEventArgs e)
        {
            // Only block instances are kept, and each ID only once.
            if (e.TheObject is InstanceObject && !AddedBlockObjects.Contains(e.ObjectId))
            {
                AddedBlockObjects.Add(e.ObjectId);
            }
        }

        private void DeregisterEvents()
        {
            RhinoDoc.AddRhinoObject -= RhinoDoc_AddRhinoObject;
        }

        private void ClearUndoRedoRecords()
        {
            ApeDefinitionTable.ClearUndoStack(NextUndoRecordSerial);
            ApeDefinitionTable.ClearRedoStack();
        }

        internal void ProcessChanges()
        {
            foreach (Guid blockId in AddedBlockObjects)
            {
                // Null unless the added block is a registered Ape object whose element is a cutter
                // proxy, so ordinary blocks are skipped.
                CutterProxy cutter = GetCutterFromBlockID(blockId);
                if (cutter != null)
                {
                    InstanceObject block = GetBlockFromID(blockId);
                    if (block != null)
                    {
                        Transform blockTransform = block.InstanceXform;
                        cutter = cutter.Copy() as CutterProxy;
                        CopyOfElement_ForEdit.AddFeature(cutter);
                        // Maps the cutter from world space into the element block's space: the
                        // cutter block's transform is applied first, then the inverse of the
                        // element block's. For example, with the element block moved by (10,0,0)
                        // and the cutter block at (12,0,0), the cutter ends up at (2,0,0) relative
                        // to the element.
                        cutter.Transform(ElementBlock.InstanceXform.GetInverse() * blockTransform);
                    }
                }
            }
            // Emptied so a later call doesn't add the same cutters again. The cutters put out by
            // AddCuttersToDocument come back as features here, including any moves the user made.
            AddedBlockObjects.Clear();
        }

        internal void ApplyChanges()
        {
            ApeDefinitionTable.Modify(CopyOfElement_ForEdit, OriginalElement_ForEdit, ElementBlock, UpdateAllInstances);
            Doc.Views.Redraw();
        }

        private CutterProxy GetCutterFromBlockID(Guid blockID)
        {
            return ApeObjectTable.GetFromBlockId(blockID)?.Definition?.ElementBase as CutterProxy;
        }

        private InstanceObject GetBlockFromID(Guid id)
        {
            return Doc.Objects.Find(id) as InstanceObject;
        }

        public void StartEdit()
        {
            HideElementBlock();
            Lock();
            AddCuttersToDocument();
            SetConduit();
            EditForm = new EditFormEto(this);
            EditForm.Owner = RhinoEtoApp.MainWindow;
            EditForm.Show();
        }

        private void HideElementBlock()
        {
            // The wireframe override shows the block only as outlines, so the shaded preview
            // conduit is what the user sees.
            ElementBlock.Attributes.SetDisplayModeOverride(DisplayModeDescription.GetDisplayMode(DisplayModeDescription.WireframeId));
            ElementBlock.CommitChanges();
        }

        private void ShowElementBlock()
        {
            ElementBlock.Attributes.RemoveDisplayModeOverride();
            ElementBlock.CommitChanges();
        }

        private void SetConduit()
        {
            List<GeometryBase> geometry = CopyOfElement_ForEdit.GetCurrentGeometry();
            // The preview is built only when the copy yields exactly one Brep; otherwise
            // BrepConduit stays null and RemoveConduit skips it.
            if (geometry.Count == 1)
            {
                Brep brep = geometry[0] as Brep;
                if (brep != null)
                {
                    // Duplicated so that placing it in world space with the block transform
                    // doesn't change the copy's own geometry.
                    Brep displayBrep = brep.DuplicateBrep();
                    displayBrep.Transform(ElementBlock.InstanceXform);
                    BrepConduit = new BrepDisplay(displayBrep, System.Drawing.Color.Gray, 0.5);
                    BrepConduit.Enabled = true;
                }
            }
        }

        private void RemoveConduit()
        {
            if (BrepConduit != null)
            {
                BrepConduit.Enabled = false;
            }
        }

        public void AddCuttersToDocument()
        {
            // Unhooked during the loop so the add handler doesn't also record these blocks; their
            // IDs are added directly instead.
            DeregisterEvents();
            foreach (Cutter cutter in Cutters)
            {
                CutterProxy cutterProxy = new CutterProxy(cutter);
                AddedBlockObjects.Add(cutterProxy.AddToDocument(Doc, ElementBlock.InstanceXform, Doc.CreateDefaultAttributes(), null));
                // The feature now lives as a document block and returns to the copy through
                // ProcessChanges.
                CopyOfElement_ForEdit.RemoveFeature(cutter);
            }
            RegisterEvents();
        }

        public override void Dispose()
        {
            DeregisterEvents();
            RemoveConduit();
            ShowElementBlock();
            base.Dispose();
            // Undo history is trimmed after base disposal, back to the serial captured in the
            // constructor.
            ClearUndoRedoRecords();
            Eto.Forms.Clipboard.Instance.SetString("", "");
            Doc.Views.Redraw();
        }

        ~ApeElementEditor()
        {
            DeregisterEvents();
        }
    }
}
