/*
 * Reports installation and usage data to a remote service as JSON over HTTP, using addresses taken
 * from the project's resources. A setup is first registered with a POST, and the reply carries the
 * install id the server assigns. Later calls send that id back, either in a usage record or in an
 * updated setup record sent with PUT. Each method creates its own HttpClient and discards every
 * exception, so callers only ever see a null id or a completed task.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System.Threading.Tasks;
using System.Text;
using System.Collections.Generic;

namespace Soltavex.CommonUtils
{
    public static class SoltavexServer
    {
        /// <summary>
        /// Returns the install id from the response body, or null if the status is not a success
        /// code or any exception occurs.
        /// </summary>
        public static async Task<string> AddSetupInformation(SetupInfo info)
        {
            string setupId = null;
            try
            {
                var installUri = Properties.Resources.SOLTAVEX_SERVER_INSTALL_URI;

                using (var client = new HttpClient())
                {
                    // The keys match SetupInfo property names, so the same type can read the
                    // reply. InstallId is left out because the server assigns it.
                    HttpContent content = new StringContent(JsonConvert.SerializeObject(new Dictionary<string, string>
                    {
                        { "ProductName",                    info.ProductName },
                        { "ProductVersion",                 info.ProductVersion },
                        { "ProductId",                      info.ProductId },
                        { "RhinoVersion",                   info.RhinoVersion },
                        { "RhinoLanguage",                  info.RhinoLanguage },
                        { "MachineId",                      info.MachineId },
                        { "OperatingSystemProductName",     info.OperatingSystemProductName },
                        { "OperatingSystemLanguage",        info.OperatingSystemLanguage },
                        { "TimeZoneId",                     info.TimeZoneId }
                    }), Encoding.UTF8, "application/json");
                    var response = await client.PostAsync(installUri, content);
                    if (response.IsSuccessStatusCode)
                    {
                        var recievedInfo = JsonConvert.DeserializeObject<SetupInfo>(await response.Content.ReadAsStringAsync());
                        // Only InstallId is taken from the reply; any other fields the server
                        // returns are ignored.
                        setupId = recievedInfo.InstallId;
                    }
                }
            }
            catch (Exception)
            {
            }
            return setupId;
        }

        /// <summary>
        /// Posts the install id and plug-in version as a usage record. The response, including any
        /// error status, is not inspected.
        /// </summary>
        public static async Task AddUsagaInformation(string setupId, string version)
        {
            try
            {
                var usageUri = Properties.Resources.SOLTAVEX_SERVER_USAGE_URI;

                using (var client = new HttpClient())
                {
                    HttpContent content = new StringContent(JsonConvert.SerializeObject(new Dictionary<string, string>
                    {
                        { "InstallId",      setupId },
                        { "PluginVersion",  version }
                    }), Encoding.UTF8, "application/json");
                    await client.PostAsync(usageUri, content);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Sends the setup record with InstallId added, using PUT to the same address that
        /// AddSetupInformation posts to. The outcome is not inspected.
        /// </summary>
        public static async Task UpdateSetupInformation(SetupInfo info)
        {
            try
            {
                var installUri = Properties.Resources.SOLTAVEX_SERVER_INSTALL_URI;

                using (var client = new HttpClient())
                {
                    HttpContent content = new StringContent(JsonConvert.SerializeObject(new Dictionary<string, string> {
                        { "ProductName",                    info.ProductName },
                        { "ProductVersion",                 info.ProductVersion },
                        { "ProductId",                      info.ProductId },
                        { "RhinoVersion",                   info.RhinoVersion },
                        { "RhinoLanguage",                  info.RhinoLanguage },
                        { "MachineId",                      info.MachineId },
                        { "InstallId",                      info.InstallId },
                        { "OperatingSystemProductName",     info.OperatingSystemProductName },
                        { "OperatingSystemLanguage",        info.OperatingSystemLanguage },
                        { "TimeZoneId",                     info.TimeZoneId }
                    }), Encoding.UTF8, "application/json");
                    await client.PutAsync(installUri, content);
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
