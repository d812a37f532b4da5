/*
 * Reports whether an in-place block edit is running in the active document. It does this through
 * reflection, calling into the BlockEdit.Editor type of another plug-in that it finds by its id.
 * The reflection handles are looked up once and kept in static fields. IsInBlockEditMode answers
 * false when that plug-in is not loaded or when TryGet returns no editor.
 */
using System;
using System.Reflection;
using Rhino;
using Rhino.PlugIns;

namespace Soltavex.RhinoUtils
{
    class BlockEditorCheck
    {
        private static PlugIn plugin;
        private static Type editorType;
        private static MethodInfo methodTryGet;
        private static PropertyInfo propertyIsInplace;

        private static bool CacheReflection()
        {
            // Skips the lookups once every handle has been cached.
            if (plugin != null && editorType != null
                && methodTryGet != null && propertyIsInplace != null) return true;

            Guid pid = new Guid("f2231a2f-66bf-4558-94ce-988c15aede65");
            plugin = PlugIn.Find(pid);
            if (plugin == null) return false;
            Assembly assembly = plugin.GetType().Assembly;
            editorType = assembly.GetType("BlockEdit.Editor", true);
            methodTryGet = editorType.GetMethod("TryGet", new Type[] { typeof(RhinoDoc) });
            propertyIsInplace = editorType.GetProperty("InPlaceEditIsRunning");
            return true;
        }

        public static bool IsInBlockEditMode()
        {
            if (!CacheReflection()) return false;
            object editorObject = methodTryGet.Invoke(null, new object[] { RhinoDoc.ActiveDoc });
            if (editorObject == null) return false;
            return (bool)propertyIsInplace.GetValue(editorObject);
        }
    }
}
