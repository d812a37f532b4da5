/*
 * Command that renames a 2D profile section and runs only with a developer license. After the user
 * picks a block whose definition holds a Profile2D and enters a new name, a renamed copy replaces
 * the original through the definition table. Every definition whose Profile3D uses the original
 * section is collected, matched by section Id. On confirmation, each one's block definition is
 * renamed to a free name built from the new name.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.UI;

using ApeCommon.Data.Tables;
using static ApeCommon.Instances;

namespace AdaptiveProfiles.Commands
{
    public class apeChangeProfileSectionName : Command
    {
        public apeChangeProfileSectionName()
        {
            Instance = this;
        }

        public static apeChangeProfileSectionName Instance { get; private set; }

        public override string EnglishName
        {
            get { return "apeChangeProfileSectionName"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            if(!SoltavexApePlugin.HasDeveloperLicense())
            {
                RhinoApp.WriteLine("This command needs Developer License to run");
                return Result.Failure;
            }
            var inObj = Soltavex.Ape.RhinoUtils.Utilities.Get.GetObject(doc, "Select profile 2D block", ObjectType.InstanceReference, true, true, false, null)?.Object() as InstanceObject;
            if (inObj == null) return Result.Failure;

            var def = ApeCommon.Data.Tables.ApeDefinitionTable.GetFromIDefIndex(inObj.InstanceDefinition.Index);
            if (def == null) return Result.Failure;
            var profile = def.ElementBase as Profiles.Core.Profile.Profile2D;
            if (profile != null)
            {
                string name;
                // Cancelling the edit box returns Failure; an unchanged name falls through to
                // Success without edits.
                bool isOk = Dialogs.ShowEditBox("Profile Name", "Please enter the new Profile Section Name", profile.Name, false, out name);
                if (isOk == false) return Result.Failure;

                if (profile.Name != name)
                {
                    
                    // The original object is left untouched; Modify receives the renamed copy
                    // together with the original and the picked instance.
                    var profile2D = profile.Copy() as Profiles.Core.Profile.Profile2D;
                    profile2D.Name = name;

                    ApeDefinitionTable.Modify(profile2D, profile, inObj, true);

                    List<ApeCommon.Data.ApeDefinition> affectProfile3Ds = new List<ApeCommon.Data.ApeDefinition>();
                    for (int ip = 0; ip < ApeDefinitionTable.Count; ip++)
                    {
                        var d = ApeDefinitionTable.Instance[ip];
                        var profile3D = d.ElementBase as Profiles.Core.Profile.Profile3D;
                        // Matching uses the Id of the original profile object, not of the renamed
                        // copy.
                        if (profile3D != null && profile3D.ProfileSection.Id == profile.Id)
                            affectProfile3Ds.Add(d);
                    }

                    if (affectProfile3Ds.Count > 0)
                    {
                        var confirm = Dialogs.ShowMessage("There are Profile3D elements that use this 2D section. \rDo you want to rename the blocks accordingly?", "Warning", ShowMessageButton.YesNo, ShowMessageIcon.Question);

                        if (confirm == ShowMessageResult.Yes)
                        {
                            foreach (var affectedProfile3D in affectProfile3Ds)
                            {
                                var instanceDef = affectedProfile3D.GetInstanceDefinition();
                                if (instanceDef != null)
                                {
                                    // The free name is asked for anew for each definition, so
                                    // after the first block takes the new name, later ones get
                                    // further unused names derived from it.
                                    var unusedName = doc.InstanceDefinitions.GetUnusedInstanceDefinitionName(name);
                                    doc.InstanceDefinitions.Modify(instanceDef, unusedName, instanceDef.Description, true);
                                }
                            }
                        }
                    }
                }
            }

            // A picked block whose definition does not hold a Profile2D also ends here with
            // Success.
            return Result.Success;
        }
    }
}
