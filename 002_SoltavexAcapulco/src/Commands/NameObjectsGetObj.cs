/*
 * A hidden command that lets the naming panel collect objects before naming runs. It prompts with
 * the GetObject that SharedParameters.PanelObjectSelection sets up, and appends each pick to
 * SharedParameters.sharedSelection, incrementing PanelValidator per object. The alphabetical
 * command uses that list instead of prompting, and clears it when it finishes.
 */
using Soltavex.Acapulco.Helpers;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using System.Collections.Generic;

namespace Soltavex.Acapulco.Commands
{
    /// <summary>
    /// The Hidden style keeps the command out of normal command-name completion; it is still run by
    /// name.
    /// </summary>
    [System.Runtime.InteropServices.Guid("06608905-C0F1-430F-9F67-AB7E3B548D55")]
    [CommandStyle(Style.Hidden)]
    public class NameObjectsGetObj : Command
    {
        static NameObjectsGetObj _instance;

        public NameObjectsGetObj()
        {
            _instance = this;
        }

        ///<summary>The only instance of the NameObjectsGetObj command.</summary>
        public static NameObjectsGetObj Instance
        {
            get { return _instance; }
        }

        public override string EnglishName
        {
            get { return "acNameObjectsGetObj"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            GetObject go = SharedParameters.PanelObjectSelection("Get Objects");

            List<RhinoObject> selectedObjects = new List<RhinoObject>();

            GetResult getResult;
            do
            {
                getResult = go.GetMultiple(0, 0);

                if (go.CommandResult() != Result.Success)
                    return go.CommandResult();

                if (getResult == GetResult.Object)
                {
                    var objectRefs = go.Objects();
                    foreach (var objectRef in objectRefs)
                    {
                        selectedObjects.Add(objectRef.Object());
                    }
                    break;
                }

            } while (getResult == GetResult.Option);

            if (selectedObjects.Count < 1)
                return Result.Cancel;

            // Picks are added to whatever the shared list already holds, so repeated runs
            // accumulate until the naming command clears it.
            foreach (var objectRef in go.Objects())
            {
                SharedParameters.sharedSelection.Add(objectRef);
                SharedParameters.PanelValidator++;
            }

            return Result.Success;
        }
    }
}
