/*
 * Rhino command that asks for a block instance, finds the definition record behind it and, when
 * that record holds a 3D profile, lets the user pick a face and place holes on it interactively.
 * The DrillRow choice is read from the command's saved settings, offered as a DrillSet/DrillRow
 * toggle, and written back at the end.
 */
using System;
using System.Drawing;
using System.Linq;

using Rhino;
using Rhino.Commands;
using Rhino.Input;
using Rhino.DocObjects;
using AdaptiveProfiles.UI;
using Profile = Profiles.Core.Profile;


namespace AdaptiveProfiles.Commands
{
    [CommandStyle(Style.ScriptRunner)]
    public class apeAddDrillSet : Command
    {
        public apeAddDrillSet()
        {
            Instance = this;
        }

        public static apeAddDrillSet Instance { get; private set; }

        public override string EnglishName
        {
            get { return "apeAddDrillSet"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            var inObj = Soltavex.Ape.RhinoUtils.Utilities.Get.GetObject(doc, "Select block", ObjectType.InstanceReference, true, true, false, null)?.Object() as InstanceObject;
            if (inObj == null) return Result.Failure;

            var def = ApeCommon.Data.Tables.ApeDefinitionTable.GetFromIDefIndex(inObj.InstanceDefinition.Index);
            if (def == null) return Result.Failure;

            apePTPersistentSettings settings = new apePTPersistentSettings(this);

            bool hasDrillRow = false;
            Settings.TryGetBool("DrillRow", out hasDrillRow);
            // The prompt's return value is not checked; the command goes on with whatever
            // hasDrillRow holds afterwards.
            RhinoGet.GetBool("Drill Options", true, "DrillSet", "DrillRow", ref hasDrillRow);

            DrillType drillType = DrillType.DrillSet;

            if (hasDrillRow) drillType = DrillType.DrillRow;

            var profile = def.ElementBase as Profile.Profile3D;
            // A block that does not hold a Profile3D skips face picking but still saves the
            // setting and returns Success.
            if (profile != null)
            {
                var pickedFace = CommandHelper.PickProfileFace(doc, profile, inObj.InstanceXform, "Select face for hole", Color.Pink);

                // The preview generator is disposed once interactive placement returns.
                using (ProfilePreviewGenerator previewGenerator = new ProfilePreviewGenerator())
                {
                    CommandHelper.AddDrillsInteractive(pickedFace, profile, inObj, settings, drillType, previewGenerator);
                }
            }

            Settings.SetBool("DrillRow", hasDrillRow);

            return Result.Success;
        }
    }


}
