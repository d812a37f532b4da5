/*
 * Lets the user insert a block that is registered as an Ape definition, either at a picked point
 * or through Rhino's interactive Insert command. The user can first edit the block's parameters,
 * which builds a new instance definition that is inserted in its place. The EditParameters and
 * DynamicInsertion toggles start from the values saved in the command settings, and the chosen
 * values are written back there after a successful insertion.
 */
using ApeCommon;
using ApeCommon.Data;
using ApeCommon.Data.Tables;
using ApeCommon.Elements;
using Soltavex.Ape.CommonUtils;
using Soltavex.Ape.FileManagement;
using Soltavex.Ape.RhinoUtils;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;

namespace Soltavex.Ape.Commands.Insert
{
    [CommandStyle(Style.ScriptRunner)]
    public class apeInsert : Command
    {
        public apeInsert()
        {
            Instance = this;
        }
        public static apeInsert Instance
        {
            get; private set;
        }

        public override string EnglishName => "apeInsert";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Both flags are overwritten by the stored settings and then by the toggles, so these
            // initial values only matter when nothing has been stored yet.
            bool allowEdit = false;
            bool dynamic = false;
            if (!SoltavexApePlugIn.Instance.HasDeveloperLicense())
            {
                RhinoApp.WriteLine("This command needs Developer License to run");
                return Result.Failure;
            }

            Settings.TryGetBool("allowEdit", out allowEdit);
            Settings.TryGetBool("dynIns", out dynamic);
            
            GetString gs = new GetString();
            gs.SetCommandPrompt("Name of block");
            gs.AcceptNothing(false);
            OptionToggle editOption = new OptionToggle(allowEdit, "No", "Yes");
            OptionToggle dynOption = new OptionToggle(dynamic, "No", "Yes");
            gs.AddOptionToggle("EditParameters", ref editOption);
            gs.AddOptionToggle("DynamicInsertion", ref dynOption);
            gs.EnableTransparentCommands(false);

            // Clicking an option toggle returns a result other than String or Cancel, so the
            // prompt is shown again until the user types a name or cancels.
            while(gs.Result() != GetResult.String && gs.Result() != GetResult.Cancel)
            {
                gs.GetLiteralString();
            }
            if (gs.Result() == GetResult.Cancel) return Result.Cancel;

            string blockName = gs.StringResult();
            allowEdit = editOption.CurrentValue;
            dynamic = dynOption.CurrentValue;

            InstanceDefinition def = doc.InstanceDefinitions.Find(blockName);

            // Only an existing block name is accepted, and a failed lookup ends the command
            // without saving the toggle settings.
            if (def == null) return Result.Failure;

            ApeDefinition apeDef = ApeDefinitionTable.GetFromIDefIndex(def.Index);

            // The block must also be known to the Ape definition table, because editing works on
            // its ElementBase.
            if (apeDef == null) return Result.Failure;

            // With dynamic insertion the origin stays in place, since the Insert command asks for
            // the point itself.
            Point3d insertPoint = Plane.WorldXY.Origin;

            if (!dynamic)
            {
                GetPoint gp = new GetPoint();
                gp.SetCommandPrompt("Choose insertion point");
                gp.AcceptNothing(false);
                gp.AcceptPoint(true);
                gp.Get();
                // Escaping the point pick returns Failure rather than Cancel.
                if (gp.CommandResult() != Result.Success)
                {
                    return Result.Failure;
                }
                insertPoint = gp.Point();
            }
            
            //Get transform
            Plane cPlane = doc.Views.ActiveView.ActiveViewport.ConstructionPlane();
            // The construction plane keeps its orientation but its origin moves to the insertion
            // point. For example, a world XY plane and a pick at (5,2,0) give a plane at (5,2,0),
            // and iT becomes a pure translation by that vector.
            cPlane.Translate(insertPoint - cPlane.Origin);
            Transform iT = Transform.PlaneToPlane(Plane.WorldXY, cPlane);
            // The inverse maps geometry from the construction plane back to world XY, and it is
            // handed to the parameter editor.
            iT.TryGetInverse(out Transform revIt);

            if (allowEdit)
            {
                ElementBase block = apeDef.ElementBase.Copy();

                PreImportOptions preImport = new PreImportOptions(block, revIt);

                preImport.ShowOptions();

                // A definition built from the edited copy replaces def, so the insertion below
                // uses the edited block and leaves the original definition unchanged.
                if (preImport.Edited)
                {
                    def = block.CreateInstanceDefinition(doc, null, true);
                }

                else if (preImport.Cancelled || preImport.Failed) return Result.Cancel;

            }

            if(dynamic)
            {
                // Pause hands control to the user to place the block, and the Enter keys accept
                // the remaining default prompts.
                RhinoApp.RunScript($"_-Insert \"{def.Name}\" Enter Pause Enter Enter", true);
            }

            else doc.Objects.AddInstanceObject(def.Index, iT);
            // The settings are stored only when the command reaches this point.
            Settings.SetBool("allowEdit", allowEdit);
            Settings.SetBool("dynIns", dynamic);

            return Result.Success;
        }
    }
}
