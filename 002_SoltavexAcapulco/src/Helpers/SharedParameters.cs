/*
 * Keeps plugin-wide state for an object-naming command and routes its persistent options through
 * Rhino's plugin settings store. The key strings name the stored entries, the def values are the
 * fallbacks, and the Get and Set wrappers read and write entries under one plugin Guid. The
 * mutable static properties are not persisted and are shared by every caller in the process.
 * PanelObjectSelection builds a selection prompt that the caller must still run.
 */
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input.Custom;
using System;
using System.Collections.Generic;

namespace Soltavex.Acapulco.Helpers
{
    public class SharedParameters
    {
        #region Shared Keywords
        /// <summary>
        /// All keys share one prefix. A renamed key reads back its default until a new value is
        /// saved under the new name.
        /// </summary>
        public static readonly string keyPrefix = "acNameObjectsNew_Prefix";
        public static readonly string keySuffix = "acNameObjectsNew_Suffix";
        public static readonly string keyLock = "acNameObjectsNew_Lock";
        public static readonly string keyHide = "acNameObjectsNew_Hide";
        public static readonly string keyDot = "acNameObjectsNew_Dot";
        public static readonly string keyGroup = "acNameObjectsNew_Group";
        public static readonly string keyOverwrite = "acNameObjectsNew_Overwrite";
        public static readonly string keyAppend = "acNameObjectsNew_Append";
        public static readonly string keyIgnore = "acNameObjectsNew_Ignore";
        public static readonly string keyType = "acNameObjectsNew_Type";
        public static readonly string keyNumStart = "acNameObjectsNew_NumStart";
        public static readonly string keyNumDigits = "acNameObjectsNew_NumDigits";
        public static readonly string keyAphStart = "acNameObjectsNew_AphStart";
        public static readonly string keyAphChar = "acNameObjectsNew_AphChar";
        public static readonly string keyAphNum = "acNameObjectsNew_AphNum";
        #endregion
        #region Default Parameters

        /// <summary>
        /// These defaults are get-only, so they cannot change at run time. They suit being passed
        /// as the fallback argument of GetString, GetBool and GetInt.
        /// </summary>
        public static string defPrefix { get; } = "";
        public static string defSuffix { get; } = "";
        public static bool defLockObj { get; } = false;
        public static bool defHideObj { get; } = false;
        public static bool defCreateDot { get; } = true;
        public static bool defGroup { get; } = true;
        public static bool defOverwrite { get; } = true;
        public static bool defAppend { get; } = false;
        public static bool defIgnore { get; } = true;
        public static int defType { get; } = 0;
        public static int defNumStart { get; } = 0;
        public static int defNumDigits { get; } = 6;
        public static string defAphStartString { get; } = "AAA";
        public static int defAphCharCount { get; } = 6;
        public static bool defAphNumbers { get; } = false;

        /// <summary>
        /// Every settings call below passes this Guid, so changing it points all reads and writes
        /// at a different plugin's settings.
        /// </summary>
        public static readonly Guid PluginID = new Guid("c5a36c76-ae17-43d5-bbb6-72dcb8216fac");
        #endregion

        #region Shared Variable

        /// <summary>
        /// This value is shared across the session and persists between command runs until
        /// something resets it. It is never written to the settings store.
        /// </summary>
        public static int PanelValidator { get; set; } = 0;

        #endregion

        #region Class Methods
        public static void SetString(string Key, string LatestInput)
        {
            // Each call fetches the settings object anew. The false argument asks Rhino not to
            // load the plugin only to supply its settings.
            Rhino.PlugIns.PlugIn.GetPluginSettings(PluginID, false).SetString(Key, LatestInput);
        }

        public static void SetBool(string Key, bool LatestOption)
        {
            Rhino.PlugIns.PlugIn.GetPluginSettings(PluginID, false).SetBool(Key, LatestOption);
        }

        public static void SetInt(string Key, int LatestInteger)
        {
            Rhino.PlugIns.PlugIn.GetPluginSettings(PluginID, false).SetInteger(Key, LatestInteger);
        }

        /// <summary>
        /// The second argument is the fallback returned when Key has no saved value. Passing the
        /// matching def value keeps a first run consistent with the defaults.
        /// </summary>
        public static string GetString(string Key, string LatestInput)
        {
            return Rhino.PlugIns.PlugIn.GetPluginSettings(PluginID, false).GetString(Key, LatestInput);
        }

        public static bool GetBool(string Key, bool LatestOption)
        {
            return Rhino.PlugIns.PlugIn.GetPluginSettings(PluginID, false).GetBool(Key, LatestOption);
        }

        public static int GetInt(string Key, int LatestInteger)
        {
            return Rhino.PlugIns.PlugIn.GetPluginSettings(PluginID, false).GetInteger(Key, LatestInteger);
        }

        /// <summary>
        /// Like PanelValidator, these statics live for the whole session. The list starts empty and
        /// is not cleared by anything in this class.
        /// </summary>
        public static bool RunCommandCheck { get; set; } = false;
        public static List<ObjRef> sharedSelection { get; set; } = new List<ObjRef>();


        /// <summary>
        /// Returns a configured GetObject that has not yet prompted. The caller must still call Get
        /// or GetMultiple to collect objects.
        /// </summary>
        public static GetObject PanelObjectSelection(string commandPrompt)
        {
            GetObject go = new GetObject();
            go.SetCommandPrompt(commandPrompt);
            // Picking one member of a group selects the whole group. SubObjectSelect set to false
            // keeps picks to whole objects rather than their faces or edges.
            go.GroupSelect = true;
            go.SubObjectSelect = false;
            // Pressing Enter with nothing picked is not accepted as a result.
            go.AcceptNothing(false);
            // Objects selected before the command count as input. The second true ignores
            // pre-selected objects that fail any geometry filter.
            go.EnablePreSelect(true, true);
            return go;
        }
        #endregion
    }
}
