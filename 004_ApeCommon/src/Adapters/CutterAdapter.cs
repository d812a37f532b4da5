/*
 * Adapts a CutterProxy for the UI, exposing a single control binder taken from the proxy together
 * with the block instance it refers to, the proxy's base plane and unit system. RefreshAdapter
 * swaps in a new proxy, rebuilds the controls, and when the control count is unchanged carries
 * each old binder's expanded state and pending edit over to the new binder at the same index.
 */
using ApeCommon.Elements;
using ApeCommon.Elements.Features.ProxyFeatures;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.UI;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ApeCommon.Adapters
{
    public class CutterAdapter : UIAdapter<CutterProxy>, IRhinoUIAdapter
    {
        public Plane BasePlane { get; protected set; }

        bool updateAllInstances;
        public bool UpdateAllInstances
        {
            get
            {
                return updateAllInstances;
            }
            set
            {
                updateAllInstances = (updateAllInstances = value);
            }
        }

        public InstanceObject ReferencedObject { get; set; }
        public Rhino.UnitSystem UnitSystem { get; set; }
        /// <summary>
        /// Identity until an instance is given; it is then taken from the instance's InstanceXform.
        /// </summary>
        private Transform Transform { get; set; } = Rhino.Geometry.Transform.Identity;

        public CutterAdapter(CutterProxy t, InstanceObject instanceObject) : base(t)
        {
            ReferencedObject = instanceObject;
            BasePlane = t.BaseBlockPlane;
            UnitSystem = t.ElementUnitSystem;
            // With no instance the transform stays identity.
            if (ReferencedObject != null)
            { Transform = ReferencedObject.InstanceXform; }
        }
        protected override void GetControls()
        {
            controlBinders.Clear();
            // The adapter always holds exactly one binder, the one the proxy returns for index 0.
            controlBinders.Add(wrappedObject.GetControlBinder(this, 0));
        }

        public override void Update()
        {
            base.Update();
        }

        public void RefreshAdapter(ElementBase elementBase, InstanceObject referenceObject)
        {
            if (elementBase is CutterProxy cutterProxy)
            {
                wrappedObject = cutterProxy;
                // The previous binders are kept aside so their UI state can be copied onto the
                // fresh ones built next.
                var oldControls = controlBinders;
                controlBinders = new List<IControlBinder>();
                GetControls();
                // Binders are matched only by position; if the count differs, expanded states and
                // pending edits of the old controls are dropped.
                if (oldControls.Count == controlBinders.Count)
                {
                    for (var i = 0; i < controlBinders.Count; i++)
                    {
                        controlBinders[i].Expanded = oldControls[i].Expanded;
                        if (oldControls[i].NeedsUpdate)
                        {
                            controlBinders[i].NeedsUpdate = oldControls[i].NeedsUpdate;
                            // Only binders with a pending edit pass their value across; for
                            // geometry pickers CopyValue also brings the transformed-to-plane
                            // flag.
                            controlBinders[i].CopyValue(oldControls[i]);
                        }
                    }
                }
                ReferencedObject = referenceObject;
                BasePlane = cutterProxy.BaseBlockPlane;
                UnitSystem = cutterProxy.ElementUnitSystem;
                // A null reference keeps the previous transform instead of resetting it to
                // identity.
                if (ReferencedObject != null)
                { Transform = referenceObject.InstanceXform; }
                return;
            }
        }

        public string GetDisplayName()
        {
            // Returns null when there is no instance or it has no definition.
            return ReferencedObject?.InstanceDefinition?.Name;
        }
    }
}
