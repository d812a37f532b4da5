/*
 * Contract for objects that flag pending updates and accept a replacement control binder.
 */
using ApeCommon.Adapters;

namespace Soltavex.Ape.DynamicEdit
{
    public interface ICustomApeObject
    {
        bool needsUpdate { get; set; }
        void ReplaceBinder(IControlBinder binder);
    }
}
