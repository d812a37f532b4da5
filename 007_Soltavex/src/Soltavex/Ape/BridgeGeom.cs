/*
 * Provides thin bridges for circles, meshes and lines, each attaching one control binder of a UI
 * adapter to its matching Eto brick. Each constructor assigns Adapter and BinderIndex before
 * reading ControlBinder.Expanded, then creates the brick. Unlike the boolean, text, value-list and
 * slider bridges, these constructors take the adapter first and the index second.
 */
using ApeCommon.Adapters;
using Rhino.Geometry;
using Soltavex.Ape.UI;
using Eto.Forms;

namespace Soltavex.Ape
{
    #region Circle
    class BridgeCircle : BridgeBase<Circle>
    {
        public BridgeCircle(IUIAdapter elemadapter, int binderIndex)
        {
            Adapter = elemadapter;
            BinderIndex = binderIndex;
            IsExpanded = ControlBinder.Expanded;

            EtoControl = new EtoCircleBrick(elemadapter, binderIndex);
        }
    }
    #endregion

    #region Mesh
    class BridgeMesh : BridgeBase<Mesh>
    {
        public BridgeMesh(IUIAdapter elemadapter, int binderIndex)
        {
            Adapter = elemadapter;
            BinderIndex = binderIndex;
            IsExpanded = ControlBinder.Expanded;

            EtoControl = new EtoMeshBrick(elemadapter, binderIndex);
        }
    }
    #endregion

    #region Line
    class BridgeLine : BridgeBase<Line>
    {
        public BridgeLine(IUIAdapter elemadapter, int binderIndex)
        {
            Adapter = elemadapter;
            BinderIndex = binderIndex;
            IsExpanded = ControlBinder.Expanded;

            EtoControl = new EtoLineBrick(elemadapter, binderIndex);
        }
    }
    #endregion
}
