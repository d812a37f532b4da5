/*
 * Before an import, prompts on the Rhino command line for each input of a GHElement, using a given
 * transform, and records whether any value changed or whether the user cancelled or a prompt
 * failed. Any other element type is left alone, and all three flags stay false.
 */
using ApeCommon.Elements;
using Soltavex.Ape.Core.Elements.Hopper;
using Soltavex.Ape.Core.Elements.Hopper.Inputs;
using Rhino.Geometry;

namespace Soltavex.Ape.FileManagement
{
    internal class PreImportOptions
    {
        private ElementBase ElementBase { get; set; }

        public bool Edited { get; private set; }

        /// <summary>
        /// Handed unchanged to every input's prompt.
        /// </summary>
        private Transform Transform { get; set; }

        public bool Cancelled { get; set; }

        public bool Failed { get; set; }

        internal PreImportOptions(ElementBase elementBase, Transform transform)
        {
            ElementBase = elementBase;
            Transform = transform;
        }

        public void ShowOptions()
        {
            GHElement gHElement = ElementBase as GHElement;
            if (gHElement != null)
            {
                GetOptionsTest(gHElement, Transform);
            }
        }

        private void GetOptionsTest(GHElement gHElement, Transform transform)
        {
            foreach (GHInputBase input in gHElement.Inputs)
            {
                // Each input runs its own prompt.
                CommandLineResult result = input.SetFromRhinoCommandLine(SoltavexApePlugIn.Doc, transform);
                if (result == CommandLineResult.NewValue)
                {
                    // Set by any single input that returns a new value.
                    Edited = true;
                }
                else
                {
                    // Results other than a new value, a cancel or a failure leave the flags
                    // unchanged and move on to the next input.
                    if (result == CommandLineResult.Cancelled)
                    {
                        Cancelled = true;
                        // Stops at once, so later inputs are not asked, and Edited stays true if
                        // an earlier input changed. For example, with three inputs, a new value
                        // followed by a cancel leaves Edited and Cancelled both true and no prompt
                        // for the third.
                        return;
                    }
                    if (result == CommandLineResult.Failed)
                    {
                        Failed = true;
                        return;
                    }
                }
            }
        }
    }
}
