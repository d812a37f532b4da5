/*
 * Extension helpers that read editing information from a UI adapter. They act only when the
 * adapter is a GHElementAdapter and fall back to a default otherwise.
 */
using ApeCommon.Adapters;
using ApeCommon.Data.Tables;
using ApeCommon.Elements;
using ApeCommon.Permission;
using Soltavex.Ape.Core.Elements.Hopper;
using Soltavex.Ape.Core.Elements.UIAdapters;
using Soltavex.Ape.Permission;

namespace Soltavex.Ape.Helpers
{
    public static class UIAdapterUtils
    {
        /// <summary>
        /// Returns the AccessMode of the wrapped object, read as an ElementBase; any other adapter
        /// type gets AccessMode.DEFAULT.
        /// </summary>
        public static AccessMode GetAccessMode(this IUIAdapter uIAdapter)
        {
            if (uIAdapter is GHElementAdapter ghElementAdapter)
                return (ghElementAdapter.WrappedObject as ElementBase).AccessMode;
            return AccessMode.DEFAULT;
        }

        [System.Obsolete]
        public static IEditPermissions CheckPermission(this IUIAdapter uIAdapter)
        {
            if (uIAdapter is GHElementAdapter ghElementAdapter)
            {
                if (ghElementAdapter.WrappedObject is GHElement ghElement)
                {
                    // Looks up the definition by the wrapped element's Id; null comes back unless
                    // that definition exists and its EditPermissions is a
                    // GHElementEditPermissions.
                    var definition = ApeDefinitionTable.GetFromGeometryID(ghElement.Id);
                    if (definition != null)
                    {
                        if (definition.EditPermissions is GHElementEditPermissions permissions)
                        {
                            return permissions;
                        }
                    }
                }
            }

            return null;
        }
    }
}
