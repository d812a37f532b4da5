/*
 * Command that adds individual drill holes to a profile block. After a developer-license check,
 * the user picks a block instance and its definition is looked up in ApeDefinitionTable. If that
 * definition's element is a Profile3D, the user picks a face. Holes are then added interactively
 * or by script, with a ProfilePreviewGenerator showing the cut shape.
 */
using System.Drawing;

using ApeCommon.Data.Tables;

using AdaptiveProfiles.UI;

using Profiles.Core.Profile;

using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;

using Soltavex.Ape.RhinoUtils.Utilities;

namespace AdaptiveProfiles.Commands
{
    public class apeAddProfileHole : Command
    {
        public apeAddProfileHole()
        {
            Instance = this;
        }

        ///<summary>The only instance of the apeAddProfileHole command.</summary>
        public static apeAddProfileHole Instance
        {
            get; private set;
        }

        public override string EnglishName => "apeAddProfileHole";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Without a developer license the command stops at once with Failure.
            if (!ApeCommon.Instances.SoltavexApePlugin.HasDeveloperLicense())
            {
                RhinoApp.WriteLine("This command needs Developer License to run");
                return Result.Failure;
            }

            var objrefSelectProfile = Get.GetObject(doc, "Select profile block", ObjectType.InstanceReference);
            // Fails when nothing is picked or the pick is not a block instance.
            if (!(objrefSelectProfile?.Object() is InstanceObject profileInstance))
                return Result.Failure;

            var profileDef = ApeDefinitionTable.GetFromIDefIndex(profileInstance.InstanceDefinition.Index);
            if (profileDef == null)
                return Result.Failure;


            // Settings object created for this run and handed to the drill helper.
            var currPersistentSettings = new apePTPersistentSettings(this);

            if(profileDef.ElementBase is Profile3D profile)
            {
                var face = CommandHelper.PickProfileFace(doc, profile, profileInstance.InstanceXform, "Select face for hole", Color.Pink);
                // The using block disposes the preview even if the helper throws, which disables
                // its conduit and removes its parameter handler.
                using (ProfilePreviewGenerator profilePreview = new ProfilePreviewGenerator())
                {
                    // Run mode picks the helper; both are given IndivudialDrills, so holes are
                    // tracked one by one.
                    if (mode == RunMode.Interactive)
                    {
                        CommandHelper.AddDrillsInteractive(face, profile, profileInstance, currPersistentSettings, DrillType.IndivudialDrills, profilePreview);
                    }
                    else
                    {
                        CommandHelper.AddDrillsScripted(face, profile, profileInstance, currPersistentSettings, DrillType.IndivudialDrills, profilePreview);
                    }
                }
                 
            }


            // Also reached when the definition holds no Profile3D, so that case reports Success
            // too.
            return Result.Success;

        }
    }


}
