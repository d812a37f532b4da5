/*
 * Deletes the clipping boxes found through the "clippingBox" user string, after a confirmation
 * prompt. Boxes are looked up by the consecutive numbers 1, 2, 3 and onward; for each one found
 * the command keeps its ClippingBoxObject user data, the group named clippingBox plus that number
 * and the object carrying the data, then removes them in that order.
 */
using System.Collections.Generic;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using System;
using System.Runtime.InteropServices;


namespace Soltavex.Acapulco
{
    [CommandStyle(Style.Hidden)]
    [Guid("0521A022-FA1D-4937-A9DB-640EF6678A49")]
    public class RemoveClippingBoxes : Rhino.Commands.Command
    {
        static RemoveClippingBoxes _instance;

        public RemoveClippingBoxes()
        {
            _instance = this;
        }

        public static RemoveClippingBoxes Instance => _instance;

        public override string EnglishName => "acRemoveClippingBoxes";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // find all clippingbox objects 
            List<ClippingBoxObject> clippingBoxObjects = new List<ClippingBoxObject>();
            List<Group> Groups = new List<Group>();
            List<RhinoObject> clippingBoxReferences = new List<RhinoObject>();
            int numberOfBoxes = 0;
            int i = 0;
            // The search stops at the first number with no match, so with boxes 1, 2 and 4 only 1
            // and 2 are found; only the first object returned for each number is used.
            while (true)
            {
                i++;
                RhinoObject[] rhinoObjects = doc.Objects.FindByUserString("clippingBox", i.ToString(), false);
                if (rhinoObjects.Length == 0)
                {
                    break;
                }
                // Deleted objects are skipped, but the numbering continues past them.
                if (!rhinoObjects[0].IsDeleted)
                {
                    ClippingBoxObject clippingBox = rhinoObjects[0].Attributes.UserData.Find(typeof(ClippingBoxObject)) as ClippingBoxObject;
                    if (clippingBox != null)
                    {
                        clippingBoxReferences.Add(rhinoObjects[0]);
                        clippingBoxObjects.Add(clippingBox);
                        Groups.Add(doc.Groups.FindName($"clippingBox{i}"));
                        numberOfBoxes++;
                    }
                }
            }
            RhinoApp.WriteLine($"{numberOfBoxes} clipping box(es) found");

            // When nothing is found the command ends before any prompt.
            if (numberOfBoxes == 0)
            {
                return Result.Nothing;
            }

            // Ask the user to continue the deleting
            GetOption go = new GetOption();
            go.SetCommandPrompt($"Are you sure you want to delete {numberOfBoxes} clippingBox");
            go.AcceptNothing(true);
            // Enter accepts and Escape cancels without deleting anything.
            go.Get();
            if (go.CommandResult() != Result.Success)
            {
                return Result.Cancel;
            }

            // execute the clipping box object deletes which will do housekeeping for us
            foreach (ClippingBoxObject clippingBoxObject in clippingBoxObjects)
            {
                clippingBoxObject.Delete(doc);
            }

            foreach (Group group in Groups)
            {
                doc.Groups.Delete(group);
            }

            foreach (RhinoObject rhinoObject in clippingBoxReferences)
            {
                // Objects are deleted quietly and regardless of their lock or hide state.
                doc.Objects.Delete(rhinoObject, true, true);
            }

            return Result.Success;
        }
    }
}
