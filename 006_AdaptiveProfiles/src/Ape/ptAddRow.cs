/*
 * Rhino command named ptAddRow, run in script-runner style, that records its instance when
 * constructed and only returns success when run.
 */
using Profiles.Core.Profile;
using Rhino;
using Rhino.Commands;

namespace Ape
{
    [CommandStyle(Style.ScriptRunner)]
    public class ptAddRow : Command
    {
        static ptAddRow _instance;
        public ptAddRow()
        {
            _instance = this;
        }

        public static ptAddRow Instance
        {
            get => _instance;
        }

        public override string EnglishName => "ptAddRow";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            return Result.Success;
        }
    }
}
