using Rhino;
using Rhino.Commands;
using Serilog;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

namespace Soltavex.Acapulco
{

  /// <summary>
  /// Hidden commands can still be run by typing the name but are left out of autocomplete.
  /// </summary>
  [Rhino.Commands.CommandStyle(Rhino.Commands.Style.Hidden)]
  public class ShowLogCommand : Command
  {
    public ShowLogCommand()
    {
      // Each construction replaces Instance, so it points to the most recently created object.
      Instance = this;
    }

    ///<summary>The only instance of the ShowLog command.</summary>
    public static ShowLogCommand Instance { get; private set; }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName => "acLog";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            try
            {
                // Per-user roaming AppData folder, resolved on every run.
                string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                string myCompanyPath = Path.Combine(appData, "Soltavex");
                string pluginPath = Path.Combine(myCompanyPath, "soltavex_acapulco");

                // Invariant culture keeps the digits ASCII and Gregorian, for example March 2024
                // gives "202403".
                string currentMonth = DateTime.Now.ToString("yyyyMM", CultureInfo.InvariantCulture);

                // Plain concatenation with no separator, so the month is glued onto the folder
                // name. For example ...\Soltavex\soltavex_acapulco202403.log.
                var filePath = pluginPath + currentMonth + ".log";

                if (File.Exists(filePath))
                {
                    // Process.Start on a file path opens it with the shell's associated
                    // application.
                    Process.Start(filePath); // Open the file using the default text editor
                }
                else
                {
                    RhinoApp.WriteLine("File does not exist!");
                }

            }
            catch (Exception ex)
            {
              RhinoApp.WriteLine("Command did not run successfully!");
                Log.Error(ex, "Failed to open log file.");

              // Any exception, including one raised by Process.Start, ends in Failure after being
              // logged.
              return Result.Failure;
            }

            return Result.Success;
        }
  }
}
