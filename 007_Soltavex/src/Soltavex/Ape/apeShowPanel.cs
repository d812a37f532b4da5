using Rhino.Commands;
using Rhino.UI;
using System;

namespace Soltavex.Ape
{
    /// <summary>
    /// Represents the command that opens the Ape panel.
    /// </summary>
    public class apeShowPanel : Command
    {
        ///<summary>Private instance of the apeShowPanel command.</summary>
        private static apeShowPanel _instance;
        /// <summary>
        /// Constructs an instance of the apeShowPanel command.
        /// </summary>
        public apeShowPanel()
        {
            // Rhino builds each command once, so the latest construction becomes the shared
            // Instance.
            _instance = this;
        }

        ///<summary>The only instance of the apeShowPanel command.</summary>
        public static apeShowPanel Instance => _instance;

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName => "apeShowPanel";

        ///<summary>
        ///Used to run the apeShowPanel command.
        ///Opens the panel with GUID "ED424CC0-287B-4EA1-955C-942AEA7D1372".
        ///</summary>
        protected override Result RunCommand(Rhino.RhinoDoc doc, RunMode mode)
        {
            // The command reports Cancel even after the panel opens.
            Result resultCommand = Result.Cancel;

            // The literal always parses. If parsing failed, panelGuid would be Guid.Empty.
            Guid.TryParse("ED424CC0-287B-4EA1-955C-942AEA7D1372", out Guid panelGuid);

            Panels.OpenPanel(panelGuid);

            return resultCommand;
        }
    }
}
