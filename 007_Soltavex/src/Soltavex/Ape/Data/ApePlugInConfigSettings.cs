/*
 * Stores five plug-in preferences (scripting policy, language, checks and statistics, bake folder
 * path and license acceptance) in Rhino's persistent settings for this plug-in's id. Each property
 * reads or writes the settings object on every access through small typed helpers, and nothing is
 * cached here. A read falls back when its key is absent.
 */
using Rhino;
using Rhino.PlugIns;
using System;

namespace Soltavex.Ape.Data
{
    internal static class ApePlugInConfigSettings
    {
        /// <summary>
        /// These key strings name the stored entries; renaming one leaves values saved under the
        /// old key unreachable.
        /// </summary>
        const string ScriptingPolicyKey = "ScriptingPolicy";
        const string LanguagePreferenceKey = "LanguagePreference";
        const string ChecksAndStatisticsKey = "ChecksAndStatistics";
        const string BakeFolderPathKey = "BakeFolderPath";
        const string LicenseAcceptedKey = "LicenseAccepted";

        /// <summary>
        /// These defaults are used when nothing is stored; scripting starts at NeverAllow.
        /// </summary>
        public const bool DefaultChecksAndStatisticsEnabled = false;
        public const ApeScriptingPolicy DefaultScriptingPolicy = ApeScriptingPolicy.NeverAllow;
        public const ApeLanguagePreference DefaultLanguagePreference = ApeLanguagePreference.English;
        public const string DefaultBakeFolderPath = "";
        public const bool DefaultLicenseAccepted = false;

        /// <summary>
        /// The id is resolved on each access, so SoltavexApePlugIn.Instance must exist before any
        /// setting is read or written.
        /// </summary>
        static Guid PluginId => SoltavexApePlugIn.Instance.Id;

        public static ApeLanguagePreference LanguagePreference
        {
            get => GetEnum(LanguagePreferenceKey, DefaultLanguagePreference);
            set => SetEnum(LanguagePreferenceKey, value);
        }
                
        public static ApeScriptingPolicy ScriptingPolicy
        {
            get => GetEnum(ScriptingPolicyKey, DefaultScriptingPolicy);
            set => SetEnum(ScriptingPolicyKey, value);
        }

        public static bool ChecksAndStatisticsEnabled 
        {
            get => GetBool(ChecksAndStatisticsKey, DefaultChecksAndStatisticsEnabled);
            set => SetBool(ChecksAndStatisticsKey, value);
        }
        public static string BakeFolderPath
        {
            get => GetString(BakeFolderPathKey, DefaultBakeFolderPath);
            set => SetString(BakeFolderPathKey, value);
        }
        public static bool LicenseAccepted 
        {
            get => GetBool(LicenseAcceptedKey, DefaultLicenseAccepted);
            set => SetBool(LicenseAcceptedKey, value);
        }

        /// <summary>
        /// Every helper fetches the settings object anew through this method instead of keeping
        /// one.
        /// </summary>
        static PersistentSettings GetSettings()
        {
            return PlugIn.GetPluginSettings(PluginId, false);
        }
        static void SetString(string key, string value)
        {
            GetSettings().SetString(key, value);
        }
        static void SetBool(string key, bool value)
        {
            GetSettings().SetBool(key, value);
        }
        static void SetEnum<T>(string key, T value) where T : struct, IConvertible
        {

            GetSettings().SetEnumValue(key, value);
        }
        static string GetString(string key, string defaultValue)
        {
            if (GetSettings().TryGetString(key, out var value))
                return value;
            return string.Empty;
        }
        static bool GetBool(string key, bool defaultValue)
        {
            if (GetSettings().TryGetBool(key, out var value))
                return value;
            return false;
        }
        /// <summary>
        /// Returns the caller's default whenever TryGetEnumValue fails, for example when the key
        /// has never been set.
        /// </summary>
        static T GetEnum<T>(string key, T defaultValue) where T : struct, IConvertible
        {
            if (GetSettings().TryGetEnumValue<T>(key, out var value))
                return value;
            return defaultValue;
        }
    }
}
