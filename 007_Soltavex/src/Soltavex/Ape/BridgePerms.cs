/*
 * Defines bridges for a boolean toggle and a text field that take the binder index before the
 * adapter. Each copies the binder's expanded state and creates the matching Eto brick.
 */
using ApeCommon.Adapters;
using Soltavex.Ape.UI;

namespace Soltavex.Ape
{
    #region Boolean Toggle
    class BridgeBooleanToggle : BridgeBase<bool>
    {
        /// <summary>
        /// Adapter and BinderIndex are assigned before ControlBinder is read on the following line.
        /// </summary>
        public BridgeBooleanToggle(int binderIndex, IUIAdapter elemadapter)
        {
            Adapter = elemadapter;
            BinderIndex = binderIndex;
            IsExpanded = ControlBinder.Expanded;

            EtoControl = new EtoBooleanBrick(elemadapter, binderIndex);
        }
    }
    #endregion

    #region Text
    class BridgeText : BridgeBase<string>
    {
        public BridgeText(int binderIndex, IUIAdapter elemadapter)
        {
            Adapter = elemadapter;
            BinderIndex = binderIndex;
            IsExpanded = ControlBinder.Expanded;

            EtoControl = new EtoTextBoxBrick(elemadapter, binderIndex);
        }
    }
    #endregion
}
