/*
 * Provides thin bridges for vectors, curves and points, each attaching one control binder of a UI
 * adapter to its matching Eto brick. Each constructor takes the adapter before the index and
 * assigns Adapter and BinderIndex before reading ControlBinder.Expanded. It then creates the
 * brick.
 */
using ApeCommon.Adapters;
using Rhino.Geometry;
using Soltavex.Ape.UI;

namespace Soltavex.Ape
{
    #region Vector
    class BridgeVector : BridgeBase<Vector3d>
    {
        public BridgeVector(IUIAdapter elemadapter, int binderIndex)
        {
            Adapter = elemadapter;
            BinderIndex = binderIndex;
            IsExpanded = ControlBinder.Expanded;

            EtoControl = new EtoVectorBrick(elemadapter, binderIndex);
        }
    }
    #endregion

    #region Curve
    class BridgeCurve : BridgeBase<Curve>
    {
        public BridgeCurve(IUIAdapter elemadapter, int binderIndex)
        {
            Adapter = elemadapter;
            BinderIndex = binderIndex;
            IsExpanded = ControlBinder.Expanded;

            EtoControl = new EtoCurveBrick(elemadapter, binderIndex);
        }
    }
    #endregion

    #region Point
    class BridgePoint : BridgeBase<Point3d>
    {
        public BridgePoint(IUIAdapter elemadapter, int binderIndex)
        {
            Adapter = elemadapter;
            BinderIndex = binderIndex;
            IsExpanded = ControlBinder.Expanded;

            EtoControl = new EtoPointBrick(elemadapter, binderIndex);
        }
    }
    #endregion
}
