/*
 * Exposes a placed Profile3D to the property panel as a list of control binders and keeps those
 * binders in the block instance's placement. GetControls builds binders for the miter planes, the
 * miter angles and the lengths, then one binder per supported hole or drill feature.
 * RefreshAdapter rebuilds that list for a new Profile3D and carries panel state over from the old
 * binders. It then re-applies the instance transform through AssignTransform.
 * ProfileCurvePickerBinder is a plain subclass of CurvePickerBinder.
 */
using ApeCommon.Adapters;
using ApeCommon.Elements;
using ApeCommon.Elements.Features;
using DrillRow = ApeCommon.Elements.Features.DrillRow;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace Profiles.Core.Profile.Adapters
{
    public class Profile3DAdapter : UIAdapter<Profile3D>, IRhinoUIAdapter
    {
        /// <summary>
        /// Identity until an instance object supplies its InstanceXform; geometry pickers take this
        /// as their local transform.
        /// </summary>
        private Transform Transform { get; set; } = Transform.Identity;

        private bool updateAllInstances;

        public Profile3DAdapter(Profile3D t, InstanceObject instanceObject) : base(t)
        {
            ReferencedObject = instanceObject;
            BasePlane = t.BaseBlockPlane;
            UnitSystem = t.ElementUnitSystem;

            if (ReferencedObject != null)
            {
                // Without an instance object, the adapter works in the block's own coordinates.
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
            // Every geometry picker gets the transform and base plane, but only the non-global
            // ones are moved into that plane.
            foreach (IControlBinder controlBinder in ControlBinders)
            {
                if (controlBinder is IGeometryPicker geometryPicker)
                {
                    geometryPicker.LocalTransform = Transform;
                    geometryPicker.BasePlane = BasePlane;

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

            //Miter Inputs
            CustomPlanePickerBinder StartMiterPlane = new CustomPlanePickerBinder("Start Miter", "Properties", new List<Plane>() { wrappedObject.MiterStartPlane }, false, 0, false, wrappedObject, false, typeof(Profile3D).GetProperty(nameof(wrappedObject.MiterStartPlane)), this);
            // Each binder is tied to the Profile3D property named by nameof through reflection.
            // The two miter planes take display orders 0 and 1, and the text boxes share order 2.
            CustomPlanePickerBinder EndMiterPlane = new CustomPlanePickerBinder("End Miter", "Properties", new List<Plane>() { wrappedObject.MiterEndPlane }, false, 1, false, wrappedObject, false, typeof(Profile3D).GetProperty(nameof(wrappedObject.MiterEndPlane)), this);
            // Values are formatted with the current culture, and DataType marks the text as a
            // double.
            TextboxBinder MiterStartXAngle = new TextboxBinder("Start X Angle", "Properties", wrappedObject.MiterStartXAngle.ToString(CultureInfo.CurrentCulture), 2, wrappedObject, false, typeof(Profile3D).GetProperty(nameof(wrappedObject.MiterStartXAngle)), this) { DataType = typeof(double) };
            TextboxBinder MiterStartYAngle = new TextboxBinder("Start Y Angle", "Properties", wrappedObject.MiterStartYAngle.ToString(CultureInfo.CurrentCulture), 2, wrappedObject, false, typeof(Profile3D).GetProperty(nameof(wrappedObject.MiterStartYAngle)), this) { DataType = typeof(double) };
            TextboxBinder MiterEndXAngle = new TextboxBinder("End X Angle", "Properties", wrappedObject.MiterEndXAngle.ToString(CultureInfo.CurrentCulture), 2, wrappedObject, false, typeof(Profile3D).GetProperty(nameof(wrappedObject.MiterEndXAngle)), this) { DataType = typeof(double) };
            TextboxBinder MiterEndYAngle = new TextboxBinder("End Y Angle", "Properties", wrappedObject.MiterEndYAngle.ToString(CultureInfo.CurrentCulture), 2, wrappedObject, false, typeof(Profile3D).GetProperty(nameof(wrappedObject.MiterEndYAngle)), this) { DataType = typeof(double) };
            // MaxLength is shown read-only, while AxisLength next to it stays editable.
            TextboxBinder MaxLength = new TextboxBinder("MaxLength", "Properties", wrappedObject.MaxLength.ToString(CultureInfo.CurrentCulture), 2, wrappedObject, false, typeof(Profile3D).GetProperty(nameof(wrappedObject.MaxLength)), this) { DataType = typeof(double), ReadOnly = true };
            TextboxBinder Axislength = new TextboxBinder("AxisLength", "Properties", wrappedObject.AxisLength.ToString(CultureInfo.CurrentCulture), 2, wrappedObject, false, typeof(Profile3D).GetProperty(nameof(wrappedObject.AxisLength)), this) { DataType = typeof(double) };

            // Add order sets each binder's list position, and RefreshAdapter pairs old and new
            // binders by that position.
            controlBinders.Add(StartMiterPlane);
            controlBinders.Add(EndMiterPlane);
            controlBinders.Add(MiterStartXAngle);
            controlBinders.Add(MiterStartYAngle);
            controlBinders.Add(MiterEndXAngle);
            controlBinders.Add(MiterEndYAngle);
            controlBinders.Add(MaxLength);
            controlBinders.Add(Axislength);

            // Feature binders start at order 8, after the eight property binders. The counter
            // rises for every feature, so an unsupported one leaves a gap; e.g. [ClearanceHole,
            // other, SteppedHole] gets orders 8 and 10.
            int displayOrder = 8;
            foreach (ApeFeature apeFeature in wrappedObject.Features)
            {
                if (apeFeature is ClearanceHole clearanceHole)
                {
                    ClearanceHoleBinder binder = new ClearanceHoleBinder("Clearance Hole", "Clearance Holes", clearanceHole, displayOrder, ControlType.Feature, wrappedObject.Features, false, null, this);
                    controlBinders.Add(binder);
                }
                else if (apeFeature is CountersunkHole countersunkHole)
                {
                    CountersunkHoleBinder binder = new CountersunkHoleBinder("Countersunk Hole", "Countersunk Hole", countersunkHole, displayOrder, ControlType.Feature, wrappedObject.Features, false, null, this);
                    controlBinders.Add(binder);
                }
                else if (apeFeature is SteppedHole steppedHole)
                {
                    SteppedHoleBinder binder = new SteppedHoleBinder("Stepped Hole", "Stepped Hole", steppedHole, displayOrder, ControlType.Feature, wrappedObject.Features, false, null, this);
                    controlBinders.Add(binder);
                }
                else if (apeFeature is DrillRow.DrillSet drillSet)
                {
                    // The drill set and drill row group names include the hole type, so each hole
                    // type has its own panel group.
                    DrillSetBinder binder = new DrillSetBinder("Drill Set", $"{drillSet.Hole.HoleType.ToString()} Drill Set", drillSet, displayOrder, ControlType.Feature, wrappedObject.Features, false, null, this);
                    controlBinders.Add(binder);
                }
                else if (apeFeature is DrillRow.DrillRow drillRow)
                {
                    DrillRowBinder binder = new DrillRowBinder("Drill Row", $"{drillRow.Hole.HoleType.ToString()} Drill Row", drillRow, displayOrder, ControlType.Feature, wrappedObject.Features, false, null, this);
                    controlBinders.Add(binder);
                }

                displayOrder++;
            }
        }

        public void RefreshAdapter(ElementBase elementBase, InstanceObject referenceObject)
        {
            if (elementBase is Profile3D Profile3D)
            {
                wrappedObject = Profile3D;
                // This keeps the old list object; GetControls then clears and fills the fresh list
                // assigned next.
                List<IControlBinder> OldControls = controlBinders;
                controlBinders = new List<IControlBinder>();
                GetControls();

                // Binders are paired by index alone; if the counts differ, every expanded state
                // and pending edit is dropped.
                if (OldControls.Count == controlBinders.Count)
                {
                    for (int i = 0; i < controlBinders.Count; i++)
                    {
                        controlBinders[i].Expanded = OldControls[i].Expanded;
                        // Only binders with pending edits pass their value on, so the new binder
                        // shows the user's unapplied input rather than the refreshed value.
                        if (OldControls[i].NeedsUpdate)
                        {
                            controlBinders[i].NeedsUpdate = OldControls[i].NeedsUpdate;
                            controlBinders[i].CopyValue(OldControls[i]);
                        }
                    }
                }

                ReferencedObject = referenceObject;
                BasePlane = Profile3D.BaseBlockPlane;
                UnitSystem = Profile3D.ElementUnitSystem;

                // A null reference object leaves Transform at its previous value, not identity.
                if (ReferencedObject != null)
                {
                    Transform = referenceObject.InstanceXform;
                }

                AssignTransform();
            }
        }

        public string GetDisplayName()
        {
            // Null when there is no instance object or no definition.
            return ReferencedObject?.InstanceDefinition?.Name;
        }
    }

    /// <summary>
    /// Adds nothing to CurvePickerBinder; every constructor argument is passed straight through.
    /// </summary>
    public class ProfileCurvePickerBinder : CurvePickerBinder
    {
        public ProfileCurvePickerBinder(string name, string controlGroup, List<Curve> value, bool pickMultiple, int displayOrder, bool isGlobal, object concerningObject, bool isParent, PropertyInfo pInfo, IUIAdapter owner) : base(name, controlGroup, value, pickMultiple, displayOrder, isGlobal, concerningObject, isParent, pInfo, owner)
        {
        }
    }
}
