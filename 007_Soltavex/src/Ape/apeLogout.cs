/*
 * Hidden Rhino command registered under the name apeLogout; its run step touches no document,
 * dialog or stored state, and it reports success.
 */
using Newtonsoft.Json;
using Rhino;
using Rhino.Commands;
using Serilog;


using Soltavex.Ape;
using Soltavex.Ape.UI;


namespace Ape
{
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance",
      "CA1812:AvoidUninstantiatedInternalClasses", Justification = "Instantiated by Rhino")]
    [CommandStyle(Style.Hidden)]
    public class apeLogout : Command
    {
        /// <summary>
        /// Set by the constructor Rhino calls, so Instance stays null until the command has been
        /// created.
        /// </summary>
        private static apeLogout _instance;
        public apeLogout()
        {
            _instance = this;
        }

        ///<summary>The only instance of this command.</summary>
        public static apeLogout Instance
        {
            get { return _instance; }
        }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName
        {
            get { return "apeLogout"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            


            // Success is returned on every run, with nothing done beforehand.
            return Result.Success;
        }
    }
}
