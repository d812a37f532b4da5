/*
 * Rhino command that lets a developer-licensed user pick a profile block and subtract solid breps
 * or extrusions from it. The block's definition is looked up in ApeDefinitionTable, and when its
 * element is a Profile3D each cutter is mapped into the block's local space, wrapped in a
 * GenericCutter feature and added to a copy of the profile. The copy is then written back through
 * ApeDefinitionTable.Modify, either for this instance or for every instance. The DeleteInput
 * choice is stored in the command settings between runs.
 */
using ApeCommon.Data;
using ApeCommon.Data.Tables;
using ApeCommon.Elements;
using ApeCommon.Elements.Features;
using static ApeCommon.Instances;
using Profiles.Core.Profile;
using Soltavex.Ape.RhinoUtils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AdaptiveProfiles.Commands
{
    [System.Runtime.InteropServices.Guid("2F0A53E3-179E-40A7-9EBF-C608E98CE73D")]
    public class apeSubtractVolume : Rhino.Commands.Command
    {
        public apeSubtractVolume()
        {
            // Rhino only creates one instance of each command class defined in a
            // plug-in, so it is safe to store a refence in a static property.
            Instance = this;
        }

        ///<summary>The only instance of this command.</summary>
        public static apeSubtractVolume Instance { get; private set; }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName => "apeSubtractSolid";

        protected override Rhino.Commands.Result RunCommand(Rhino.RhinoDoc doc, Rhino.Commands.RunMode mode)
        {
            if (!SoltavexApePlugin.HasDeveloperLicense())
            {
                Rhino.RhinoApp.WriteLine("This command needs Developer License to run");
                return Rhino.Commands.Result.Failure;
            }

            var rObj = Soltavex.Ape.RhinoUtils.Utilities.Get.GetObject(doc, "Select profile block", Rhino.DocObjects.ObjectType.InstanceReference, preselect: true);
            if (!(rObj?.Object() is Rhino.DocObjects.InstanceObject iBlockObject))
            {
                return Rhino.Commands.Result.Failure;
            }
            var apeDefinition = ApeDefinitionTable.GetFromIDefIndex(iBlockObject.InstanceDefinition.Index);
            if (apeDefinition == null)
            {
                return Rhino.Commands.Result.Failure;
            }

            // Cutters are picked in world coordinates, but the profile lives in the block
            // definition's space, so the inverse of the instance transform is needed to bring each
            // cutter into that space.
            var xForm = iBlockObject.InstanceXform;
            xForm.TryGetInverse(out var inverseTranformation);

            if (apeDefinition.ElementBase is Profile3D profile)
            {
                Rhino.Input.Custom.GetObject go = new Rhino.Input.Custom.GetObject();
                go.SetCommandPrompt(Soltavex.Ape.UI.PromptMessages.profileTool_Commands_Subtract);
                // Restricts picking to closed solids, using the same test as GenericCutterFilter.
                go.SetCustomGeometryFilter(GenericCutterFilter);
                go.EnablePreSelect(true, true);



                // Starts the toggle from the value saved at the end of the last run that applied a
                // subtraction.
                base.Settings.TryGetBool("DeleteInput", out bool deleteInput);
                Rhino.Input.Custom.OptionToggle deleteInputOption = new Rhino.Input.Custom.OptionToggle(deleteInput, "No", "Yes");
                go.AddOptionToggle("DeleteInput", ref deleteInputOption);

                // Asks for at least one object, with no upper limit. Clicking the DeleteInput
                // toggle returns Option, so the loop prompts again until objects are picked or the
                // user cancels.
                go.GetMultiple(1, 0);
                while (go.Result() == Rhino.Input.GetResult.Option)
                {
                    go.GetMultiple(1, 0);
                }
                if (go.CommandResult() != Rhino.Commands.Result.Success)
                    return go.CommandResult();

                // The RhinoObjects are kept so that their ids can be used for deletion later.
                List<Rhino.DocObjects.RhinoObject> inputObjects = go.Objects().Select(x => x.Object()).ToList();

                List<Rhino.Geometry.Brep> breps = new List<Rhino.Geometry.Brep>();

                foreach (var input in inputObjects)
                {
                    if (input.Geometry is Rhino.Geometry.Brep brep)
                    {
                        breps.Add(brep);
                    }
                    else if (input.Geometry is Rhino.Geometry.Extrusion extrusion)
                    {
                        // Extrusions are converted so that every cutter can be handled as a Brep.
                        breps.Add(extrusion.ToBrep());
                    }
                }

                // Works on a copy because Modify receives both the edited profile and the
                // original.
                var newProfile3D = profile.CopyProfile3D();

                // When no usable geometry was picked, nothing is modified and the DeleteInput
                // setting is not saved.
                if (breps.Count > 0)
                {
                    foreach (var brep in breps)
                    {
                        brep.Transform(inverseTranformation);
                        GenericCutter cutter = new GenericCutter(brep);
                        newProfile3D.AddFeature(cutter);
                    }


                    bool applyForAll = false;
                    // The dialog appears only when the definition has more than one reference. For
                    // example, with 3 references, Yes applies the change to all of them, No limits
                    // it to the picked block, and Cancel ends the command before any change is
                    // made.
                    int directOccurrences = iBlockObject.InstanceDefinition.GetReferences(1).Length;
                    if (directOccurrences > 1)
                    {
                        var result = Rhino.UI.Dialogs.ShowMessage($"There are {directOccurrences} instances of this part in the document. \rDo you want to apply changes to all of them?",
                            "Warning", Rhino.UI.ShowMessageButton.YesNoCancel, Rhino.UI.ShowMessageIcon.Warning);
                        if (result == Rhino.UI.ShowMessageResult.Cancel)
                        {
                            return Rhino.Commands.Result.Cancel;
                        }
                        else if (result == Rhino.UI.ShowMessageResult.No)
                        {
                            applyForAll = false;
                        }
                        else if (result == Rhino.UI.ShowMessageResult.Yes)
                        {
                            applyForAll = true;
                        }
                    }
                    ApeDefinitionTable.Modify(newProfile3D, profile, iBlockObject, applyForAll);
                    if (deleteInputOption.CurrentValue)
                    {
                        // Removes the cutter objects only after the profile has been modified.
                        doc.Objects.Delete(inputObjects.Select(x => x.Id), true);
                    }
                    base.Settings.SetBool("DeleteInput", deleteInputOption.CurrentValue);
                }
            }
            return Rhino.Commands.Result.Success;
        }

        /// <summary>
        /// Accepts a Brep or an Extrusion only when it is solid. Extrusions are converted to a Brep
        /// just for the IsSolid test, and every other geometry type is rejected.
        /// </summary>
        private bool GenericCutterFilter(Rhino.DocObjects.RhinoObject rObj, Rhino.Geometry.GeometryBase geometry, Rhino.Geometry.ComponentIndex componentIndex)
        {
            if (geometry is Rhino.Geometry.Brep brep)
            {
                return brep.IsSolid;
            }
            else if (geometry is Rhino.Geometry.Extrusion extrusion)
            {
                return extrusion.ToBrep().IsSolid;
            }
            return false;
        }
    }
}
