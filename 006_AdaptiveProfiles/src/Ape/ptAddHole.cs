/*
 * Rhino command named ptAddHole, run in script-runner style, that records its instance when
 * constructed and only returns success when run.
 */
using Profiles.Core.Profile;
using Rhino;
using Rhino.Commands;

namespace Ape
{
    [CommandStyle(Style.ScriptRunner)]
    public class ptAddHole : Command
    {
        static ptAddHole _instance;
        public ptAddHole()
        {
            _instance = this;
        }

        public static ptAddHole Instance
        {
            get => _instance;
        }

        public override string EnglishName => "ptAddHole";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            return Result.Success;
        }
    }
}
