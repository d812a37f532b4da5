/*
 * Decides, when constructed, whether a plug-in build is current, nearing expiry or expired, based
 * on its creation date and the day limits a VersionConfig supplies. It builds a status message
 * from that result and checks a remote JSON file for a newer published version. The constructor
 * runs the steps in a fixed order: first the expiry flags, then GetVersionStatus, which reads
 * those flags, then a blocking download whose result feeds IsNewerVersion. Versions are compared
 * part by part as integers, after ConvertSemanticVersion turns a hyphenated pre-release tag into a
 * fourth number.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace Soltavex.CommonUtils
{
    /// <summary>
    /// Supplies the settings for one plug-in; an ExpirationDays of -1 turns expiry off.
    /// </summary>
    public abstract class VersionConfig
    {
        public abstract int ExpirationDays { get; }
        public abstract int WarningLV1Days { get; }
        public abstract int WarningLV2Days { get; }
        public abstract DateTime CreationDate { get; }
        public abstract string Version { get; }
        public abstract string PlugInName { get; }
        public abstract string LatestVersionUrl { get; }
    }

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
            var latestVersionUrl = licenseConfig.LatestVersionUrl;
            CreationDate = licenseConfig.CreationDate;
            CurrentVersion = licenseConfig.Version;
            PluginName = licenseConfig.PlugInName;
            warningDays = licenseConfig.WarningLV2Days;

            // Example: with a creation date 20 days before today, ExpirationDays 30 and
            // WarningLV1Days 15, DaysLeftForExpiration is 10. Since 20 exceeds 15 but not 30, the
            // build is marked as not up to date but not expired.
            var timeSinceCreation = DateTime.Today - licenseConfig.CreationDate;
            DaysLeftForExpiration = licenseConfig.ExpirationDays - timeSinceCreation.Days;

            // The -1 check comes first because any age above zero would exceed -1 and mark the
            // build expired.
            if (licenseConfig.ExpirationDays == -1)
            {
                UpToDate = true;
                Expired = false;
            }
            else if (timeSinceCreation.TotalDays > licenseConfig.ExpirationDays)
            {
                UpToDate = false;
                Expired = true;
            }
            else if (timeSinceCreation.TotalDays > licenseConfig.WarningLV1Days)
            {
                UpToDate = false;
                Expired = false;
            }
            else
            {
                UpToDate = true;
                Expired = false;
            }

            GetVersionStatus();

            // This call blocks the constructor until the download finishes or fails. An empty or
            // null result leaves NewVersionAvailable false.
            LatestVersion = GetLatestVersion(PluginName, latestVersionUrl);
            if (!string.IsNullOrEmpty(LatestVersion))
            {
                NewVersionAvailable = IsNewerVersion(LatestVersion);
            }
        }

        /// <summary>
        /// Must run after Expired and UpToDate are set, since the message is chosen from them.
        /// </summary>
        public void GetVersionStatus()
        {
            if (Expired)
            {
                VersionStatus = $"{PluginName} v{CurrentVersion} has expired. Please update your Plug-In.";
            }
            else if (!UpToDate && !Expired)
            {
                VersionStatus = $"v{CurrentVersion} will expire in {DaysLeftForExpiration} days. Please consider to update your Plug-in.";
            }
            else
            {
                VersionStatus = $"v{CurrentVersion} from {CreationDate.ToLongDateString()}";
            }
        }

        /// <summary>
        /// Expects a JSON object keyed by plug-in name, where each value holds a Version entry.
        /// Returns an empty string if the plug-in is missing or anything fails, and null if the
        /// plug-in entry exists without a Version key.
        /// </summary>
        public static string GetLatestVersion(string plugInName, string url)
        {
            string latestVersion = "";
            string jsonResult = "";

            try
            {
                using (var client = new WebClient())
                {
                    // This is a process-wide setting, so it also changes the protocols used by
                    // other connections in the same process.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;
                    jsonResult = Task.Run(async () => await client.DownloadStringTaskAsync(url)).Result;
                }
                var jsonContent = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(jsonResult);
                Dictionary<string, string> plugInInfo;
                if (jsonContent.TryGetValue(plugInName, out plugInInfo))
                {
                    plugInInfo.TryGetValue("Version", out latestVersion);
                }
            }
            catch (Exception)
            {
                return latestVersion;
            }

            return latestVersion;
        }

        public bool IsNewerVersion(string latestVersion)
        {
            var newVersionStr = ConvertSemanticVersion(latestVersion).Split('.');

            var currentVersionStr = CurrentVersion.Split('.');

            for (int i = 0; i < newVersionStr.Length; i++)
            {
                int.TryParse(newVersionStr[i], out int newVersionInt);

                int.TryParse(currentVersionStr[i], out int currentVersionInt);

                if (newVersionInt > currentVersionInt)
                {
                    return true;
                }
                else if (newVersionInt < currentVersionInt)
                {
                    return false;
                }
            }

            return false;
        }

        private static string ConvertSemanticVersion(string version)
        {
            if (version.Count(c => c == '.') == 3)
                return version;

            string[] sub = version.Split('-');

            if (sub.Length == 1)
            {
                return version + ".3";
            }
            else
            {
                string typeNum;
                switch (sub[sub.Length - 1])
                {
                    case "alpha":
                        typeNum = "1";
                        break;
                    case "beta":
                        typeNum = "2";
                        break;
                    default:
                        typeNum = "0";
                        break;
                }

                return sub[0] + "." + typeNum;
            }
        }
    }
}
