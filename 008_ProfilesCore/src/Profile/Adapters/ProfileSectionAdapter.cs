/*
 * Shows a placed Profile2D in the property panel as a single read-only section name and keeps the
 * adapter in the block instance's placement. It follows the same pattern as Profile3DAdapter. The
 * constructor and RefreshAdapter set the instance transform and base plane, and AssignTransform
 * pushes them onto geometry pickers. RefreshAdapter also carries panel state over from the old
 * binders by position.
 */
using ApeCommon.Adapters;
using ApeCommon.Elements;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Profiles.Core.Profile.Adapters
{
    public class ProfileSectionAdapter : UIAdapter<Profile2D>, IRhinoUIAdapter
    {
        /// <summary>
        /// Identity unless an instance object supplies InstanceXform.
        /// </summary>
        private Transform Transform { get; set; } = Transform.Identity;

        private bool updateAllInstances;

        public ProfileSectionAdapter(Profile2D t, InstanceObject instanceObject) : base(t)
        {
            ReferencedObject = instanceObject;
            BasePlane = t.BaseBlockPlane;
            UnitSystem = t.ElementUnitSystem;

            if (ReferencedObject != null)
            {
                Transform = ReferencedObject.InstanceXform;
            }

            AssignTransform();
        }

        public Plane BasePlane { get; protected set; }

        public bool UpdateAllInstances { get => updateAllInstances; set => updateAllInstances = (updateAllInstances = value); }
        public InstanceObject ReferencedObject { get; set; }
        public Rhino.UnitSystem UnitSystem { get; set; }

        private void AssignTransform()
        {
            foreach (IControlBinder controlBinder in ControlBinders)
            {
                if (controlBinder is IGeometryPicker geometryPicker)
                {
                    geometryPicker.LocalTransform = Transform;
                    geometryPicker.BasePlane = BasePlane;

                    // Global pickers keep their coordinates; only local ones are moved into the
                    // base plane.
                    if (!geometryPicker.IsGlobalParameter)
                    {
                        geometryPicker.TransformToPlane();
                    }
                }
            }
        }

        protected override void GetControls()
        {
            // Clear list
            controlBinders.Clear();

            // Read-only, so the section name can be viewed here but not edited.
            TextboxBinder sectionName = new TextboxBinder("Section Name", "Profile Section Properties", wrappedObject.Name, 0, wrappedObject, false, typeof(Profile2D).GetProperty(nameof(wrappedObject.Name)), this) { ReadOnly = true };

            controlBinders.Add(sectionName);
        }

        public void RefreshAdapter(ElementBase elementBase, InstanceObject referenceObject)
        {
            if (elementBase is Profile2D Profile2D)
            {
                wrappedObject = Profile2D;
                // The old binders are copied into a separate list, so they stay intact while
                // GetControls fills the new one.
                List<IControlBinder> oldControls = new List<IControlBinder>(controlBinders);
                controlBinders = new List<IControlBinder>();
                GetControls();

                // Binders are paired by index; a count mismatch drops expanded state and pending
                // edits.
                if (oldControls.Count == controlBinders.Count)
                {
                    for (int i = 0; i < controlBinders.Count; i++)
                    {
                        controlBinders[i].Expanded = oldControls[i].Expanded;
                        if (oldControls[i].NeedsUpdate)
                        {
                            controlBinders[i].NeedsUpdate = oldControls[i].NeedsUpdate;
                            controlBinders[i].CopyValue(oldControls[i]);
                        }
                    }
                }

                ReferencedObject = referenceObject;
                BasePlane = Profile2D.BaseBlockPlane;
                UnitSystem = Profile2D.ElementUnitSystem;

                // A null reference object keeps the earlier Transform.
                if (ReferencedObject != null)
                {
                    Transform = referenceObject.InstanceXform;
                }

                AssignTransform();
            }
        }

        public string GetDisplayName()
        {
            // A null, empty or whitespace name falls back to a fixed label, whereas
            // Profile3DAdapter shows the block definition name.
            if (string.IsNullOrWhiteSpace(wrappedObject.Name))
            {
                return "Unnamed Profile2D";
            }
            return wrappedObject.Name;
        }
    }
}
