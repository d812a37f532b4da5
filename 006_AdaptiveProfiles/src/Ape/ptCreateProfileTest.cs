/*
 * Rhino command that opens the profile section dialog modally over Rhino's main window and returns
 * success whatever happens in the dialog.
 */
using AdaptiveProfiles.UI;
using Rhino;
using Rhino.Commands;
using Rhino.UI;

namespace Ape
{
    [CommandStyle(Style.ScriptRunner)]
    public class ptCreateProfileTest : Command
    {
        static ptCreateProfileTest _instance;
        public ptCreateProfileTest()
        {
            _instance = this;
        }

        public static ptCreateProfileTest Instance
        {
            get => _instance;
        }

        public override string EnglishName => "ptCreateProfileTest";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            // With null selected objects, the dialog's shown handler fails to gather curves,
            // closes itself and shows the error message.
            ApeCreateProfileSectionDialog apeCreateProfileDialog = new ApeCreateProfileSectionDialog(doc, null);
            apeCreateProfileDialog.ShowModal(RhinoEtoApp.MainWindow);
            return Result.Success;
        }
    }
}
