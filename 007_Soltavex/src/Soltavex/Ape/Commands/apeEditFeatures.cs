/*
 * Runs an edit session on one selected ape block and, outside sessions, deletes proxy block
 * definitions reported by the definition table. Each proxy addition is queued and the Idle handler
 * is hooked; the first Idle with no editor open deletes each queued definition and unhooks itself.
 * RunCommand needs a developer license and no open editor. It then picks a block, reads the
 * update-all toggle and starts an ApeElementEditor, which an undo of this command disposes.
 */
using ApeCommon.Adapters;
using ApeCommon.Data;
using ApeCommon.Data.Tables;
using ApeCommon.Elements;
using Soltavex.Ape.EditMode;
using Soltavex.Ape.RhinoUtils.Utilities;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Input;
using Rhino.Input.Custom;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Soltavex.Ape.Commands
{
    public class apeEditFeatures : Command
    {
        public apeEditFeatures()
        {
            Instance = this;
            Command.UndoRedo += Command_UndoRedo;
            ApeDefinitionTable.ProxyElementAdded += ApeDefinitionTable_OnProxyElementAdd;
            RhinoApp.Idle += RhinoApp_Idle;
        }

        private void RhinoApp_Idle(object sender, System.EventArgs e)
        {
            // Returning here keeps the handler hooked, so queued deletions wait for the first Idle
            // after the editor closes.
            if (EditModeActive) return;

            if (proxyDefinitions.Count > 0)
            {
                try
                {
                    foreach (var definition in proxyDefinitions)
                    {
                        var id = definition.GetInstanceDefinition();
                        if (id != null)
                        {
                            // The two true arguments also delete the definition's block
                            // references, and do it without prompting.
                            SoltavexApePlugIn.Doc.InstanceDefinitions.Delete(id.Index, true, true);
                        }
                    }
                }
                finally
                {
                    // Runs even if a delete throws, so definitions after a failing one are dropped
                    // and the handler stays unhooked until the next proxy arrives.
                    proxyDefinitions.Clear();
                    RhinoApp.Idle -= RhinoApp_Idle;
                }
            }
        }

        List<ApeDefinition> proxyDefinitions = new List<ApeDefinition>();

        /// <summary>
        /// Collect Proxy blocks for deletion
        /// </summary>
        private void ApeDefinitionTable_OnProxyElementAdd(object sender, ApeProxyElementAddedEventArgs e)
        {
            if (EditModeActive) return;
            // Unhooking first keeps a single Idle subscription however many proxies arrive before
            // the next Idle.
            RhinoApp.Idle -= RhinoApp_Idle;
            proxyDefinitions.Add(e.ApeDefinition);
            RhinoApp.Idle += RhinoApp_Idle;
        }

        private void Command_UndoRedo(object sender, UndoRedoEventArgs e)
        {
            //Cancel environment if undo function is used
            if (e.CommandId == Id && e.IsEndUndo && ApeElementEditor != null && !ApeElementEditor.IsDisposed)
            {
                // Only the end of an undo of this command's own record, with an editor still open,
                // disposes that editor.
                ApeElementEditor.Dispose();
                RhinoApp.WriteLine("Editing cancelled");
            }


        }

        /// <summary>
        /// Current Element Editor
        /// </summary>
        private ApeElementEditor ApeElementEditor { get; set; }

        /// <summary>
        /// Check if Editor window is active
        /// </summary>
        private bool EditModeActive => ApeElementEditor != null && !ApeElementEditor.IsDisposed;


        ///<summary>The only instance of the apeEditFeatures command.</summary>
        public static apeEditFeatures Instance { get; private set; }

        public override string EnglishName => "apeEditFeatures";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            //Check if developer license
            if (!SoltavexApePlugIn.Instance.HasDeveloperLicense())
            {
                RhinoApp.WriteLine("This command needs Developer License to run");
                return Result.Failure;
            }

            //check if environment was already running
            if (ApeElementEditor != null && !ApeElementEditor.IsDisposed)
            {
                RhinoApp.WriteLine("An instance of Edit Fetures is already running!");
                return Result.Cancel;
            }

            //Get element from Client
            var instance = Get.GetObject(doc, "Select block", ObjectType.InstanceReference, true, true, false, null)?.Object() as InstanceObject;
            // No pick or a non-block pick fails, and so does a block whose definition index is not
            // in ApeDefinitionTable.
            if (instance == null) return Result.Failure;

            //Get Definition
            var definition = ApeDefinitionTable.GetFromIDefIndex(instance.InstanceDefinition.Index);

            //Check element
            if (definition == null) return Result.Failure;

            //setup option to alter behaviour
            var docObject = ApeObjectTable.GetFromBlockId(instance.Id);
            // Without an ape object entry or a Rhino adapter, no editor starts, yet the command
            // returns Success.
            if (docObject != null)
            {
                if (docObject.UIAdapter is IRhinoUIAdapter rhinoUIAdapter)
                {
                    // Starts from the adapter's current setting; true is labelled
                    // UpdateAllInstances.
                    OptionToggle updateAllToggle = new OptionToggle(
                        rhinoUIAdapter.UpdateAllInstances
                        , "UpdateCurrentInstance", "UpdateAllInstances");

                    GetOption optionGet = new GetOption();
                    optionGet.SetCommandPrompt("Options");
                    optionGet.AddOptionToggle("UpdateOptions", ref updateAllToggle);
                    optionGet.AcceptNothing(true);
                    optionGet.Get();

                    // Each option click flips the toggle and prompts again; Enter, accepted as
                    // nothing, ends the loop.
                    while (optionGet.Result() == GetResult.Option)
                    {
                        optionGet.Get();
                    }

                    if (optionGet.Result() == GetResult.Cancel)
                        return Result.Cancel;

                    // This editor is the one that EditModeActive and the undo handler check.
                    ApeElementEditor = new ApeElementEditor(definition.ElementBase, instance, doc, updateAllToggle.CurrentValue);
                    ApeElementEditor.StartEdit();
                }
            }

            return Result.Success;
        }
    }
}
