/*
 * Writes the ape element behind one selected block to an .apt part file. The pick is filtered to
 * blocks registered in ApeObjectTable, and the element comes from that entry's definition. An
 * interactive run asks for the destination in a save dialog. A scripted run prompts for a literal
 * path first, checks its extension and prints whether ApePartFile.Write succeeded.
 */
using ApeCommon.ApeIO;
using Soltavex.Ape.RhinoUtils.Extensions;
using Soltavex.Ape.RhinoUtils.Utilities;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using System.IO;
using ApeCommon.Data;
using ApeCommon.Data.Tables;

namespace Soltavex.Ape.Commands
{
    public class apeExportPart : Command
    {
        public apeExportPart()
        {
            Instance = this;
        }

        ///<summary>The only instance of the apeExportPart command.</summary>
        public static apeExportPart Instance { get; private set; }

        public override string EnglishName => "apeExportPart";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            //Get element from Client
            GetObject objectGet = new GetObject();
            objectGet.SetCommandPrompt("Select ape block to export");

            // Only block instances with an ApeObjectTable entry can be picked; anything else is
            // rejected at selection time.
            objectGet.SetCustomGeometryFilter((RhinoObject rhinoObject, GeometryBase geometryBase, ComponentIndex componentIndex) =>
            {
                if (rhinoObject is InstanceObject instance)
                {
                    return ApeObjectTable.GetFromBlockId(instance.Id) != null;
                }

                return false;
            });



            objectGet.Get();

            string path = "";

            // Cancel or any other non-success result from the pick is passed back unchanged.
            if (objectGet.CommandResult() != Result.Success)
                return objectGet.CommandResult();

            var obj = objectGet.Object(0)?.Object() as InstanceObject;
            if (obj == null) return Result.Failure;

            var doc_obj = ApeObjectTable.GetFromBlockId(obj.Id);
            if (doc_obj == null) return Result.Failure;

            if (mode == RunMode.Scripted)
            {
                // The path is read before the definition check, so a scripted run with a missing
                // definition still prompts and then fails.
                if (!GetStringOption(ref path)) return Result.Failure;
            }

            // A registered block whose table entry has no definition cannot be exported.
            if (doc_obj.Definition == null) return Result.Failure;
            var savefile = new ApePartFile(doc_obj.Definition.ElementBase);

            if (mode == RunMode.Interactive)
            {
                if (doc_obj.Definition?.ElementBase != null)
                {

                    //File Save Dialog
                    SaveFileDialog dialog = new SaveFileDialog();
                    dialog.Filter = "Adaptive Parts Environment Part (.apt)|*.apt||";
                    dialog.Title = "Save A.P.E. Part file";
                    dialog.DefaultExt = ".apt";

                    // Cancelling the dialog writes nothing and still returns Success; the result
                    // of Write is not checked in this branch.
                    if (dialog.ShowSaveDialog())
                    {
                        savefile.Write(dialog.FileName);
                    }
                }
            }
            else
            {
                try
                {
                    // The comparison is exact and case-sensitive: part.apt passes, while part.APT
                    // and an empty path (extension "") are rejected.
                    if (Path.GetExtension(path) != ".apt")
                    {
                        RhinoApp.WriteLine("Invalid extension used. Please use .apt to save files");
                        return Result.Failure;
                    }

                    if (savefile.Write(path))
                        RhinoApp.WriteLine("Sucessfully saved!");
                    else
                        RhinoApp.WriteLine("Failed to save file!");

                }catch(System.Exception e)
                {
                    // An exception thrown while writing is printed, and the command still returns
                    // Success.
                    RhinoApp.WriteLine(e.Message);
                }
                
            }

            return Result.Success;
        }

        /// <summary>
        /// Prompts with the incoming value as the default and reads a literal string, so spaces are
        /// kept; on cancel it returns false and leaves option unchanged.
        /// </summary>
        bool GetStringOption(ref string option)
        {
            var gs = new GetString();
            gs.SetCommandPrompt("Enter path");
            gs.SetDefaultString(option);
            gs.AcceptEnterWhenDone(true);
            gs.GetLiteralString();

            if (gs.CommandResult() != Result.Success)
                return false;

            option = gs.StringResult();

            return true;
        }

    }
}
