/*
 * Declares an internal class with only an empty parameterless constructor and no state.
 */
using ApeCommon.Adapters;
using Soltavex.Ape.CommonUtils;
using Rhino.Geometry;
using Rhino.Runtime;

namespace ApeCommon.Elements.Features
{
    class SlottedHole
    {
        public SlottedHole()
        {

        }
    }
}
