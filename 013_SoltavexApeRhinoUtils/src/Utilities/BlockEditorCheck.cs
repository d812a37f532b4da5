/*
 * Reports whether an in-place block edit is running in the active document by reaching, through
 * reflection, into a type and members loaded from another plug-in's assembly. The plug-in is found
 * by a fixed id, and the reflected members are looked up once and kept in static fields for later
 * calls.
 */
using Rhino;
using Rhino.PlugIns;
using System;
using System.Reflection;

namespace Soltavex.Ape.RhinoUtils.Utilities
{
    class BlockEditorCheck
    {
        private static PlugIn plugin;
        private static Type editorType;
        private static MethodInfo methodTryGet;
        private static PropertyInfo propertyIsInplace;

        static private bool CacheReflection()
        {
            if (plugin != null && editorType != null && methodTryGet != null && propertyIsInplace != null)
                return true;
            plugin = PlugIn.Find(new Guid("f2231a2f-66bf-4558-94ce-988c15aede65"));
            if (plugin == null)
                return false;
            // Passing true makes GetType throw if the type is missing, instead of returning null.
            editorType = plugin.GetType().Assembly.GetType("BlockEdit.Editor", true);
            methodTryGet = editorType.GetMethod("TryGet", new Type[] { typeof(RhinoDoc) });
            propertyIsInplace = editorType.GetProperty("InPlaceEditIsRunning");
            return true;
        }

        static public bool IsInBlockEditMode()
        {
            if (!CacheReflection())
                return false;
            var editor = methodTryGet.Invoke(null, new object[] { RhinoDoc.ActiveDoc });
            if (editor == null)
                return false;
            return (bool)propertyIsInplace.GetValue(editor);
        }
    }
}
