/*
 * Registers a hidden Rhino command that does no work of its own: each run hands off to
 * ApeDynamicEditGet.EditBlockETOTrigger and then reports success.
 */
using Soltavex.Ape.RhinoUtils.Utilities;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;

namespace Soltavex.Ape.Commands
{
    [Rhino.Commands.CommandStyle(Rhino.Commands.Style.Hidden)]
    public class apeDynamicEdit : Command
    {
        public apeDynamicEdit()
        {
            Instance = this;
        }

        ///<summary>The only instance of the apeDynamicEdit command.</summary>
        public static apeDynamicEdit Instance { get; private set; }

        /// <summary>
        /// Users type the command under this name, not under the class name.
        /// </summary>
        public override string EnglishName => "apeEditBlocks";

        protected override Result RunCommand(RhinoDoc doc, RunMode mode)
        {
            ApeDynamicEditGet.EditBlockETOTrigger();

            return Result.Success;
        }
    }
}
