/*
 * Hidden Rhino command that prints five fields of the shared user-information object to the
 * command line, one field per line, and reports success when all of them print.
 */
using Eto.Forms;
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
    public class apeUserInfoTest : Rhino.Commands.Command
    {
        /// <summary>
        /// Set by the constructor Rhino calls, so Instance stays null until the command has been
        /// created.
        /// </summary>
        private static apeUserInfoTest _instance;
        public apeUserInfoTest()
        {
            _instance = this;
        }

        ///<summary>The only instance of this command.</summary>
        public static apeUserInfoTest Instance
        {
            get { return _instance; }
        }

        ///<returns>The command name as it appears on the Rhino command line.</returns>
        public override string EnglishName
        {
            get { return "apeUserInfoTest"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {

            // Read once, so all five lines below print from the same object.
            var apeuserinfo = ApeUserInfo.Instance;

            // Each value goes through ToString, so a field holding a null reference throws here
            // and the lines after it do not print.
            RhinoApp.WriteLine(apeuserinfo.ID.ToString());
            RhinoApp.WriteLine(apeuserinfo.FirstName.ToString());
            RhinoApp.WriteLine(apeuserinfo.LastName.ToString());
            RhinoApp.WriteLine(apeuserinfo.UserEmail.ToString());
            RhinoApp.WriteLine(apeuserinfo.Industry.ToString());


            // Reached only if all five writes succeed.
            return Result.Success;
        }
    }
}
