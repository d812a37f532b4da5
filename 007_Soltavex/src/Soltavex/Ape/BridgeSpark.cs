using Soltavex.Ape.UI;

namespace Soltavex.Ape
{
    internal partial class BridgeSpark
    {
        /// <summary>Gives the bridge its Spark brick, as the other bridges get theirs.</summary>
        static private void getTriggerContentEto(BridgeSpark bridge)
        {
            bridge.EtoControl = new EtoSparkBrick(bridge.Adapter, bridge.BinderIndex);
        }
    }
}
