/*
 * Contract for a feature with a parent element: it can be transformed, added to or removed from a
 * FeatureCollection, checked for validity and given a control binder.
 */
using Rhino.Geometry;

namespace ApeCommon.Elements.Features
{
    public interface IApeFeature
    {
        ElementBase FeatureParent { set; get; }
        bool IsValid { set; get; }
        void Transform(Transform xForm);
        void AddToCollection(FeatureCollection collection);
        void CheckValidity();
        bool RemoveFromCollection(FeatureCollection collection);
        ApeCommon.Adapters.IControlBinder GetControlBinder(ApeCommon.Adapters.IUIAdapter adapter, int displayOrder);
    }
}
