/*
 * Keeps a live shaded preview of a Profile3D while holes are placed on one of its faces, and adds
 * those holes to the profile itself. SetProfile clears any earlier state, stores the profile,
 * face, transform and shared parameters, builds the display brep and conduit, and subscribes to
 * parameter changes. AddHole and AddPlane subtract only the newest cutter from the shown brep.
 * AddDrillSet, hole type changes and parameter edits go through Recalculate, which rebuilds the
 * brep from FinalGeometry and subtracts every tracked cutter. IndivudialDrills mode tracks holes
 * in NewHolesList, while the set and row modes track one DrillSet. Clear or Dispose ends the
 * preview.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using ApeCommon.Elements;
using ApeCommon.Elements.Features;
using ApeCommon.Elements.Features.DrillRow;

using Profiles.Core.Profile;

using Eto.Forms;

using Rhino.Geometry;
using Rhino.UI;

namespace AdaptiveProfiles.Commands
{
    public class ProfilePreviewGenerator : IDisposable
    {
        private Profile3D CurrentProfile { get; set; }
        /// <summary>
        /// Places the profile's geometry and every cutter in instance position, so the displayed
        /// brep and the cutters always share the same transform.
        /// </summary>
        private Transform XForm { get; set; }
        private BrepFace PickedFace { get; set; }
        private BrepConduit BrepConduit { get; set; }

        /// <summary>
        /// Shape held by the conduit. AddHole and AddPlane cut it step by step, and Recalculate
        /// rebuilds it from scratch.
        /// </summary>
        private Brep CurrentDisplayBrep { get; set; }
        private SharedFeatureParams SharedParams { get; set; }
        /// <summary>
        /// Holes added in IndivudialDrills mode. Only these are edited by parameter changes or
        /// replaced when the hole type changes.
        /// </summary>
        private List<Hole> NewHolesList { get; set; } = new List<Hole>();

        /// <summary>
        /// Every plane passed to AddPlane. A hole type change in set mode builds the new DrillSet
        /// from this list, so all placed positions are kept.
        /// </summary>
        private List<Plane> planes { get; set; } = new List<Plane>();   

        public bool HasReference => CurrentProfile == null ? false : true;
        public bool DisplayActive => BrepConduit == null ? false : BrepConduit.Enabled;

        /// <summary>
        /// Set or row used in the set modes. It is null until AddDrillSet runs, and it becomes a
        /// new object when the hole type changes.
        /// </summary>
        private DrillSet DrillSet { get; set; }
        private DrillType DrillType { get; set; }

        /// <summary>
        /// Disables the conduit so it stops drawing, then forgets the profile and all tracked holes
        /// and planes. Features already added to the profile stay there.
        /// </summary>
        public void Clear()
        {
            if (BrepConduit != null)
            {
                BrepConduit.Enabled = false;
                BrepConduit = null;
            }
            CurrentProfile = null;
            PickedFace = null;
            NewHolesList.Clear();
            DrillSet = null;
            planes.Clear();

            // Only unsubscribes; the reference is kept until SetProfile overwrites it, so calling
            // Clear twice does no harm.
            if(SharedParams != null)
            {
                SharedParams.PropertyChanged -= SharedParams_PropertyChanged;
            }
        }

        /// <summary>
        /// The order matters: Clear first, so no earlier handler or conduit survives. The fields
        /// are set before SetInitialBrep, which reads CurrentProfile and XForm and creates the
        /// conduit that is then enabled.
        /// </summary>
        public void SetProfile(Profile3D profile, BrepFace pickedFace, Transform transform, SharedFeatureParams sharedParams, DrillType drillType)
        {
            Clear();

            XForm = transform;
            CurrentProfile = profile;
            PickedFace = pickedFace;
            SharedParams = sharedParams;
            this.DrillType = drillType;
            SetInitialBrep();

            BrepConduit.Enabled = true;

            // The handler is added after Clear has removed any earlier subscription, so each
            // parameter change triggers at most one update.
            sharedParams.PropertyChanged += SharedParams_PropertyChanged;
        }

        private void SharedParams_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Until the first set or row is placed there is nothing to update (as in ChangeHoleType); the dialog
            // sets every value once when it opens.
            if (DrillType != DrillType.IndivudialDrills && DrillSet == null) return;
            // Each geometric setting first writes the new value into the tracked hole objects,
            // then Recalculate redraws. HoleType goes to ChangeHoleType, which recalculates
            // itself. Other property names are ignored, and matching is by these exact strings.
            if (e.PropertyName == "Diameter")
            {
                UpdateAllDiameter();
                Recalculate();
            }
            else if (e.PropertyName == "HeadDiameter")
            {
                UpdateAllHeadDiameter();
                Recalculate();
            }
            else if (e.PropertyName == "SinkAngle")
            {
                UpdateAllSinkAngle();
                Recalculate();
            }
            else if (e.PropertyName == "BoreDepth")
            {
                UpdateAllBoreDepth();
                Recalculate();
            }
            else if (e.PropertyName == "Depth")
            {
                UpdateAllDepth();
                Recalculate();
            }
            else if (e.PropertyName == "ThroughAll")
            {
                UpdateAllThroughAllDepth();
                Recalculate();
            }
            else if (e.PropertyName == "HoleType")
            {
                ChangeHoleType();
            }
            else if (e.PropertyName == "RowSpacing")
            {
                UpdateRowSpacing();
                Recalculate();
            }
            else if (e.PropertyName == "IncludeStart")
            {
                UpdateRowStartEnd(true);
                Recalculate();
            }
            else if (e.PropertyName == "IncludeEnd")
            {
                UpdateRowStartEnd(false);
                Recalculate();
            }
        }
        /// <summary>
        /// Replaces every tracked hole with a new hole of the chosen type, at the same plane and
        /// with the current shared values, then redraws.
        /// </summary>
        private void ChangeHoleType()
        {
            if (DrillType == DrillType.IndivudialDrills)
            {
                List<Hole> newHoles = new List<Hole>();

                // The loop runs backwards so that RemoveAt(i) never shifts an entry that is still
                // to be visited. If HoleType matches none of the three branches, the hole is kept
                // unchanged.
                for (int i = NewHolesList.Count - 1; i >= 0; i--)
                {
                    var hole = NewHolesList[i];

                    if (SharedParams.HoleType == HoleType.ClearanceHole)
                    {
                        newHoles.Add(new ClearanceHole(hole.Plane, SharedParams.Diameter, SharedParams.Depth, SharedParams.ThroughAll));
                        CurrentProfile.RemoveFeature(hole);
                        NewHolesList.RemoveAt(i);
                    }
                    else if (SharedParams.HoleType == HoleType.CountersunkHole)
                    {
                        newHoles.Add(new CountersunkHole(hole.Plane, SharedParams.Diameter, SharedParams.HeadDiameter, SharedParams.SinkAngle, SharedParams.Depth, SharedParams.ThroughAll));
                        CurrentProfile.RemoveFeature(hole);
                        NewHolesList.RemoveAt(i);
                    }
                    else if (SharedParams.HoleType == HoleType.SteppedHole)
                    {
                        newHoles.Add(new SteppedHole(hole.Plane, SharedParams.Diameter, SharedParams.HeadDiameter, SharedParams.BoreDepth, SharedParams.Depth, SharedParams.ThroughAll));
                        CurrentProfile.RemoveFeature(hole);
                        NewHolesList.RemoveAt(i);
                    }
                }

                // New holes are added after the loop so the loop never visits them. Order ends up
                // reversed: holes A, B, C are visited as C, B, A, so the list becomes C', B', A'.
                foreach (var hole in newHoles)
                {
                    CurrentProfile.AddFeature(hole);
                    NewHolesList.Add(hole);
                }
            }
            else
            {
                // No set or row has been placed yet, so there is nothing to swap and no redraw.
                if (DrillSet == null)
                {
                    return;
                }

                Hole hole = null;

                if (SharedParams.HoleType == HoleType.ClearanceHole)
                {
                    hole = new ClearanceHole(DrillSet.Hole.Plane, SharedParams.Diameter, SharedParams.Depth, SharedParams.ThroughAll);
                    CurrentProfile.RemoveFeature(DrillSet);
                }
                else if (SharedParams.HoleType == HoleType.CountersunkHole)
                {
                    hole = new CountersunkHole(DrillSet.Hole.Plane, SharedParams.Diameter, SharedParams.HeadDiameter, SharedParams.SinkAngle, SharedParams.Depth, SharedParams.ThroughAll);
                    CurrentProfile.RemoveFeature(DrillSet);
                }
                else if (SharedParams.HoleType == HoleType.SteppedHole)
                {
                    hole = new SteppedHole(DrillSet.Hole.Plane, SharedParams.Diameter, SharedParams.HeadDiameter, SharedParams.BoreDepth, SharedParams.Depth, SharedParams.ThroughAll);
                    CurrentProfile.RemoveFeature(DrillSet);
                }

                // A null hole means no type matched; the old DrillSet then stays in the profile
                // untouched.
                if (hole != null)
                {
                    if (DrillType == DrillType.DrillSet)
                    {
                        DrillSet = new DrillSet(planes, hole);
                    }
                    else
                    {
                        // The new row copies the old row's curve, spacing and start/end flags. If
                        // DrillSet is not a DrillRow, the old object stays and is added back
                        // below.
                        var row = DrillSet as DrillRow;

                        if (row != null)
                        {
                            DrillSet = new DrillRow(PickedFace, row.DrillRowCurve, row.Spacing, row.IncludeStartPoint, row.IncludeEndPoint, hole);
                        }

                    }
                    CurrentProfile.AddFeature(DrillSet);
                }
            }

            Recalculate();
        }

        /// <summary>
        /// Pattern shared by the UpdateAll methods: in IndivudialDrills mode each tracked hole gets
        /// the shared value. Otherwise only the one Hole of DrillSet does, and nothing happens
        /// while no set exists.
        /// </summary>
        private void UpdateAllDiameter()
        {
            if (DrillType == DrillType.IndivudialDrills)
            {
                foreach (var cut in NewHolesList)
                {
                    _updateDiameter(cut);
                }
            }
            else if (DrillSet != null)
            {
                _updateDiameter(DrillSet.Hole);
            }
        }

        private void UpdateAllDepth()
        {
            if (DrillType == DrillType.IndivudialDrills)
            {
                foreach (var cut in NewHolesList)
                {
                    _updateDepth(cut);
                }
            }
            else if (DrillSet != null)
            {
                _updateDepth(DrillSet.Hole);
            }
        }

        private void UpdateAllHeadDiameter()
        {
            if (DrillType == DrillType.IndivudialDrills)
            {
                foreach (var cut in NewHolesList)
                {
                    _updateHeadDiameter(cut);
                }
            }
            else if (DrillSet != null)
            {
                _updateHeadDiameter(DrillSet.Hole);
            }
        }

        private void UpdateAllSinkAngle()
        {
            if (DrillType == DrillType.IndivudialDrills)
            {
                foreach (var cut in NewHolesList)
                {
                    _updateSinkAngle(cut);
                }
            }
            else if (DrillSet != null)
            {
                _updateSinkAngle(DrillSet.Hole);
            }
        }

        private void UpdateAllBoreDepth()
        {
            if (DrillType == DrillType.IndivudialDrills)
            {
                foreach (var cut in NewHolesList)
                {
                    _updateBoreDepth(cut);
                }
            }
            else if (DrillSet != null)
            {
                _updateBoreDepth(DrillSet.Hole);
            }
        }

        private void UpdateAllThroughAllDepth()
        {
            if (DrillType == DrillType.IndivudialDrills)
            {
                foreach (var cut in NewHolesList)
                {
                    _updateThroughAll(cut);
                }
            }
            else if (DrillSet != null)
            {
                _updateThroughAll(DrillSet.Hole);
            }
        }

        /// <summary>
        /// Only a DrillRow has spacing, so for a plain DrillSet the value is ignored.
        /// </summary>
        private void UpdateRowSpacing()
        {
            var row = DrillSet as DrillRow;

            if (row != null)
            {
                row.Spacing = SharedParams.RowSpacing;
            }
            
        }

        /// <summary>
        /// true copies IncludeStart into IncludeStartPoint; false copies IncludeEnd into
        /// IncludeEndPoint.
        /// </summary>
        private void UpdateRowStartEnd(bool start)
        {
            var row = DrillSet as DrillRow;

            if (row != null)
            {
                if (start)
                    row.IncludeStartPoint = SharedParams.IncludeStart;
                else
                    row.IncludeEndPoint = SharedParams.IncludeEnd;
            }
        }

        /// <summary>
        /// Each _update helper casts to the concrete hole type and skips types without that
        /// property. For example, HeadDiameter leaves a ClearanceHole as it is.
        /// </summary>
        private void _updateDiameter(Hole hole)
        {
            if (hole is ClearanceHole)
            {
                ((ClearanceHole)hole).Diameter = SharedParams.Diameter;
            }
            else if (hole is CountersunkHole)
            {
                ((CountersunkHole)hole).Diameter = SharedParams.Diameter;
            }
            else if (hole is SteppedHole)
            {
                ((SteppedHole)hole).Diameter = SharedParams.Diameter;
            }
        }

        private void _updateHeadDiameter(Hole hole)
        {
            if (hole is CountersunkHole)
            {
                ((CountersunkHole)hole).HeadDiameter = SharedParams.HeadDiameter;
            }
            else if (hole is SteppedHole)
            {
                ((SteppedHole)hole).HeadDiameter = SharedParams.HeadDiameter;
            }
        }

        private void _updateDepth(Hole hole)
        {
            if (hole is ClearanceHole)
            {
                ((ClearanceHole)hole).Depth = SharedParams.Depth;
            }
            else if (hole is CountersunkHole)
            {
                ((CountersunkHole)hole).Depth = SharedParams.Depth;
            }
            else if (hole is SteppedHole)
            {
                ((SteppedHole)hole).Depth = SharedParams.Depth;
            }
        }

        /// <summary>
        /// Only a CountersunkHole has a sink angle, so other hole types are left unchanged.
        /// </summary>
        private void _updateSinkAngle(Hole hole)
        {
            if (hole is CountersunkHole)
            {
                ((CountersunkHole)hole).SinkAngle = SharedParams.SinkAngle;
            }
        }

        private void _updateBoreDepth(Hole hole)
        {
            if (hole is SteppedHole)
            {
                ((SteppedHole)hole).BoreDepth = SharedParams.BoreDepth;
            }
        }

        private void _updateThroughAll(Hole hole)
        {
            if (hole is ClearanceHole)
            {
                ((ClearanceHole)hole).ThroughAll = SharedParams.ThroughAll;
            }
            else if (hole is CountersunkHole)
            {
                ((CountersunkHole)hole).ThroughAll = SharedParams.ThroughAll;
            }
            else if (hole is SteppedHole)
            {
                ((SteppedHole)hole).ThroughAll = SharedParams.ThroughAll;
            }
        }


        /// <summary>
        /// Works on a copy of FinalGeometry, so moving it by XForm leaves the profile's own
        /// geometry untouched. The new conduit starts disabled; SetProfile enables it.
        /// </summary>
        public void SetInitialBrep()
        {
            CurrentDisplayBrep = CurrentProfile.FinalGeometry.DuplicateBrep();
            CurrentDisplayBrep.Transform(XForm);
            BrepConduit = new BrepConduit(CurrentDisplayBrep, Color.FromArgb(82, 178, 191));
        }
         
        /// <summary>
        /// Registers the hole with the profile and tracks it, then updates the preview cheaply by
        /// subtracting only this hole's cutter. A hole without a cutter is still added, but the
        /// shown shape is not changed.
        /// </summary>
        public void AddHole(Hole hole)
        {
            CurrentProfile.AddFeature(hole);
            NewHolesList.Add(hole);
            var duplicateHole = hole.CutterBrep?.DuplicateBrep();

            if (duplicateHole == null)
                return;

            duplicateHole.Transform(XForm);

            var newBreps = Brep.CreateBooleanDifference(CurrentDisplayBrep, duplicateHole, 0.001);

            // The result is used only when the boolean difference (tolerance 0.001) gives exactly
            // one brep. Otherwise the old shape stays on screen until the next Recalculate.
            if(newBreps != null && newBreps.Length == 1)
            {
                CurrentDisplayBrep = newBreps[0];
                BrepConduit.ReplaceBrep(CurrentDisplayBrep);
                ApeCommon.Instances.Doc.Views.Redraw();
            }
        }
        /// <summary>
        /// Uses a full Recalculate instead of the incremental cut, because the new set may already
        /// carry several cutters.
        /// </summary>
        public void AddDrillSet(DrillSet drillSet)
        {
            CurrentProfile.AddFeature(drillSet);
            DrillSet = drillSet;
            Recalculate();
        }

        /// <summary>
        /// Needs AddDrillSet to have run first, since DrillSet is used without a null check. The
        /// plane is also recorded for rebuilding the set on a hole type change.
        /// </summary>
        public void AddPlane(Plane plane)
        {
            DrillSet.AddPlane(plane);
            planes.Add(plane);
            // Takes the last entry of CutterBreps as the cutter for the plane just added.
            var duplicateHole = DrillSet.CutterBreps[DrillSet.CutterBreps.Count - 1].DuplicateBrep();
            duplicateHole.Transform(XForm);

            var newBreps = Brep.CreateBooleanDifference(CurrentDisplayBrep, duplicateHole, 0.001);

            if (newBreps != null && newBreps.Length == 1)
            {
                CurrentDisplayBrep = newBreps[0];
                BrepConduit.ReplaceBrep(CurrentDisplayBrep);
                ApeCommon.Instances.Doc.Views.Redraw();
            }
        }

        /// <summary>
        /// Full rebuild: the conduit first gets the uncut copy, then all cutters are subtracted in
        /// one boolean call. Holes or entries with no cutter are skipped.
        /// </summary>
        private void Recalculate()
        {
            CurrentDisplayBrep = CurrentProfile.FinalGeometry.DuplicateBrep();
            CurrentDisplayBrep.Transform(XForm);
            BrepConduit.ReplaceBrep(CurrentDisplayBrep);

            List<Brep> breps = new List<Brep>();

            if(DrillType == DrillType.IndivudialDrills)
            {
                foreach (var cut in NewHolesList)
                {
                    var duplicateHole = cut.CutterBrep?.DuplicateBrep();

                    if (duplicateHole != null)
                    {
                        duplicateHole.Transform(XForm);
                        breps.Add(duplicateHole);
                    }
                        
                }
            }
            else if((DrillType == DrillType.DrillSet || DrillType == DrillType.DrillRow) && DrillSet != null)
            {
                foreach (var cutters in DrillSet.CutterBreps)
                {
                    var duplicateHole = cutters?.DuplicateBrep();

                    if (duplicateHole != null)
                    {
                        duplicateHole.Transform(XForm);
                        breps.Add(duplicateHole);
                    }
                }
            }
            
            var newBreps = Brep.CreateBooleanDifference(new List<Brep> { CurrentDisplayBrep }, breps, 0.001);

            // If the boolean difference does not give exactly one brep, the uncut copy stays
            // displayed.
            if (newBreps != null && newBreps.Length == 1)
            {
                CurrentDisplayBrep = newBreps[0];
            }
            BrepConduit.ReplaceBrep(CurrentDisplayBrep);
            ApeCommon.Instances.Doc.Views.Redraw();
        }

        /// <summary>
        /// Removes every tracked individual hole from the profile and forgets it. It does not touch
        /// DrillSet or the preview.
        /// </summary>
        public void ChangeHoleType(HoleType holeType)
        {
            foreach (var cut in NewHolesList)
            {
                CurrentProfile.RemoveFeature(cut);
            }

            NewHolesList.Clear();

            
        }

        /// <summary>
        /// Ends the preview through Clear: the conduit is disabled and the parameter handler
        /// removed.
        /// </summary>
        public void Dispose()
        {
            Clear();
        }
    }
}
