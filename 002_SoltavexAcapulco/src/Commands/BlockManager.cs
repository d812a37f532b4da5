/*
 * Opens a modeless block manager listing the document's block definitions. Deleted, reference and
 * invalid definitions are skipped; each remaining one is wrapped in a BlockProperties object, and
 * the list is sorted by BlockNameTxt before being passed to BlockManagerDialog, owned by Rhino's
 * main window.
 */
using Eto.Forms;
using Soltavex.Acapulco.EtoForms;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.UI;
using Serilog;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Soltavex.Acapulco.Commands
{
    [System.Runtime.InteropServices.Guid("90B942BE-61BD-4E15-BFFF-EEBD0716E892")]
    public class BlockManager : Rhino.Commands.Command
    {
        public static RhinoDoc doc;
        public BlockManager()
        {
            Instance = this;
        }

        public static BlockManager Instance { get; private set; }

        public override string EnglishName => "acBlockManager";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            Log.Information($"Started {EnglishName} command...");

            List<InstanceDefinition> blocks = doc.InstanceDefinitions.ToList();
            ObservableCollection<BlockProperties> blockManagerList = new ObservableCollection<BlockProperties>();

            Log.Information($"Collecting blocks from drawing...");
            for (int i = 0; i < blocks.Count; i++)
            {
                if (blocks[i].IsDeleted || blocks[i].IsReference || !blocks[i].IsValid)
                    continue;

                BlockProperties block = new BlockProperties(blocks[i]);
                blockManagerList.Add(block);
            }

            // Make new form
            BlockManagerDialog etoDialog = new BlockManagerDialog(new ObservableCollection<BlockProperties>(blockManagerList.OrderBy(c => c.BlockNameTxt)))
            {
                Owner = RhinoEtoApp.MainWindow
            };

            // The dialog is only shown while Eto reports no open windows; otherwise the built
            // dialog is discarded and the command fails.
            if (Application.Instance.Windows.ToList().Count == 0)
            {
                // Show is modeless, so the command returns Success while the dialog stays open.
                etoDialog.Show();
                etoDialog.BringToFront();

                Log.Information($"Command finished successfully.");
                return Result.Success;
            }
            else
            {
                Log.Information($"Can't call more than one form.");
                return Result.Failure;
            }
        }
    }
}
