/*
 * Command derived from apeAddDrillSet whose RunCommand override returns Success at once, so the
 * inherited run logic is not executed.
 */
using AdaptiveProfiles.UI;

using Rhino;
using Rhino.Commands;

namespace AdaptiveProfiles.Commands
{
    [CommandStyle(Style.ScriptRunner)]
    public class ptNewEtoDialog : apeAddDrillSet
    {
        /// <summary>
        /// Set by the constructor and returned by Instance.
        /// </summary>
        private static ptNewEtoDialog _instance;
        public ptNewEtoDialog()
        {
            _instance = this;
        }

        ///<summary>The only instance of the ptNewEtoDialog command.</summary>
        public static ptNewEtoDialog Instance
        {
            get { return _instance; }
        }

        public override string EnglishName
        {
            get { return "ptNewEtoDialog"; }
        }

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            

            return Result.Success;
        }

       
    }


}
