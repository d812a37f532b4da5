/*
 * Exposes a Grasshopper-backed element to the Rhino UI as control binders, one per element input,
 * and keeps their geometry in the frame of the block instance the element is placed through.
 * GetControls rebuilds the binder list from the element. AssignTransform then gives geometry
 * pickers the instance transform and base plane. Update writes values back and maps global inputs
 * out of the instance frame. A static StateChanged subscription rebuilds the controls when the
 * same element changes. RefreshAdapter swaps in a new element while keeping each control's
 * expanded state and pending edits.
 */
using ApeCommon.Adapters;
using ApeCommon.Elements;
using Soltavex.Ape.Core.Elements.Hopper;
using Soltavex.Ape.Core.Elements.Hopper.Analysis;
using Soltavex.Ape.Core.Elements.Hopper.Events;
using Soltavex.Ape.Core.Elements.Hopper.Inputs;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Security.Policy;
using System.Security.Principal;

namespace Soltavex.Ape.Core.Elements.UIAdapters
{
    public class GHElementAdapter : RhinoUIAdapter<GHElement>
    {
        /// <summary>
        /// Starts as identity, so an adapter with no referenced instance leaves values where they
        /// are.
        /// </summary>
        private Transform Transform { get; set; } = Transform.Identity;
        public Plane BasePlane { get; protected set; }
        public GHElementAdapter(GHElement gHElement, InstanceObject referencedObject) : base(gHElement)
        {
            ReferencedObject = referencedObject;
            this.BasePlane = gHElement.BaseBlockPlane;
            this.UnitSystem = gHElement.ElementUnitSystem;
            if (ReferencedObject is not null)
            {
                Transform = referencedObject.InstanceXform;
            }
            AssignTransform();
            SubscribeStateChanged(new WeakReference<GHElementAdapter>(this));
        }
        /// <summary>
        /// Static, so the local handler captures only the weak reference and never this; once the
        /// adapter is gone, the next raised event removes the handler.
        /// </summary>
        private static void SubscribeStateChanged(WeakReference<GHElementAdapter> weakAdapter)
        {
            // The static event holds only a weak reference, so a discarded adapter can be collected.
            void Handler(object sender, GHElementStateChangedEvent e)
            {
                if (weakAdapter.TryGetTarget(out GHElementAdapter adapter))
                {
                    adapter.OnStateChanged(sender, e);
                }
                else
                {
                    GHElement.StateChanged -= Handler;
                }
            }
            GHElement.StateChanged += Handler;
        }
        protected override bool SetUpdateAllInstances(bool value)
        {
            // Global inputs force every instance to update, whatever value the caller asked for.
            if(wrappedObject.HasGlobalInputs())
            {
                return true;
            }
            return value;
        }
        private void OnStateChanged(object sender, GHElementStateChangedEvent e)
        {
            // Every adapter listens to the same static event, so events from other elements are
            // filtered out by id.
            if (sender is GHElement element && element.Id == wrappedObject.Id)
            {
                GetControls();
                OnAdapterChanged(new EventArgs());
            }
        }
        protected override void GetControls()
        {
            // Loads the Grasshopper document on demand, so that the inputs and flags read below
            // reflect it.
            if (!wrappedObject.GrasshopperLoaded)
            {
                wrappedObject.LoadDocument();
            }
            controlBinders.Clear();
            if (wrappedObject.Loaded)
            {
                for (int i = 0; i < wrappedObject.Inputs.Count; i++)
                {
                    // The input index becomes the display order, so controls follow the element's
                    // input order.
                    var binder = GetControlBinder(wrappedObject.Inputs[i], i);
                    if (binder is not null)
                    {
                        controlBinders.Add(binder);
                    }
                }
                // Drop-downs with no items stay in the list and are only hidden, so the binder
                // count that RefreshAdapter compares against does not change.
                for (int i = controlBinders.Count - 1; i >= 0; i--)
                {
                    if (controlBinders[i] is DropDownListBinder dropDownListBinder && dropDownListBinder.ValueItems.Count == 0)
                    {
                        controlBinders[i].ShowControl = false;
                    }
                }
                if (wrappedObject.InvalidOutputGeometries)
                {
                    // The warning's display order is one less than the binder count, e.g. with
                    // three input binders it gets 2.
                    controlBinders.Add(new WarningMessageBinder("Warning","Warnings", "Current values have resulted in Invalid geometries. Please adjust values", controlBinders.Count - 1, ControlType.Label, this.WrappedObject, null, this));
                }
            }
            else if (wrappedObject.MissingPlugins || wrappedObject.UnverifiedScriptComponentsExist)
            {
                if (wrappedObject.UnverifiedScriptComponentsExist)
                {
                    // The list was just cleared, so this checkbox gets display order -1, and the
                    // first plugin label after it gets 0.
                    var warningControlBinder = new GHScriptAuthenticationBinder("Warning", "Warnings","Script components exist. Please authenticate to continue", false, controlBinders.Count - 1, ControlType.CheckBox, wrappedObject, null, this);
                    controlBinders.Add(warningControlBinder);
                }
                if (wrappedObject.MissingPlugins)
                {
                    for (int i = 0; i < wrappedObject.GHMissingPluginItems.Count; i++)
                    {
                        GHMissingPluginItem missingPluginInfo = wrappedObject.GHMissingPluginItems[i];
                        GHMissingPluginInfoBinder ghMissingPluginInfo = new GHMissingPluginInfoBinder("Missing Plugin", missingPluginInfo.PluginName, missingPluginInfo.AssemblyName, missingPluginInfo.VersionName, "Warnings", controlBinders.Count - 1, ControlType.Label, this.WrappedObject, null, this);
                        controlBinders.Add(ghMissingPluginInfo);
                    }
                }
            }
        }
        public void TrustScriptObjects()
        {
            // The flag is set before the rebuild so that the new controls reflect it.
            wrappedObject.TrustScriptObjects = true;
            GetControls();
        }
        private IControlBinder GetControlBinder(GHInputBase gHInputBase, int displayOrder)
        {
            return gHInputBase.GetControlBinder(displayOrder, this);
        }
        private void AssignTransform()
        {
            // Only geometry pickers are touched. Non-global ones are moved into the instance
            // frame, and the flag that TransformToPlane checks keeps a value from being moved
            // twice.
            for (int i = 0; i < ControlBinders.Count; i++)
            {
                var cBinder = ControlBinders[i] as IGeometryPicker;
                if (cBinder is not null)
                {
                    cBinder.LocalTransform = Transform;
                    cBinder.BasePlane = BasePlane;
                    if (!cBinder.IsGlobalParameter)
                    {
                        cBinder.TransformToPlane();
                    }
                }
            }
        }
        public override void Update()
        {
            base.Update();
            // In the product, RhinoCommon applies the right-hand transform first: the instance
            // transform is undone, then the result is mapped from world XY onto the element's base
            // block plane.
            Transform.TryGetInverse(out Transform inv);
            this.wrappedObject.TransformGlobalInputs(Transform.PlaneToPlane(Plane.WorldXY, this.wrappedObject.BaseBlockPlane) * inv);
        }
        public override bool NeedsRegeneration()
        {
            // Only parent binders with a pending change require the element to be regenerated;
            // pending edits on other binders do not.
            foreach (var binder in ControlBinders)
            {
                if (binder.NeedsUpdate && binder.IsParent)
                {
                    return true;
                }
            }
            return false;
        }
        public override object CopyWrappedObject()
        {
            return wrappedObject.Copy();
        }
        public override void RefreshAdapter(ElementBase elementBase, InstanceObject referenceObject)
        {
            if (elementBase is GHElement ghe)
            {
                wrappedObject = ghe;
                // The old binders are set aside so their state can be copied, by position, onto
                // the rebuilt ones.
                var current = new List<IControlBinder>(controlBinders);
                controlBinders = new List<IControlBinder>();
                GetControls();
                // State carries over only when the counts match and the geometry is valid; e.g.
                // one added input makes the counts differ, and all controls start fresh.
                if (current.Count == controlBinders.Count && !wrappedObject.InvalidOutputGeometries)
                {
                    for (int i = 0; i < controlBinders.Count; i++)
                    {
                        controlBinders[i].Expanded = current[i].Expanded;
                        if (current[i].NeedsUpdate)
                        {
                            // CopyValue also copies a geometry picker's TransformedToPlane flag,
                            // so the AssignTransform call below does not transform the copied
                            // value again.
                            controlBinders[i].NeedsUpdate = current[i].NeedsUpdate;
                            controlBinders[i].CopyValue(current[i]);
                        }
                    }
                }
                for (int i = controlBinders.Count - 1; i >= 0; i--)
                {
                    if (controlBinders[i] is DropDownListBinder dropDownListBinder && dropDownListBinder.ValueItems.Count == 0)
                    {
                        controlBinders[i].ShowControl = false;
                    }
                }
                this.ReferencedObject = referenceObject;
                this.BasePlane = ghe.BaseBlockPlane;
                this.UnitSystem = ghe.ElementUnitSystem;
                // Without a referenced instance, the previous transform stays in use.
                if (ReferencedObject is not null)
                {
                    Transform = referenceObject.InstanceXform;
                }
                AssignTransform();
            }
        }
    }
}
