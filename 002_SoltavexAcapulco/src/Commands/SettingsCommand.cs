/*
 * Hidden command that opens the settings dialog modally over Rhino's main window and reports
 * Success once the dialog closes, whatever the user chose.
 */
using Soltavex.Acapulco.EtoForms;
using Rhino;
using Rhino.Commands;
using System;

namespace Soltavex.Acapulco.Commands
{
    [System.Runtime.InteropServices.Guid("DF637D82-2930-4C8E-B308-731DF828145D")]
    [CommandStyle(Style.Hidden)]
    public class SettingsCommand : Command
    {
        static SettingsCommand _instance;
        public SettingsCommand()
        {
            _instance = this;
        }

        ///<summary>The only instance of the SettingsCommand command.</summary>
        public static SettingsCommand Instance => _instance;

        public override string EnglishName => "acSettings";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            SettingsDialog dialog = new SettingsDialog();
            // ShowModal blocks until the dialog is closed, so the command does not finish while it
            // is open.
            dialog.ShowModal(Rhino.UI.RhinoEtoApp.MainWindow);
            return Result.Success;
        }
    }
}
