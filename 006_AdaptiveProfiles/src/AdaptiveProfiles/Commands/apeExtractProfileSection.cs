using static ApeCommon.Instances;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using System;
using System.Linq;
using Soltavex.Ape.RhinoUtils;
using ApeCommon.Data.Tables;
using ApeCommon.Elements;
using Profiles.Core.Profile;

namespace AdaptiveProfiles.Commands
{
    [System.Runtime.InteropServices.Guid("86443E8A-AD62-4C80-B8C3-FA14001297BE")]
    public class apeExtractProfileSection : Command
    {
        public apeExtractProfileSection()
        {
            // Rhino only creates one instance of each command class defined in a
            // plug-in, so it is safe to store a refence in a static property.
            Instance = this;
        }

        ///<summary>The only instance of this command.</summary>
        public static apeExtractProfileSection Instance { get; private set; }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName => "apeExtractProfileSection";

        /// <summary>
        /// Checks the licence, then the block pick, then the table lookup, each ending with
        /// Failure; success is returned even when the definition holds no 3D profile or section.
        /// </summary>
        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if (!SoltavexApePlugin.HasDeveloperLicense())
            {
                RhinoApp.WriteLine("This command needs Developer License to run");
                return Result.Failure;
            }

            // Only instance references qualify, and an object chosen before the command starts is
            // accepted too.
            var rObj = Soltavex.Ape.RhinoUtils.Utilities.Get.GetObject(doc, "Select profile block", ObjectType.InstanceReference, preselect: true);
            if (!(rObj?.Object() is InstanceObject iBlockObject))
            {
                return Result.Failure;
            }
            // Profile data is keyed by the block definition index, so every copy of the block
            // resolves to the same definition.
            var apeDefinition = ApeDefinitionTable.GetFromIDefIndex(iBlockObject.InstanceDefinition.Index);
            if(apeDefinition==null)
            {
                return Result.Failure;
            }
            if (apeDefinition.ElementBase is Profile3D profile)
            {
                if (profile.ProfileSection is Profile2D profileSection)
                {
                    // The section is placed using the block's own transform, so it lands where the
                    // selected copy sits rather than at the definition origin.
                    profileSection.AddToDocument(doc, iBlockObject.InstanceXform, doc.CreateDefaultAttributes(),
                    ApeDefinitionTable.GetIDefIndex);
                }
            }
            return Result.Success;
        }
    }
}
