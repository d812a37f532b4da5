/*
 * Attaches a value-list control binder of a UI adapter to an EtoValueListBrick and copies its
 * expanded state; the constructor takes the index first.
 */
using ApeCommon.Adapters;
using Soltavex.Ape.UI;

namespace Soltavex.Ape
{
    class BridgeValueList : BridgeBase<int>
    {
        public BridgeValueList(int binderIndex, IUIAdapter elemadapter)
        {
            Adapter = elemadapter;
            BinderIndex = binderIndex;
            IsExpanded = ControlBinder.Expanded;

            EtoControl = new EtoValueListBrick(binderIndex, elemadapter);
        }
    }
}
