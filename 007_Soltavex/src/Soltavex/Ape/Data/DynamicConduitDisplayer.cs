using ApeCommon.Adapters;
using ApeCommon.Data;
using ApeCommon.Data.Tables;
using ApeCommon.Elements;
using Soltavex.Ape.RhinoUtils.Extensions;
using Soltavex.Ape.RhinoUtils.Utilities;
using Rhino;
using Rhino.Display;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Runtime;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Soltavex.Ape.Data
{
    /// <summary>
    /// Holds the state of one live block edit at a time: the adapter, the displayed element and a
    /// copy from before the edit.
    /// </summary>
    internal static class DynamicConduitDisplayer
    {
        /// <summary>
        /// current displayed element
        /// </summary>
        public static ElementBase CurrentDisplayedElement { get; private set; }

        /// <summary>
        /// Current Adapter
        /// </summary>
        public static IUIAdapter Adapter { get; private set; }

        /// <summary>
        /// whether the current adapter can cause changes to geometry
        /// </summary>
        private static bool NeedsRegeneration { get; set; }

        /// <summary>
        /// unedited element
        /// </summary>
        private static ElementBase old { get; set; }

        /// <summary>
        /// updates dynamic conduit with geometry from elementBase
        /// </summary>
        /// <param name="adapter">ApeUI Adapter containing IWrapable. elementbase required type</param>
        public static void Display(IUIAdapter adapter)
        {
            // Only IRhinoUIAdapter instances are previewed; other adapters are stored but not
            // shown.
            ElementBase element = adapter.WrappedObject as ElementBase;

            Adapter = adapter;

            if (adapter is IRhinoUIAdapter rhinoAdapter)
            {
                //Check if clicked Element is currently displayed
                if (CurrentDisplayedElement == null || CurrentDisplayedElement.Id != element.Id)
                {
                    old = null;

                    //Get definition from element
                    var bdef = ApeDefinitionTable.GetFromGeometryID(element.Id);

                    //Set Current Element
                    if (!rhinoAdapter.ReferencedObject.Disposed)
                    {
                        // Shows the real block as wireframe so the shaded preview stands out;
                        // ClearAndUpdate removes this override.
                        RhinoObject refObj = rhinoAdapter.ReferencedObject as RhinoObject;
                        refObj.Attributes.SetDisplayModeOverride(DisplayModeDescription.GetDisplayMode(DisplayModeDescription.WireframeId));
                        refObj.CommitChanges();
                        refObj.Highlight(false);
                    }
                }

                // The snapshot is taken only on the first Display call for an element, so it
                // holds the state before any edit.
                if (old == null)
                {
                    old = adapter.CopyWrappedObject() as ElementBase;
                }

                //check if adapter can cause any change to geometry
                NeedsRegeneration = adapter.NeedsRegeneration();

                //Update geometry information
                adapter.Update();

                //set current element
                CurrentDisplayedElement = adapter.WrappedObject as ElementBase;

                //Get localised geometry in the element
                CurrentDisplayedElement.GetGeometryForBlock(SoltavexApePlugIn.Doc, out List<GeometryBase> geometries, out List<ObjectAttributes> attributes);

                //Duplicate geometries
                List<GeometryBase> displayedGeometries = geometries.Select(x => x.Duplicate()).ToList();

                //Unlocalise the geometries
                displayedGeometries.ForEach(x => x.Transform(rhinoAdapter.ReferencedObject.InstanceXform));

                //Update Geometry for display
                ApeDisplayConduit.ReplaceGeometry(displayedGeometries, attributes);

                // The conduit is switched on here because Clear leaves it disabled.
                if (!ApeDisplayConduit.Instance.Enabled)
                    ApeDisplayConduit.Instance.Enabled = true;

            }
        }

        /// <summary>
        /// clears display
        /// finalises edit
        /// saves element
        /// </summary>
        public static void ClearAndUpdate()
        {
            //select block on idle
            Guid blockID = Guid.Empty;
            // Reselecting is deferred to idle, after the definition has been rebuilt, and the
            // handler unsubscribes itself after one run.
            RhinoApp.Idle += RhinoApp_Idle;
            void RhinoApp_Idle(object sender, EventArgs e)
            {
                // A reselect is needed only when the adapter could change geometry and a block was
                // actually handled.
                if (NeedsRegeneration && blockID != Guid.Empty)
                {
                    try
                    {
                        Selection.Reselect(SoltavexApePlugIn.Doc);
                    }
                    catch { }
                }

                NeedsRegeneration = false;
                RhinoApp.Idle -= RhinoApp_Idle;
            }



            // Every exit path below resets the state and clears the preview.
            if (Adapter is IRhinoUIAdapter rhinoAdapter)
            {
                SoltavexApePlugIn.Doc.Objects.Show(rhinoAdapter.ReferencedObject.Id, true);
                SoltavexApePlugIn.Doc.Objects.Select(rhinoAdapter.ReferencedObject.Id, true);

                blockID = rhinoAdapter.ReferencedObject.Id;

                //Remove Display Mode customisation
                rhinoAdapter.ReferencedObject.Attributes.RemoveDisplayModeOverride();
                rhinoAdapter.ReferencedObject.CommitChanges();

                // Both the definition modify and the end of the undo record fall within one undo
                // record, so the edit is undone as a single step.
                var containsProxy = rhinoAdapter.ReferencedObject.InstanceDefinition.HasMoreThanOneReference();
                uint sn = SoltavexApePlugIn.Doc.BeginUndoRecord("Ape Block Modify");
                try
                {
                    var definition = ApeDefinitionTable.GetFromGeometryID((Adapter.WrappedObject as ElementBase).Id);
                    //If Element is Modified Update the geometry
                    ApeDefinitionTable.Modify
                       (
                       newState: Adapter.WrappedObject as ElementBase,
                       oldState: old,
                       referenceObject: rhinoAdapter.ReferencedObject,
                       updateDefinition: rhinoAdapter.UpdateAllInstances
                       );

                }
                catch (Exception ex)
                {
                    //Log Errors
                    Serilog.Log.Error(ex, "Update from Dynamic Conduit:" + ex.Message);
                }
                finally
                {
                    //Commit Changes
                    SoltavexApePlugIn.Doc.EndUndoRecord(sn);
                }
            }

            //Clear after disabling adapter
            Adapter = null;
            // The old snapshot is cleared here, so the next Display takes a fresh copy.
            CurrentDisplayedElement = null;
            old = null;
            ApeDisplayConduit.Clear();
        }
    }
}
