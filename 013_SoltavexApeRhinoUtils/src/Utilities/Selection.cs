using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.DocObjects;

namespace Soltavex.Ape.RhinoUtils.Utilities
{
    public static class Selection
    {
        /// <summary>
        /// deselect and reselect current Rhino Selection.
        /// Useful to refresh screen after failed App.EscapeKeyPressed (stopping main command)
        /// </summary>
        /// <param name="rObjects">Selection</param>
        /// <param name="Doc">The active RhinoDoc</param>
        public static void Reselect(IEnumerable<RhinoObject> rObjects, Rhino.RhinoDoc Doc)
        {
            // Deselect then select again so the viewport redraws the selection highlight.
            Doc.Objects.Select(rObjects.Select(x => x.Id), false);
            Doc.Objects.Select(rObjects.Select(x => x.Id), true);
        }

        /// <summary>
        /// deselect and reselect current Rhino Selection.
        /// Useful to refresh screen after failed App.EscapeKeyPressed (stopping main command)
        /// </summary>
        /// <param name="Doc">The active RhinoDoc</param>
        public static void Reselect(RhinoDoc Doc)
        {
            // The list is made first so the same set of objects is deselected and then selected
            // again.
            var currentObjs = Doc.Objects.GetSelectedObjects(false, false).ToList();

            Doc.Objects.Select(currentObjs.Select(x => x.Id), false);
            Doc.Objects.Select(currentObjs.Select(x => x.Id), true);
        }
    }
}
