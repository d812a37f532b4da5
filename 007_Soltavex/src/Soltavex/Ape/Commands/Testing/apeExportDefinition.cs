/*
 * Hidden command that exports the Grasshopper-based Ape definition behind a selected block to an
 * .adef file. It looks up the block's Ape object by instance id, wraps its GHElement in an
 * ApeDefFile and writes that file to the path chosen in a save dialog.
 */
using ApeCommon;
using ApeCommon.Data;
using ApeCommon.Data.Tables;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Newtonsoft.Json;
using Soltavex.Ape.Core.Elements.Hopper;
using Soltavex.Ape.FileManagement;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using System;
using System.IO;
using Soltavex.Ape.CommonUtils;
using Soltavex.Ape.RhinoUtils;

namespace Soltavex.Ape.Commands.Testing
{
    [CommandStyle(Style.Hidden)]
    public class apeExportDefinition : Command
    {
        public apeExportDefinition()
        {
            Instance = this;
        }
        public static apeExportDefinition Instance
        {
            get; private set;
        }

        public override string EnglishName => "apeExportDefinition";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // Only a single block reference can be picked, and a cancelled or empty pick yields
            // null and then Failure.
            InstanceObject inst = Soltavex.Ape.RhinoUtils.Utilities.Get.GetObject(doc, "Select block", ObjectType.InstanceReference, true, true)?.Object() as InstanceObject;
            if (inst == null) { return Result.Failure; }

            ApeDocObject block = ApeObjectTable.GetFromBlockId(inst.Id);
            if (block == null) { return Result.Failure; }

            // Definitions whose element is not a GHElement are skipped, and the command still
            // returns Success without writing anything.
            GHElement elem = block.Definition?.ElementBase as GHElement;

            if (elem != null)
            {
                ApeDefFile f = new ApeDefFile(elem);
                SaveFileDialog d = new SaveFileDialog();
                d.Filter = "Adaptive Parts Environment Definition (.adef)|*.adef||";
                d.Title = "Save A.P.E. Definition file";
                d.DefaultExt = ".adef";

                if (elem.SourceDefinition.FilePath != null)
                {
                    // The suggested name reuses the source file's base name, for example a source
                    // "frame.gh" suggests "frame.adef".
                    d.FileName = Path.GetFileNameWithoutExtension(elem.SourceDefinition.FilePath) + ".adef";
                }

                if (d.ShowSaveDialog())
                {
                    // Cancelling the dialog writes no file.
                    f.Write(d.FileName);
                }
            }
            return Result.Success;
        }
    }
}
