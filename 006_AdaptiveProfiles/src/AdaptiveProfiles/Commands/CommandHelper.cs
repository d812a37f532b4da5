/*
 * Adds drill features to a 3D profile that sits in the document as a block instance, and extrudes
 * a 2D profile into a new 3D profile. For drilling, hole sizes and options are read from persisted
 * settings and bundled into SharedFeatureParams. They go to a ProfilePreviewGenerator together
 * with a copy of the profile, and the user then picks points or a curve through Rhino getters or
 * Eto dialogs. On a confirmed pick, ApeDefinitionTable.Modify receives both the copy and the
 * original profile for the block. Picks are made in world space and mapped back through the
 * inverse of the block's instance transform before they become hole planes or row curves. The
 * drilling paths hide the block while picking and show it again in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;

using System.Drawing;

using ApeCommon.Elements;
using Eto.Forms;

using ApeCommon.Elements.Features.DrillRow;

using ApeCommon.Data.Tables;
using Profiles.Core.Profile;
using ApeCommon.Elements.Features;
using AdaptiveProfiles.UI;
using AdaptiveProfiles.Commands;

namespace AdaptiveProfiles.Commands
{
    /// <summary>
    /// Holds no fields; every helper works only through the document, getters, settings and preview
    /// generator passed in by the caller.
    /// </summary>
    internal static class CommandHelper
    {
        /// <summary>
        /// Lets the user choose one face of a profile. Each non-cut face is added to the document
        /// as a temporary ProfileFaceBrep, a single pick restricted to those objects is run, and
        /// all temporaries are deleted again. Returns the first face of the picked brep in world
        /// space (after xForm), or null when the user picks nothing.
        /// </summary>
        public static BrepFace PickProfileFace(RhinoDoc doc, Profile3D profile3D, Transform xForm, string message, Color color)
        {
            // Clears any current selection so the pick below starts from an empty selection rather
            // than from objects selected before the command.
            doc.Objects.UnselectAll();
            List<Guid> objs = new List<Guid>();

            // Temporary faces go on the current layer and take their colour from the object, so
            // they show in the given colour whatever the layer colour is.
            ObjectAttributes attr = new ObjectAttributes();
            attr.LayerIndex = doc.Layers.CurrentLayerIndex;
            attr.ColorSource = ObjectColorSource.ColorFromObject;
            attr.ObjectColor = color;

            foreach (var face in profile3D.GetNonCutFaces())
            {
                // DuplicateFace yields a brep holding just this face; moving it by xForm places it
                // where the block instance is drawn.
                var brepA = face.DuplicateFace(false);
                brepA.Transform(xForm);
                CustomObjects.ProfileFaceBrep profileA = new CustomObjects.ProfileFaceBrep(brepA);
                // Added as an ordinary brep first and then replaced by the custom object, so the
                // pick filter below can recognise it by its type; the Guid is kept for cleanup.
                var guidA = doc.Objects.Add(brepA, attr);
                doc.Objects.Replace(new ObjRef(guidA), profileA);
                objs.Add(guidA);
            }
            doc.Views.Redraw();
            ObjRef objRef;
            // Only ProfileFaceBrep objects pass the filter, so other geometry cannot be picked;
            // with nothing accepted, Enter leaves objRef null.
            RhinoGet.GetOneObject(message, true, (x, y, z) => x is CustomObjects.ProfileFaceBrep, out objRef);
            // The brep is read before the temporary objects are deleted on the next line.
            var brepP = objRef?.Brep();
            // Every temporary face is removed whether or not a pick succeeded, quietly so no
            // message is shown.
            objs.ForEach(x => doc.Objects.Delete(x, true));
            if (brepP == null) return null;
            // Each temporary brep was built from a single face, so face 0 is the picked one.
            return brepP.Faces[0];
        }

        /// <summary>
        /// Adds the numeric command-line options that a hole type uses. Clearance holes get
        /// Diameter and Depth. Countersunk holes also get HeadDiameter and SinkAngle, and stepped
        /// holes HeadDiameter and BoreDepth. Any other type adds nothing. The OptionDouble objects
        /// are passed by ref as Rhino's AddOptionDouble requires, so values the user types land in
        /// the caller's objects. Callers clear the options and add the HoleType list first, so the
        /// list stays ahead of the numeric options.
        /// </summary>
        public static void AddHolePickCommandOptions(Rhino.Input.Custom.GetBaseClass getBase,
            HoleType holeType, ref OptionDouble diameterOption, ref OptionDouble headDiameterOption,
            ref OptionDouble sinkAngle, ref OptionDouble depth, ref OptionDouble boreDepth)
        {

            if (holeType == HoleType.ClearanceHole)
            {
                getBase.AddOptionDouble("Diameter", ref diameterOption);
                getBase.AddOptionDouble("Depth", ref depth);
            }
            else if (holeType == HoleType.CountersunkHole)
            {
                getBase.AddOptionDouble("Diameter", ref diameterOption);
                getBase.AddOptionDouble("HeadDiameter", ref headDiameterOption);
                getBase.AddOptionDouble("SinkAngle", ref sinkAngle);
                getBase.AddOptionDouble("Depth", ref depth);
            }
            else if (holeType == HoleType.SteppedHole)
            {
                getBase.AddOptionDouble("Diameter", ref diameterOption);
                getBase.AddOptionDouble("HeadDiameter", ref headDiameterOption);
                getBase.AddOptionDouble("BoreDepth", ref boreDepth);
                getBase.AddOptionDouble("Depth", ref depth);
            }
        }

        /// <summary>
        /// Combined drilling path that runs either an Eto dialog (interactive) or a command-line
        /// loop (scripted). It reads settings, builds a preview on a profile copy and hides the
        /// block. For points it picks, for rows it picks a curve and builds a DrillRow.
        /// </summary>
        [Obsolete("Has been split into AddDrillsInteractive() and AddDrillsScripted()")]
        public static void AddDrills(BrepFace pickedFace, Profile3D profile, InstanceObject block,
            UI.apePTPersistentSettings settings, DrillType drillType, RunMode runMode,
            ProfilePreviewGenerator previewGenerator)
        {
            if (pickedFace == null) return;
            // The inverse maps world-space picks back into the space of the block definition.
            block.InstanceXform.TryGetInverse(out Transform inverse);

            // pickedPlane stays Unset when the face is not planar, which decides below whether
            // picks are constrained to a plane or to the face.
            Plane pickedPlane = Plane.Unset;
            pickedFace.TryGetPlane(out pickedPlane);

            //DRILL SETTINGS
            var holeType = settings.GetInt(settings.keyPT_HoleType, settings.defaultPT_HoleType);

            var diameterOption = new OptionDouble(settings.GetDouble(settings.keyPT_Diameter, settings.defaultPT_Diameter));
            var headDiameterOption = new OptionDouble(settings.GetDouble(settings.keyPT_HeadDiameter, settings.defaultPT_HeadDiameter));
            var sinkAngle = new OptionDouble(settings.GetDouble(settings.keyPT_SinkAngle, settings.defaultPT_SinkAngle));
            var boreDepth = new OptionDouble(settings.GetDouble(settings.keyPT_BoreDepth, settings.defaultPT_BoreDepth));
            var depth = new OptionDouble(settings.GetDouble(settings.keyPT_Depth, settings.defaultPT_Depth));

            // None is turned into ClearanceHole so that a concrete hole type exists from the
            // start.
            HoleType drillHoleType = (HoleType)settings.GetInt(settings.keyPT_HoleType, settings.defaultPT_HoleType);
            if (drillHoleType == HoleType.None) drillHoleType = HoleType.ClearanceHole;

            // Features are edited on a copy; the original profile is still passed to Modify
            // alongside it.
            var copy = profile.CopyProfile3D();

            // Parameters are captured once here from the values as they were read from settings.
            var sharedParams = new SharedFeatureParams(diameterOption.CurrentValue, headDiameterOption.CurrentValue,
                    sinkAngle.CurrentValue, boreDepth.CurrentValue, depth.CurrentValue,
                    settings.GetDouble(settings.keyPT_Spacing, settings.defaultPT_RowSpacing),
                    settings.GetBool(settings.keyPT_Through, settings.defaultPT_Through),
                    settings.GetBool(settings.keyPT_includeStart, settings.defaultPT_includeStart),
                    settings.GetBool(settings.keyPT_includeEnd, settings.defaultPT_includeEnd),
                    drillHoleType);
            // The preview gets the copy, the picked face and the block's transform so it can draw
            // the features in place.
            previewGenerator.SetProfile(copy, pickedFace, block.InstanceXform, sharedParams, drillType);

            // The block is hidden so the preview is visible instead of being covered by the block.
            block.Document.Objects.Hide(block, true);

            // Individual drills and drill sets are both placed by picking points.
            if (drillType == DrillType.DrillSet || drillType == DrillType.IndivudialDrills)
            {
                var getPoint = new GetPoint();
                getPoint.AcceptNothing(true);
                getPoint.SetCommandPrompt("Pick hole points");
                List<string> options = new List<string> { "ClearanceHole", "CountersunkHole", "SteppedHole" };
                // Planar faces constrain picks to their plane; curved faces constrain them to the
                // face surface itself.
                if (pickedPlane.IsValid) getPoint.Constrain(pickedPlane, false);
                else getPoint.Constrain(pickedFace, false);
                GetResult res;
                if(runMode == RunMode.Interactive)
                {
                    // In interactive mode the dialog owns the getter and drives the picking
                    // itself.
                    var dialog = new EtoFeaturesCommandPanel(settings, previewGenerator,drillType,
                        sharedParams, getPoint, copy, pickedFace, inverse);
                    try
                    {
                        // Only an Ok result leads to Modify, with the change applied to this block
                        // only (false).
                        if (dialog.ShowSemiModal(block.Document, RhinoEtoApp.MainWindow) == DialogResult.Ok)
                        {
                            block.Document.Objects.Show(block, true);
                            ApeDefinitionTable.Modify(copy, profile, block, false);
                        }
                    }
                    catch (Exception e) { }
                    finally
                    {
                        // Runs after Ok, cancel or an exception alike, so the block is never left
                        // hidden and the preview is removed.
                        block.Document.Objects.Show(block, true);
                        previewGenerator.Clear();
                    }

                }
                else
                {
                    // The list index is the enum value minus one, the same mapping
                    // AddDrillsScripted keeps in its local helpers.
                    getPoint.AddOptionList("HoleType", options, (int)drillHoleType - 1);
                    AddHolePickCommandOptions(getPoint, drillHoleType, ref diameterOption, ref headDiameterOption,
                        ref sinkAngle, ref depth, ref boreDepth);

                    // If the command result is not success, the preview is cleared before the
                    // result is examined.
                    getPoint.Get();
                    if (getPoint.CommandResult() != Result.Success) previewGenerator.Clear();
                    res = getPoint.Result();
                    // Loops as long as the user clicks an option instead of picking a point.
                    while (res == GetResult.Option)
                    {
                        // CurrentListOptionIndex is -1 for the numeric options, so only the
                        // HoleType list changes the type here.
                        var listIndex = getPoint.Option().CurrentListOptionIndex;
                        if (listIndex != -1)
                        {
                            settings.SetInt(settings.keyPT_HoleType, holeType);
                            holeType = listIndex;
                        }
                        // Each branch clears and rebuilds the options so the numeric options match
                        // the chosen type, re-adding the list with the current index.
                        if (holeType == 0)
                        {
                            getPoint.ClearCommandOptions();
                            getPoint.AddOptionList("HoleType", options, holeType);
                            AddHolePickCommandOptions(getPoint, (HoleType)holeType, ref diameterOption, ref headDiameterOption,
                                ref sinkAngle, ref depth, ref boreDepth);
                        }
                        else if (holeType == 1)
                        {
                            getPoint.ClearCommandOptions();
                            getPoint.AddOptionList("HoleType", options, holeType);
                            AddHolePickCommandOptions(getPoint, (HoleType)holeType, ref diameterOption, ref headDiameterOption,
                                ref sinkAngle, ref depth, ref boreDepth);
                        }
                        else if (holeType == 2)
                        {
                            getPoint.ClearCommandOptions();
                            getPoint.AddOptionList("HoleType", options, holeType);
                            AddHolePickCommandOptions(getPoint, (HoleType)holeType, ref diameterOption, ref headDiameterOption,
                                ref sinkAngle, ref depth, ref boreDepth);
                        }
                        // Prompts again; the loop ends on a point, Enter or cancel.
                        res = getPoint.Get();
                    }
                }
                

            }
            else if (drillType == DrillType.DrillRow)
            {
                // The curve is requested before the mode is checked, so Get runs here in both
                // interactive and scripted mode.
                GetObject getObject = new GetObject();
                getObject.AcceptNothing(true);
                // Only curves can be selected as the row path.
                getObject.GeometryFilter = ObjectType.Curve;
                getObject.SetCommandPrompt("Select drill row curve");
                List<string> options = new List<string> { "ClearanceHole", "CountersunkHole", "SteppedHole" };
                getObject.Get();

                GetResult res;
                if (runMode == RunMode.Interactive)
                {
                    try
                    {
                        // The face is moved into block-definition space for the row dialog,
                        // whereas the point dialog receives the world-space face.
                        var faceCopy = pickedFace.DuplicateFace(false);
                        faceCopy.Transform(inverse);
                        var dialog = new ApeFeaturesCommandDialog_AddRow(settings, previewGenerator, drillType,
                            sharedParams, getObject, copy, faceCopy.Faces[0], inverse);
                        if (dialog.ShowSemiModal(block.Document, RhinoEtoApp.MainWindow) == DialogResult.Ok)
                        {
                            block.Document.Objects.Show(block, true);
                            ApeDefinitionTable.Modify(copy, profile, block, false);
                        }
                    }
                    catch (Exception e) { }
                    finally
                    {
                        block.Document.Objects.Show(block, true);
                        previewGenerator.Clear();
                    }
                    
                }
                else
                {
                    // Here holeType, read straight from settings, is used directly as the list
                    // index.
                    getObject.AddOptionList("HoleType", options, holeType);
                    AddHolePickCommandOptions(getObject, (HoleType)holeType, ref diameterOption, ref headDiameterOption,
                        ref sinkAngle, ref depth, ref boreDepth);

                    getObject.Get();
                    // On a failed command result the block is shown again before returning.
                    if (getObject.CommandResult() != Result.Success) { block.Document.Objects.Show(block, true); return; }
                    res = getObject.Result();
                    while (res == GetResult.Option)
                    {
                        var listIndex = getObject.Option().CurrentListOptionIndex;
                        if (listIndex != -1)
                        {
                            settings.SetInt(settings.keyPT_HoleType, holeType);
                            holeType = listIndex;
                        }
                        if (holeType == 0)
                        {
                            getObject.ClearCommandOptions();
                            getObject.AddOptionList("HoleType", options, holeType);
                            AddHolePickCommandOptions(getObject, (HoleType)holeType, ref diameterOption, ref headDiameterOption,
                                ref sinkAngle, ref depth, ref boreDepth);
                        }
                        else if (holeType == 1)
                        {
                            getObject.ClearCommandOptions();
                            getObject.AddOptionList("HoleType", options, holeType);
                            AddHolePickCommandOptions(getObject, (HoleType)holeType, ref diameterOption, ref headDiameterOption,
                                ref sinkAngle, ref depth, ref boreDepth);
                        }
                        else if (holeType == 2)
                        {
                            getObject.ClearCommandOptions();
                            getObject.AddOptionList("HoleType", options, holeType);
                            AddHolePickCommandOptions(getObject, (HoleType)holeType, ref diameterOption, ref headDiameterOption,
                                ref sinkAngle, ref depth, ref boreDepth);
                        }
                        res = getObject.Get();
                    }
                    // The block is shown again once the option loop ends, whatever the result.
                    block.Document.Objects.Show(block, true);
                    if (res == GetResult.Object)
                    {
                        // The curve is moved into block-definition space so the row lines up with
                        // the profile copy.
                        var curve = getObject.Object(0)?.Curve();
                        curve.Transform(inverse);

                        Hole hole = null;
                        if (holeType == 0)
                        {
                            // Row holes are built on Plane.WorldXY; no per-pick plane exists on
                            // this path.
                            hole = new ClearanceHole(Plane.WorldXY, diameterOption.CurrentValue, depth.CurrentValue, false);
                        }
                        else if (holeType == 1)
                        {
                            hole = new CountersunkHole(Plane.WorldXY, diameterOption.CurrentValue,
                                headDiameterOption.CurrentValue, sinkAngle.CurrentValue, depth.CurrentValue, false);
                        }
                        else if (holeType == 2)
                        {
                            hole = new SteppedHole(Plane.WorldXY, diameterOption.CurrentValue,
                                headDiameterOption.CurrentValue, boreDepth.CurrentValue, depth.CurrentValue, false);
                        }

                        // Spacing is the literal 20 here and both include flags are true; the
                        // spacing and include values in sharedParams are not used on this path.
                        var drillRow = new DrillRow(pickedFace, curve, 20, true, true, hole);

                        // A fresh copy receives the row; the copy held by the preview generator is
                        // not the one passed to Modify here.
                        var copyProfile = profile.CopyProfile3D();
                        copyProfile.AddFeature(drillRow);
                        ApeDefinitionTable.Modify(copyProfile, profile, block, false);
                    }
                }
                
                

                
            }
        }

        /// <summary>
        /// Dialog-driven drilling. Settings are read into plain values, one SharedFeatureParams is
        /// built, a copy of the profile is set on the preview generator and the block is hidden.
        /// The getter is then handed to an Eto dialog that drives the picking. On Ok the copy is
        /// applied through Modify; for points, a block definition used more than once asks whether
        /// to change every instance. Exceptions are written to the command line.
        /// </summary>
        public static void AddDrillsInteractive(BrepFace pickedFace, Profile3D profile, InstanceObject block,
            UI.apePTPersistentSettings apePersistentSettings, DrillType drillType,
            ProfilePreviewGenerator profilePreviewGenerator)
        {
            if (pickedFace == null) return;
            block.InstanceXform.TryGetInverse(out Transform inverse);

            Plane pickedPlane = Plane.Unset;
            pickedFace.TryGetPlane(out pickedPlane);

            //DRILL SETTINGS
            double diameter = apePersistentSettings.GetDouble(apePersistentSettings.keyPT_Diameter, apePersistentSettings.defaultPT_Diameter);
            double headDiameter = apePersistentSettings.GetDouble(apePersistentSettings.keyPT_HeadDiameter, apePersistentSettings.defaultPT_HeadDiameter);
            double sinkAngle = apePersistentSettings.GetDouble(apePersistentSettings.keyPT_SinkAngle, apePersistentSettings.defaultPT_SinkAngle);
            double boreDepth = apePersistentSettings.GetDouble(apePersistentSettings.keyPT_BoreDepth, apePersistentSettings.defaultPT_BoreDepth);
            double depth = apePersistentSettings.GetDouble(apePersistentSettings.keyPT_Depth, apePersistentSettings.defaultPT_Depth);
            double rowSpacing = apePersistentSettings.GetDouble(apePersistentSettings.keyPT_Spacing, apePersistentSettings.defaultPT_RowSpacing);
            bool throughAll = apePersistentSettings.GetBool(apePersistentSettings.keyPT_Through, apePersistentSettings.defaultPT_Through);
            bool includeStart = apePersistentSettings.GetBool(apePersistentSettings.keyPT_includeStart,
                apePersistentSettings.defaultPT_includeStart);
            bool includeEnd = apePersistentSettings.GetBool(apePersistentSettings.keyPT_includeEnd,
                apePersistentSettings.defaultPT_includeEnd);
            HoleType drillHoleType = (HoleType)apePersistentSettings.GetInt(apePersistentSettings.keyPT_HoleType, apePersistentSettings.defaultPT_HoleType);
            if (drillHoleType == HoleType.None) drillHoleType = HoleType.ClearanceHole;

            var copy = profile.CopyProfile3D();

            var sharedParams = new SharedFeatureParams(diameter, headDiameter,
                    sinkAngle, boreDepth, depth,
                    rowSpacing, throughAll,
                    includeStart, includeEnd,
                    drillHoleType);
            // The preview is set up with the copy before any picking starts, so the dialog can
            // draw into it.
            profilePreviewGenerator.SetProfile(copy, pickedFace, block.InstanceXform, sharedParams, drillType);

            // Hidden before the try so the finally below always shows the block again, even on an
            // early return.
            block.Document.Objects.Hide(block, true);
            try
            {
                // Both point-based types share the same getter and dialog; the dialog is told
                // which one through drillType.
                if (drillType == DrillType.DrillSet || drillType == DrillType.IndivudialDrills)
                {
                    var getPoint = new GetPoint();
                    getPoint.AcceptNothing(true);
                    getPoint.SetCommandPrompt("Pick hole points");
                    // Planar faces constrain picks to their plane; curved faces constrain them to
                    // the face surface itself.
                    if (pickedPlane.IsValid) getPoint.Constrain(pickedPlane, false);
                    else getPoint.Constrain(pickedFace, false);

                    var dialog = new EtoFeaturesCommandPanel(apePersistentSettings, profilePreviewGenerator, drillType,
                        sharedParams, getPoint, copy, pickedFace, inverse);

                    if (dialog.ShowSemiModal(block.Document, RhinoEtoApp.MainWindow) == DialogResult.Ok)
                    {
                        block.Document.Objects.Show(block, true);
                        bool forAll = false;
                        // Counts the references to the block's definition, to learn whether the
                        // change would touch more than this instance.
                        var instances = block.InstanceDefinition.GetReferences(1);
                        int num = instances.Length;
                        // For example, 3 references show "There are 3 instances…": Yes sets
                        // forAll, No keeps it false, and Cancel returns without Modify while the
                        // finally still shows the block.
                        if(num > 1)
                        {
                            var showMessage = Dialogs.ShowMessage("There are " + num + " instances of this part in the document. " +
                                "\rDo you want to apply changes to all of them?", "Warning", ShowMessageButton.YesNoCancel, ShowMessageIcon.Question);
                            if(showMessage == ShowMessageResult.Cancel) { return; }
                            else
                                forAll = (showMessage == ShowMessageResult.Yes);
                        }

                        ApeDefinitionTable.Modify(copy, profile, block, forAll);
                    }
                }
                else if (drillType == DrillType.DrillRow)
                {
                    GetObject getObject = new GetObject();
                    getObject.AcceptNothing(true);
                    getObject.GeometryFilter = ObjectType.Curve;
                    getObject.SetCommandPrompt("Select drill row curve");
                    getObject.Get();

                    // The row dialog receives the face in block-definition space, matching the
                    // inverse-transformed curve it will build.
                    var faceCopy = pickedFace.DuplicateFace(false);
                    faceCopy.Transform(inverse);
                    var dialog = new ApeFeaturesCommandDialog_AddRow(apePersistentSettings, profilePreviewGenerator, drillType,
                        sharedParams, getObject, copy, faceCopy.Faces[0], inverse);

                    if (dialog.ShowSemiModal(block.Document, RhinoEtoApp.MainWindow) == DialogResult.Ok)
                    {
                        block.Document.Objects.Show(block, true);
                        // Row changes are always applied to this block only.
                        ApeDefinitionTable.Modify(copy, profile, block, false);
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are reported on the command line and not rethrown; the finally still
                // runs.
                RhinoApp.WriteLine(e.Message);
            }
            finally
            {
                block.Document.Objects.Show(block, true);
            }
        }

        /// <summary>
        /// Command-line drilling for individual drills and drill sets; other drill types fall
        /// through with no change. Settings are read into OptionDouble objects, and a HoleType list
        /// plus the numeric options are added to a point getter. AddHolesUsingGetPoint is then
        /// retried until holes are placed. Each option click updates and persists the hole type,
        /// rebuilds the options and parameters, and tries again. Any other non-point result returns
        /// without modifying the profile.
        /// </summary>
        public static void AddDrillsScripted(BrepFace pickedFace, Profile3D profile, InstanceObject block,
            UI.apePTPersistentSettings apePersistentSettings, DrillType drillType,
            ProfilePreviewGenerator profilePreviewGenerator)
        {

            //Had to create local functions to convert hole type to index and vice versa because
            //getPoint didn't recognize the variables in HoleType
            int HoleTypeToOptionListIndex(HoleType _holeType) { return (int)_holeType - 1; }
            // Reverses the helper above: list index 0 gives enum value 1, and
            // HoleTypeToOptionListIndex of value 1 gives back 0.
            HoleType OptionListIndexToHoleType(int optionListIndex) { return (HoleType)optionListIndex + 1; }

            // A null face, as PickProfileFace returns when nothing is picked, ends the command at
            // once.
            if (pickedFace == null) return;
            block.InstanceXform.TryGetInverse(out Transform inverse);

            Plane pickedPlane = Plane.Unset;
            pickedFace.TryGetPlane(out pickedPlane);

            //DRILL SETTINGS
            var diameterOption = new OptionDouble(apePersistentSettings.GetDouble(apePersistentSettings.keyPT_Diameter, apePersistentSettings.defaultPT_Diameter));
            var headDiameterOption = new OptionDouble(apePersistentSettings.GetDouble(apePersistentSettings.keyPT_HeadDiameter, apePersistentSettings.defaultPT_HeadDiameter));
            var sinkAngle = new OptionDouble(apePersistentSettings.GetDouble(apePersistentSettings.keyPT_SinkAngle, apePersistentSettings.defaultPT_SinkAngle));
            var boreDepth = new OptionDouble(apePersistentSettings.GetDouble(apePersistentSettings.keyPT_BoreDepth, apePersistentSettings.defaultPT_BoreDepth));
            var depth = new OptionDouble(apePersistentSettings.GetDouble(apePersistentSettings.keyPT_Depth, apePersistentSettings.defaultPT_Depth));
            HoleType drillHoleType = (HoleType)apePersistentSettings.GetInt(apePersistentSettings.keyPT_HoleType, apePersistentSettings.defaultPT_HoleType);
            // Replacing None keeps the index computed below on one of the three listed types.
            if (drillHoleType == HoleType.None) drillHoleType = HoleType.ClearanceHole;
            double rowSpacing = apePersistentSettings.GetDouble(apePersistentSettings.keyPT_Spacing, apePersistentSettings.defaultPT_RowSpacing);
            bool throughAll = apePersistentSettings.GetBool(apePersistentSettings.keyPT_Through, apePersistentSettings.defaultPT_Through);
            bool includeStart = apePersistentSettings.GetBool(apePersistentSettings.keyPT_includeStart,
                apePersistentSettings.defaultPT_includeStart);
            bool includeEnd = apePersistentSettings.GetBool(apePersistentSettings.keyPT_includeEnd,
                apePersistentSettings.defaultPT_includeEnd);

            //Option list selection
            int holeTypeOptionListIndex = HoleTypeToOptionListIndex(drillHoleType);

            try
            {
                // Only the point-based types are handled; DrillRow reaches the finally without any
                // change.
                if (drillType == DrillType.DrillSet || drillType == DrillType.IndivudialDrills)
                {
                    var getPoint = new GetPoint();
                    getPoint.AcceptNothing(true);
                    getPoint.SetCommandPrompt("Pick hole points");
                    if (pickedPlane.IsValid) getPoint.Constrain(pickedPlane, false);
                    else getPoint.Constrain(pickedFace, false);
                    List<string> options = new List<string> { "ClearanceHole", "CountersunkHole", "SteppedHole" };
                    // The list starts on the stored type, and the numeric options for that type
                    // follow it.
                    getPoint.AddOptionList("HoleType", options, holeTypeOptionListIndex);
                    AddHolePickCommandOptions(getPoint, drillHoleType, ref diameterOption, ref headDiameterOption,
                        ref sinkAngle, ref depth, ref boreDepth);

                    // Built from the option values as they stand now; it is rebuilt after every
                    // option change further down.
                    var sharedParams = new SharedFeatureParams(diameterOption.CurrentValue, headDiameterOption.CurrentValue,
                        sinkAngle.CurrentValue, boreDepth.CurrentValue, depth.CurrentValue,
                        rowSpacing, throughAll, includeStart, includeEnd,
                        drillHoleType);
                    var copy = profile.CopyProfile3D();
                    profilePreviewGenerator.SetProfile(copy, pickedFace, block.InstanceXform, sharedParams, drillType);

                    // Hidden only after the getter and preview are ready; the finally shows the
                    // block again on every exit, including the early return inside the loop.
                    block.Document.Objects.Hide(block, true);

                    // A false result means no holes were kept: an option click, Enter before any
                    // point, cancel or an exception.
                    while(!AddHolesUsingGetPoint(getPoint, copy, pickedFace, drillType, inverse, sharedParams, profilePreviewGenerator))
                    {
                        // Only option clicks lead to another try; cancel or nothing ends the
                        // command without Modify.
                        if (getPoint.Result() != GetResult.Option) return;
                        // -1 means a numeric option was edited; Rhino has already stored the typed
                        // value in the matching OptionDouble.
                        var newOptionIndex = getPoint.Option().CurrentListOptionIndex;

                        if (newOptionIndex != -1)
                        {
                            holeTypeOptionListIndex = newOptionIndex;
                            drillHoleType = OptionListIndexToHoleType(holeTypeOptionListIndex);
                            // The enum value is persisted, not the list index, so the next run
                            // reads it back through the same conversion.
                            apePersistentSettings.SetInt(apePersistentSettings.keyPT_HoleType, (int)drillHoleType);
                        }
                        // All three branches rebuild the same way for the new type; an index
                        // outside 0 to 2 leaves the options as they were.
                        if (holeTypeOptionListIndex == 0)
                        {
                            getPoint.ClearCommandOptions();
                            getPoint.AddOptionList("HoleType", options, holeTypeOptionListIndex);
                            AddHolePickCommandOptions(getPoint, drillHoleType, ref diameterOption, ref headDiameterOption,
                                ref sinkAngle, ref depth, ref boreDepth);
                        }
                        else if (holeTypeOptionListIndex == 1)
                        {
                            getPoint.ClearCommandOptions();
                            getPoint.AddOptionList("HoleType", options, holeTypeOptionListIndex);
                            AddHolePickCommandOptions(getPoint, drillHoleType, ref diameterOption, ref headDiameterOption,
                                ref sinkAngle, ref depth, ref boreDepth);
                        }
                        else if (holeTypeOptionListIndex == 2)
                        {
                            getPoint.ClearCommandOptions();
                            getPoint.AddOptionList("HoleType", options, holeTypeOptionListIndex);
                            AddHolePickCommandOptions(getPoint, drillHoleType, ref diameterOption, ref headDiameterOption,
                                ref sinkAngle, ref depth, ref boreDepth);
                        }
                        // Rebuilt so the next pass uses the current type and any numeric values
                        // the user just typed.
                        sharedParams = new SharedFeatureParams(diameterOption.CurrentValue, headDiameterOption.CurrentValue,
                        sinkAngle.CurrentValue, boreDepth.CurrentValue, depth.CurrentValue,
                        rowSpacing, throughAll, includeStart, includeEnd,
                        drillHoleType);

                    }
                    // Reached only after at least one hole was placed; the copy is applied to this
                    // block only.
                    ApeDefinitionTable.Modify(copy, profile, block, false);

                }
            }
            catch (Exception e)
            {
                RhinoApp.WriteLine(e.Message);
            }
            finally
            {
                block.Document.Objects.Show(block, true);
            }
        }

        /// <summary>
        /// Runs one placement session. The first Get must return a point; otherwise it returns
        /// false so the caller can read getPoint.Result(). Each point becomes a plane on the face,
        /// normal reversed and mapped into definition space. Individual drills add a preview hole
        /// per plane; a drill set creates one template hole on the first point and then adds each
        /// plane to the preview. Returns true when the session ends with at least one plane and was
        /// not cancelled.
        /// </summary>
        public static bool AddHolesUsingGetPoint(GetPoint getPoint, Profile3D copyOfProfile, BrepFace pickedFace, DrillType drillType,
            Transform inverse, SharedFeatureParams sharedParams,
            ProfilePreviewGenerator previewGenerator)
        {
            getPoint.Get();
            GetResult res = getPoint.Result();
            if (res != GetResult.Point)
                return false;

            var planes = new List<Plane>();
            Hole tempHole = null;
            try
            {
                while (res == GetResult.Point)
                {
                    // Options are removed after the first point, so the hole type and sizes stay
                    // fixed for the rest of the session.
                    getPoint.ClearCommandOptions();
                    Point3d point = getPoint.Point();
                    // The closest surface parameters give the face normal at the picked spot,
                    // including on curved faces.
                    pickedFace.ClosestPoint(point, out double u, out double v);
                    Vector3d normal = pickedFace.NormalAt(u, v);
                    normal.Reverse(); //Apparently even on non-flipped faces, NormalAt() returns an inverted normal
                    Plane profilePlane = new Plane(point, normal);
                    // Moved into block-definition space so the hole lines up with the profile copy
                    // rather than the placed instance.
                    profilePlane.Transform(inverse);
                    planes.Add(profilePlane);

                    if (drillType == DrillType.IndivudialDrills)
                    {
                        // Each pick becomes its own hole built from the current shared parameters.
                        var hole = CreateHole(profilePlane, copyOfProfile, sharedParams);
                        previewGenerator.AddHole(hole);
                    }
                    else if (drillType == DrillType.DrillSet)
                    {
                        if (tempHole == null)
                        {
                            // The template hole sits on WorldXY, and the drill set starts with no
                            // planes; the planes arrive one at a time through AddPlane.
                            tempHole = CreateHole(Plane.WorldXY, sharedParams.HoleType, copyOfProfile, sharedParams.Diameter, sharedParams.HeadDiameter,
                                        sharedParams.SinkAngle, sharedParams.Depth, sharedParams.BoreDepth, sharedParams.ThroughAll);
                            previewGenerator.AddDrillSet(new DrillSet(new List<Plane>(), tempHole));
                        }
                        previewGenerator.AddPlane(profilePlane);
                    }

                    res = getPoint.Get();
                    // Cancel discards every plane picked so far, so the method returns false and
                    // the caller sees a Cancel result.
                    if (res == GetResult.Cancel)
                    {
                        planes.Clear();
                        break;
                    }
                }
                // For example, three points followed by Enter gives 3 > 0, so true.
                return planes.Count > 0;
            }
            catch(Exception e)
            {
            }
            // An exception inside the loop is swallowed and treated as nothing placed.
            return false;
        }

        /// <summary>
        /// Unpacks the shared parameters into the full overload.
        /// </summary>
        private static Hole CreateHole(Plane planeOfHole, Profile3D profileCopy, SharedFeatureParams sharedFeatureParams)
        {
            return CreateHole(planeOfHole, sharedFeatureParams.HoleType, profileCopy,
                              sharedFeatureParams.Diameter, sharedFeatureParams.HeadDiameter,
                              sharedFeatureParams.SinkAngle, sharedFeatureParams.Depth,
                              sharedFeatureParams.BoreDepth, sharedFeatureParams.ThroughAll);
        }

        /// <summary>
        /// Returns null for None or any value outside the three known hole types.
        /// </summary>
        private static Hole CreateHole(Plane planeOfHole, HoleType holeType, Profile3D profileCopy, double _diameter,
            double _headDiameter, double _sinkAngle, double _depth, double _boreDepth, bool _throughAll)
        {
            // throughAll reaches every hole type, while sinkAngle is used only by countersunk
            // holes and boreDepth only by stepped ones.
            if (holeType == HoleType.ClearanceHole)
            {
                return new ClearanceHole(planeOfHole, _diameter, _depth, _throughAll);
            }
            else if (holeType == HoleType.CountersunkHole)
            {
                return new CountersunkHole(planeOfHole, _diameter, _headDiameter, _sinkAngle, _depth, _throughAll);
            }
            else if (holeType == HoleType.SteppedHole)
            {
                return new SteppedHole(planeOfHole, _diameter, _headDiameter, _boreDepth, _depth, _throughAll);
            }

            return null;
        }

        /// <summary>
        /// Reads the result of a getObject on which the caller has already called Get; it does not
        /// call Get itself. Cancel clears the preview and returns false. A picked curve is moved
        /// into definition space and turned into a DrillRow using the shared spacing and include
        /// flags, and the row is added to the preview. A GetOption prompt then asks for
        /// confirmation, and true comes back unless that prompt is cancelled.
        /// </summary>
        public static bool GetDrillRowCurve(GetObject getObject, Profile3D copy, BrepFace pickedFace, Transform inverse,
            SharedFeatureParams sharedParams,
            ProfilePreviewGenerator previewGenerator)
        {
            if(getObject.CommandResult() == Result.Cancel)
            {
                previewGenerator.Clear();
                return false;
            }
            if (getObject.Result() == GetResult.Object)
            {
                var curve = getObject.Object(0)?.Curve();
                // Moves the curve into block-definition space to match the face passed in.
                curve.Transform(inverse);

                Hole hole = null;
                if (sharedParams.HoleType == HoleType.ClearanceHole)
                {
                    hole = new ClearanceHole(Plane.WorldXY, sharedParams.Diameter, sharedParams.Depth, sharedParams.ThroughAll);
                }
                else if (sharedParams.HoleType == HoleType.CountersunkHole)
                {
                    hole = new CountersunkHole(Plane.WorldXY, sharedParams.Diameter,
                        sharedParams.HeadDiameter, sharedParams.SinkAngle, sharedParams.Depth, sharedParams.ThroughAll);
                }
                else if (sharedParams.HoleType == HoleType.SteppedHole)
                {
                    hole = new SteppedHole(Plane.WorldXY, sharedParams.Diameter,
                        sharedParams.HeadDiameter, sharedParams.BoreDepth, sharedParams.Depth, sharedParams.ThroughAll);
                }

                // Unlike the scripted branch of AddDrills, spacing and include flags come from the
                // shared parameters.
                var drillRow = new DrillRow(pickedFace, curve, sharedParams.RowSpacing, sharedParams.IncludeStart, sharedParams.IncludeEnd, hole);

                previewGenerator.AddDrillSet(drillRow);
                GetOption getOption = new GetOption();
                getOption.AcceptNothing(true);
                getOption.SetCommandPrompt("AddRow");
                getOption.Get();
                // Enter is accepted by this prompt, so anything but cancel counts as confirming
                // the row.
                if (getOption.CommandResult() != Result.Cancel)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Extrudes a 2D profile into a new 3D profile placed by xForm. The user picks a point or
        /// types a length along the normal of the transformed XY plane, or picks a linear curve as
        /// the path. A dynamic preview draws the extrusion to one side or both. The resulting
        /// line's ends give back and front planes, which are mapped back through the inverse of
        /// xForm, passed to Profile3D.Create and added to the document with xForm.
        /// </summary>
        public static void CreateProfileInteractively(Rhino.RhinoDoc doc, Profile2D profile2D, Transform xForm, PersistentSettings settings)
        {
            Plane referencePlaneForPath = new Plane(Plane.WorldXY);
            referencePlaneForPath.Transform(xForm);

            // A unit-long line from the transformed origin along its normal; point picks are
            // constrained to it.
            Line extrusionPath = new Line(referencePlaneForPath.Origin, referencePlaneForPath.Normal);
            settings.TryGetBool("extrudeBothSides", out bool bothSides);

            // Only used in the prompt, where it always shows as 0.
            double extrusionLength = 0.0;

            var extrudeBothSidesToggle = new OptionToggle(bothSides, "No", "Yes");
            GetPoint getPoint = new GetPoint();
            // Option indices are kept to tell later which option the user clicked.
            int bothSideToggleOption = getPoint.AddOptionToggle("BothSides", ref extrudeBothSidesToggle);
            int extrusionPathOption = getPoint.AddOption("FromCurve");
            getPoint.SetCommandPrompt($"Extrusion Length <{Math.Round(extrusionLength, 2)}> or Seclect Point");
            getPoint.Constrain(extrusionPath);

            //Add extrusion extents display;
            getPoint.DynamicDraw += (sender, e) =>
            {
                // One side: the extrusion runs from the origin to the cursor, so a cursor 5 units
                // along the normal previews a 5-deep extrusion.
                if (!extrudeBothSidesToggle.CurrentValue)
                {
                    extrusionPath = new Line(referencePlaneForPath.Origin, e.CurrentPoint);
                    // Invalid when the cursor sits on the origin (zero length); nothing is drawn
                    // then.
                    if (!extrusionPath.IsValid)
                        return;

                    // The outline is duplicated so transforming it does not move the profile's own
                    // curve.
                    var curveA = profile2D.CurrentMember.OutlineCurve.DuplicateCurve();
                    curveA.Transform(xForm);
                    var brepA = Surface.CreateExtrusion(curveA, extrusionPath.Direction)?.ToBrep();
                    e.Display.DrawBrepWires(brepA, Color.Blue);

                }
                else
                {
                    // Both sides: with the cursor 4 units away, the front point lands at +4 and
                    // the back at −4 along the normal, 8 in total.
                    double offsetDistance = referencePlaneForPath.Origin.DistanceTo(e.CurrentPoint);

                    Point3d backPoint = new Point3d(referencePlaneForPath.Origin) + new Vector3d(-referencePlaneForPath.Normal) * offsetDistance;
                    Point3d frontPoint = new Point3d(referencePlaneForPath.Origin) + new Vector3d(referencePlaneForPath.Normal) * offsetDistance;

                    var linePath = new Line(referencePlaneForPath.Origin, frontPoint);
                    var linePath1 = new Line(referencePlaneForPath.Origin, backPoint);

                    if (!linePath.IsValid || !linePath1.IsValid)
                        return;

                    var curveA = profile2D.CurrentMember.OutlineCurve.DuplicateCurve();
                    curveA.Transform(xForm);
                    var brepA = Surface.CreateExtrusion(curveA, linePath.Direction)?.ToBrep();
                    var brepB = Surface.CreateExtrusion(curveA, linePath1.Direction)?.ToBrep();

                    e.Display.DrawBrepWires(brepA, Color.Blue);
                    e.Display.DrawBrepWires(brepB, Color.Blue);

                    // Stored in the captured variable, which is the same variable GetExtrusionLine
                    // later receives by ref.
                    extrusionPath = new Line(frontPoint, backPoint);
                }
            };

            // Plane is a struct, so these are independent copies and moving one leaves the other
            // and the reference plane unchanged.
            Plane backPlane = referencePlaneForPath;
            Plane frontPlane = referencePlaneForPath;

                // Repeats until a point or number defines the line, or until the FromCurve branch
                // breaks out.
                while (!CommandHelper.GetExtrusionLine(getPoint, ref extrudeBothSidesToggle, referencePlaneForPath, ref extrusionPath))
                {
                    if (getPoint.Result() == GetResult.Option)
                    {
                        // FromCurve: the user picks a straight curve, and the line from its start
                        // to its end becomes the path.
                        if (getPoint.Option().Index == extrusionPathOption)
                        {
                            GetObject getObject = new GetObject();
                            // Only curves that are linear within the model tolerance can be
                            // selected.
                            getObject.SetCustomGeometryFilter((x, y, z) =>
                            {
                                var curve = y as Curve;
                                if (curve is null)
                                    return false;
                                return curve.IsLinear(doc.ModelAbsoluteTolerance);
                            });

                            getObject.SetCommandPrompt("Select Extrusion Path");
                            getObject.AcceptNothing(false);
                            getObject.Get();
                            // Cancelling the curve pick creates no profile.
                            if (getObject.CommandResult() != Result.Success)
                                return;

                            var extrusionCurve = getObject.Object(0)?.Curve();
                            extrusionPath = new Line(extrusionCurve.PointAtStart, extrusionCurve.PointAtEnd);
                            break;
                        }
                        else if (getPoint.Option().Index != bothSideToggleOption)
                        {
                            return;
                        }
                    }
                    else
                    {
                        // Cancel or any other result ends the command without creating a profile.
                        return;
                    }
                }
            // Back plane moves to the path start and front plane to its end; with the both-sides
            // pick at distance 4, that is −4 and +4 along the normal.
            backPlane.Translate(extrusionPath.From - backPlane.Origin);
            frontPlane.Translate(extrusionPath.To - frontPlane.Origin);
            // The planes are brought back into profile space so Profile3D.Create can work against
            // WorldXY; AddToDocument then applies xForm again.
            xForm.TryGetInverse(out var invXform);
            backPlane.Transform(invXform);
            frontPlane.Transform(invXform);

            Profile3D p = Profile3D.Create(profile2D, Plane.WorldXY, backPlane, frontPlane, doc.ModelUnitSystem);
            p.AddToDocument(doc, xForm, doc.CreateDefaultAttributes(), null);
        }

        public static void GetProfileFromExtrusion(Extrusion extrusion)
        {
            
        }

        /// <summary>
        /// Runs one Get that accepts a point or a typed number and turns it into the extrusion
        /// line. A point gives a line from the origin to the point, or a symmetric line around the
        /// origin when both sides are on. A number n gives a line of length n along the normal, or
        /// from −n to +n. Any other result returns false and leaves extrusionLine unchanged, so the
        /// caller can inspect getPoint.Result().
        /// </summary>
        private static bool GetExtrusionLine(GetPoint getPoint, ref OptionToggle bothSideToggle, Plane referencePlane,
            ref Line extrusionLine)
        {
            // Typed numbers are accepted, zero is not.
            getPoint.AcceptNumber(true, false);

            double extrusionLength = 0.0;

            GetResult res = getPoint.Get();

            if (res == GetResult.Point)
            {
                if (!bothSideToggle.CurrentValue)
                {
                    // The getter is constrained to the normal line, so this runs along the normal
                    // from the origin.
                    extrusionLine = new Line(referencePlane.Origin, getPoint.Point());
                }
                else
                {
                    // A point 3 units from the origin gives a line from −3 to +3, 6 long.
                    double offsetDistance = referencePlane.Origin.DistanceTo(getPoint.Point());

                    Point3d backPoint = new Point3d(referencePlane.Origin) + new Vector3d(-referencePlane.Normal) * offsetDistance;
                    Point3d frontPoint = new Point3d(referencePlane.Origin) + new Vector3d(referencePlane.Normal) * offsetDistance;

                    extrusionLine = new Line(backPoint, frontPoint);
                }
                extrusionLength = extrusionLine.Length;
                return true;
            }
            else if (res == GetResult.Number)
            {
                extrusionLength = getPoint.Number();

                if (!bothSideToggle.CurrentValue)
                {
                    // A negative length such as −5 yields a line ending 5 units against the
                    // normal.
                    if (extrusionLength < 0)
                    {
                        extrusionLine = new Line(referencePlane.Origin, referencePlane.Normal, extrusionLength);
                    }
                    else
                    {
                        extrusionLine = new Line(referencePlane.Origin, referencePlane.Normal, extrusionLength);
                    }
                }
                else
                {
                    // Typing 10 gives back at −10 and front at +10, 20 in total; a negative number
                    // swaps the two ends.
                    Point3d backPoint = new Point3d(referencePlane.Origin) + new Vector3d(-referencePlane.Normal) * extrusionLength;
                    Point3d frontPoint = new Point3d(referencePlane.Origin) + new Vector3d(referencePlane.Normal) * extrusionLength;

                    extrusionLine = new Line(backPoint, frontPoint);
                }
                return true;
            }

            // Cancel, an option click or nothing all return false; the caller decides what to do
            // from getPoint.Result().
            return false;
        }
    }
}
