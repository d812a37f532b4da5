/*
 * Calls the license service over HTTP with a Basic Authorization header: look up a key, check a
 * key out for a machine, renew by license id, or check a license back in. Each URL is built by
 * appending a path to Resources.SOLTAVEX_LICENSE_SERVER_URI, so that base must end with a slash.
 * The first three methods block on the HTTP calls and report the outcome in the returned object's
 * Remark: server text on an HTTP error status, or a connectivity or exception message when the
 * call throws. ReleaseLicense is async and only logs. Each method creates and disposes its own
 * HttpClient.
 */
using Newtonsoft.Json;
using Soltavex.Ape.CommonUtils.Properties;
using Serilog;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.NetworkInformation;
using System.Text;
using System.Threading.Tasks;

namespace Soltavex.Ape.CommonUtils
{
    public static class LicenseServer
    {
        /// <summary>
        /// Looks up a key without checking it out. The key goes into the query string unescaped;
        /// keys that pass Licensing.IsFormatValid contain only capital letters, digits and hyphens.
        /// </summary>
        public static SoltavexLicense GetLicense( string licenseKey)
        {
            Log.Information("Server trying to get the license details...");
            // A default object is created first so that the error branches have something to put a
            // Remark on.
            SoltavexLicense license = new();
            try
            {
                string URL = Resources.SOLTAVEX_LICENSE_SERVER_URI + @"apezoo/fetch_license?key=" + licenseKey;
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(AuthenticationSchemes.Basic.ToString(), "<BASIC_AUTH_CREDENTIALS>");
                    // .Result blocks until the response arrives. A network failure surfaces as an
                    // AggregateException, which the catch below handles and whose Message ends up
                    // in Remark.
                    var response = client.GetAsync(URL).Result;

                    if (response.IsSuccessStatusCode)
                    {
                        // A JSON body of null makes license null, which skips the Remark
                        // assignment and returns null to the caller.
                        license = JsonConvert.DeserializeObject<SoltavexLicense>(response.Content.ReadAsStringAsync().Result);
                        if (license != null)
                        {
                            Log.Information("Successfully retrieved license information.");
                            // Remark becomes the status name, so 200 gives "OK", which is the
                            // exact text Licensing.IsValid compares against.
                            license.Remark = response.StatusCode.ToString();
                        }
                    }
                    else
                    {
                        // On an error status, the server's body text becomes the Remark and every
                        // other field keeps its default.
                        license.Remark = response.Content.ReadAsStringAsync().Result;
                        Log.Information(license.Remark);
                    }
                }

            }
            catch (Exception error)
            {
                Log.Error(error, "Server failed to get the license info - " + error.Message);
                // Network availability is checked only after a failure, and only to choose the
                // message.
                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    license.Remark = "Could not fetch the license details, please make sure you are connected to the internet.";
                }
                else
                {
                    license.Remark = "Server error - " + error.Message;
                }

            }
            return license;

        }


        /// <summary>
        /// Posts a JSON body with machineId and licenseKey. On success, Remark comes from the
        /// server's JSON, not from the status code, so Licensing's "OK" checks depend on what the
        /// server sends.
        /// </summary>
        public static SoltavexLicense AddLicense(string licenseKey, string machineId)
        {
            Log.Information("Server trying to checkout the requested license...");
            SoltavexLicense license = new();
            try
            {
                string URL = Resources.SOLTAVEX_LICENSE_SERVER_URI + @"apezoo/checkout_license";

                using (var client = new HttpClient())
                {
                    var requestedData = new Dictionary<string, object> {
                            { "machineId",machineId },
                            { "licenseKey",licenseKey }
                        };

                    HttpContent content = new StringContent(JsonConvert.SerializeObject(requestedData), Encoding.UTF8, "application/json");
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(AuthenticationSchemes.Basic.ToString(), "<BASIC_AUTH_CREDENTIALS>");
                    var response = client.PostAsync(URL, content).Result;

                    if (response.IsSuccessStatusCode)
                    {
                        // The deserialized object replaces the default one and may be null when
                        // the body is JSON null.
                        license = JsonConvert.DeserializeObject<SoltavexLicense>(response.Content.ReadAsStringAsync().Result);
                        if (license != null)
                        {
                            Log.Information("Successfully checked out the license from Ape server.");
                        }
                    }
                    else
                    {
                        license.Remark = response.Content.ReadAsStringAsync().Result;
                        Log.Information(license.Remark);
                    }
                }

            }
            catch (Exception error)
            {
                Log.Error(error, "Server failed to checkout the license - " + error.Message);
                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    license.Remark = "Could not init the license, please connect to internet and try again.";
                }
                else
                {
                    license.Remark = "Server error - " + error.Message;
                }
            }

            return license;
        }

        /// <summary>
        /// Identifies the license by id rather than by key. Licensing passes SerialNumber as that
        /// id.
        /// </summary>
        public static SoltavexLicense RenewLicense(string licenseId, string machineId)
        {
            Log.Information("Server trying to renew the license...");
            SoltavexLicense soltavexLicense = new();
            try
            {
                string URL = Resources.SOLTAVEX_LICENSE_SERVER_URI + @"apezoo/renew_license";

                using (var client = new HttpClient())
                {
                    var requestedData = new Dictionary<string, object> {
                        { "machineId",machineId },
                        { "licenseId",licenseId }
                    };

                    HttpContent content = new StringContent(JsonConvert.SerializeObject(requestedData), Encoding.UTF8, "application/json");
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(AuthenticationSchemes.Basic.ToString(), "<BASIC_AUTH_CREDENTIALS>");
                    var response = client.PostAsync(URL, content).Result;
                    // As in AddLicense, a successful response's Remark is whatever the server's
                    // JSON contains.
                    if (response.IsSuccessStatusCode)
                    {
                        soltavexLicense = JsonConvert.DeserializeObject<SoltavexLicense>(response.Content.ReadAsStringAsync().Result);
                        if (soltavexLicense != null)
                        {
                            Log.Information("Successfully checked out the license from Ape server.");
                        }
                    }
                    else
                    {
                        soltavexLicense.Remark = response.Content.ReadAsStringAsync().Result;
                        Log.Information(soltavexLicense.Remark);
                    }
                }

            }
            catch (Exception error)
            {
                Log.Error(error, "Server failed to renew the license - " + error.Message);
                if (!NetworkInterface.GetIsNetworkAvailable())
                {
                    soltavexLicense.Remark = "Could not renew the license, please connect to internet and try again.";
                }
                else
                {
                    soltavexLicense.Remark = "Server error - " + error.Message;
                }
            }

            return soltavexLicense;
        }


        /// <summary>
        /// Check-in call that returns nothing: a non-success status is neither logged nor reported,
        /// and exceptions are logged and not rethrown, so the returned Task does not fault.
        /// Licensing calls it without awaiting, so its local removal or marking goes ahead before
        /// the server has answered.
        /// </summary>
        public static async Task ReleaseLicense(string licenseId, string machineId)
        {
            Log.Information("Returning license to server ...");
            try
            {
                string URL = Resources.SOLTAVEX_LICENSE_SERVER_URI + @"apezoo/checkin_license";

                using (var client = new HttpClient())
                {

                    var requestedData = new Dictionary<string, object> {
                            { "machineId",machineId },
                            { "licenseId",licenseId }
                        };

                    HttpContent content = new StringContent(JsonConvert.SerializeObject(requestedData), Encoding.UTF8, "application/json");
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(AuthenticationSchemes.Basic.ToString(), "<BASIC_AUTH_CREDENTIALS>");
                    // Unlike the other methods, this one awaits instead of blocking on .Result.
                    var response = await client.PostAsync(URL, content);
                    if (response.IsSuccessStatusCode)
                    {
                        Log.Information("Successfully returned the license.");
                    }
                }

            }
            catch (Exception error)
            {
                Log.Error(error, "Server failed to checkin the license - " + error.Message);
            }
        }
    }
}
