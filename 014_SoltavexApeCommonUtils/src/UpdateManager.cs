/*
 * Works out, at construction, whether a plug-in build has entered its expiry window and whether a
 * newer version has been published. The constructor copies values from a VersionConfig, derives
 * the days left and the UpToDate and Expired flags from the creation date, and builds a message
 * with GetVersionStatus. It then fetches the published version with GetLatestVersion and compares
 * it through IsNewerVersion. The download blocks the constructor, and afterwards every result is
 * read back through properties.
 */
namespace Soltavex.Ape.CommonUtils
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Threading.Tasks;

    public class UpdateManager
    {
        public DateTime CreationDate;
        public string PluginName { get; private set; }
        public string CurrentVersion { get; private set; }
        public int DaysLeftForExpiration { get; private set; }
        public bool UpToDate { get; private set; }
        public bool Expired { get; private set; }
        public string VersionStatus { get; private set; }
        public string LatestVersion { get; private set; }
        public bool NewVersionAvailable { get; private set; }
        public int warningDays { get; }

        public UpdateManager(VersionConfig licenseConfig)
        {
            string url = licenseConfig.LatestVersionUrl;
            CreationDate = licenseConfig.CreationDate;
            CurrentVersion = licenseConfig.Version;
            PluginName = licenseConfig.PlugInName;
            warningDays = licenseConfig.WarningLV2Days;

            // Check Version Expiration
            TimeSpan days = DateTime.Today - licenseConfig.CreationDate;
            // Counts whole days since creation. For example, with ExpirationDays 90 and a creation
            // date 100 days ago, DaysLeftForExpiration is -10.
            DaysLeftForExpiration = licenseConfig.ExpirationDays - days.Days;

            // -1 disables expiry and marks the build up to date, although DaysLeftForExpiration is
            // still computed from -1.
            if (licenseConfig.ExpirationDays == -1)
            {
                UpToDate = true;
                Expired = false;
            }
            else if (days.TotalDays > licenseConfig.ExpirationDays)
            {
                // This applies only once the elapsed days exceed the limit: with a limit of 90,
                // day 90 is not yet expired and day 91 is.
                UpToDate = false;
                Expired = true;
            }
            else if (days.TotalDays > licenseConfig.WarningLV1Days)
            {
                // Between WarningLV1Days and the expiry, the build is flagged as not up to date
                // but not expired. WarningLV2Days is only copied into warningDays.
                UpToDate = false;
                Expired = false;
            }
            else
            {
                UpToDate = true;
                Expired = false;
            }
            // This must run after the flags are set, because it reads them to choose the message.
            GetVersionStatus();

            // Check Latest Version
            LatestVersion = GetLatestVersion(PluginName, url);
            // Only the empty string skips the comparison; it comes back when the download fails or
            // the plug-in name is absent from the response.
            if (LatestVersion != "")
            {
                NewVersionAvailable = IsNewerVersion(LatestVersion);
            }
        }
        /// <summary>
        /// Picks one of three messages from the flags. For example, version 1.2 with 12 days left
        /// and not up to date gives "v1.2 will expire in 12 days. Please consider to update your
        /// Plug-in."
        /// </summary>
        public void GetVersionStatus()
        {
            if (Expired)
            {
                VersionStatus = PluginName + " v" + CurrentVersion + " has expired. Please update your Plug-In.";
            }
            else if (!UpToDate && !Expired)
            {
                VersionStatus = string.Format(
                    "v{0} will expire in {1} days. Please consider to update your Plug-in.",
                    CurrentVersion,
                    DaysLeftForExpiration
                );
            }
            else
            {
                // CreationDate is formatted with ToLongDateString, which uses the current culture.
                VersionStatus = "v" + CurrentVersion + " from " + CreationDate.ToLongDateString();
            }
        }
        /// <summary>
        /// Downloads a JSON object keyed by plug-in name, where each value is a string map, and
        /// returns that plug-in's "Version" entry. A failed download returns an empty string.
        /// </summary>
        public static string GetLatestVersion(string plugInName, string url)
        {
            WebClient client;
            string latestVersion = "";
            string content = "";
            try
            {
                client = new WebClient();
                try
                {
                    // Return the resulting string from the specified URL
                    if (ServicePointManager.SecurityProtocol != 0)
                    {
                        // Adds TLS 1.2 to the process-wide protocol set and removes SSL 3, TLS 1.0
                        // and TLS 1.1. The change affects every later connection in the process. A
                        // value of 0 (SystemDefault) is left alone so the operating system keeps
                        // choosing.
                        ServicePointManager.SecurityProtocol = (ServicePointManager.SecurityProtocol | SecurityProtocolType.Tls12)
                            & ~(SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls | SecurityProtocolType.Tls11);
                    }
                    // Runs the download on a pool thread and blocks on Result, so the caller
                    // waits. A failure arrives as an AggregateException, which the outer catch
                    // turns into an empty string.
                    content = Task.Run(async () => await client.DownloadStringTaskAsync(url)).Result;
                }
                finally
                {
                    if (client != null)
                    {
                        ((IDisposable)client).Dispose();
                    }
                }
            }
            catch (Exception) { return latestVersion; }

            // Try to parse the string as json
            Dictionary<string, Dictionary<string, string>> resultObject = Newtonsoft.Json.JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(content);
            // When the plug-in name is missing, latestVersion keeps its empty starting value.
            if (resultObject.TryGetValue(plugInName, out Dictionary<string, string> pluginName))
            {
                pluginName.TryGetValue("Version", out latestVersion);
            }
            return latestVersion;
        }
        public bool IsNewerVersion(string latestVersion)
        {
            string[] lVersions = ConvertSemanticVersion(latestVersion).Split('.');
            string[] cVersions = CurrentVersion.Split('.');
            for (int i = 0; i < lVersions.Length; i++)
            {
                int lv = 0, cv = 0;
                // A part that does not parse counts as 0.
                _ = int.TryParse(lVersions[i], out lv);
                _ = int.TryParse(cVersions[i], out cv);
                if (lv > cv)
                {
                    return true;
                }
                else if (lv < cv)
                {
                    return false;
                }
            }
            // If every compared part is equal, the latest version is not considered newer.
            return false;
        }
        /// <summary>
        /// Produces four dot-separated parts, where the fourth marks the release phase.
        /// </summary>
        private static string ConvertSemanticVersion(string version)
        {
            // Input that already has three dots is returned unchanged.
            if (version.Count(c => c == '.') == 3)
            {
                return version;
            }

            var splitVersion = version.Split('-');
            if (splitVersion.Length == 1)
            {
                // Example: "1.2.0" becomes "1.2.0.3".
                return version + ".3"; //3 indicates final build
            }

            string phase = splitVersion[splitVersion.Length - 1];
            string versionNumber = phase switch
            {
                "alpha" => "1",
                "beta" => "2",
                //default is the final release
                _ => "0",
            };
            return splitVersion[0] + "." + versionNumber;
        }
    }
}
