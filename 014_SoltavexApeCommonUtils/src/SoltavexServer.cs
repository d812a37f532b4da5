/*
 * Sends telemetry and licensing requests to remote HTTP endpoints whose base addresses come from
 * the assembly's string resources. Each public method builds a string-keyed dictionary, serializes
 * it with Json.NET into a UTF-8 JSON body, and posts or puts it through a short-lived HttpClient
 * of its own. The license and user calls add a Basic authorization header, and the two
 * registration calls first screen the email with IsValidEmail. No state is shared between calls,
 * so they can be made in any order. Exceptions are caught and logged through Serilog rather than
 * thrown, and only the obsolete checkout returns data.
 */
namespace Soltavex.Ape.CommonUtils
{
    using Newtonsoft.Json;
    using Soltavex.Ape.CommonUtils.Properties;
    using Serilog;
    using System;
    using System.Collections.Generic;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Text;
    using System.Threading.Tasks;

    public static class SoltavexServer
    {
        #region Server External

        ///<summary>
        ///Add setup information to the Telemetry database hosted on Soltavex's server.
        ///</summary>
        public static async Task AddSetupInformation(SetupInfo info)
        {
            Log.Information("Server trying to add setup information...");
            try
            {
                // The install endpoint is shared with UpdateSetupInformation.
                string url = Resources.SOLTAVEX_SERVER_INSTALL_URI;

                // A new client is created for each call and disposed when the block ends, after
                // the awaited request has completed.
                using (HttpClient client = new HttpClient())
                {
                    // Keys repeat the property names exactly. Ten properties are sent, and
                    // OperatingSystemEdition, OperatingSystemVersion and RhinoLicenseType are not
                    // among them.
                    var input = new Dictionary<string, string>
                    {
                        { "ProductName", info.ProductName},
                        { "ProductVersion", info.ProductVersion },
                        { "ProductId", info.ProductId},
                        { "RhinoVersion", info.RhinoVersion },
                        { "RhinoLanguage", info.RhinoLanguage },
                        { "MachineId", info.MachineId },
                        { "InstallId", info.InstallId },
                        { "OperatingSystemProductName", info.OperatingSystemProductName },
                        { "OperatingSystemLanguage", info.OperatingSystemLanguage},
                        { "TimeZoneId", info.TimeZoneId},
                    };
                    HttpContent httpContent = new StringContent(JsonConvert.SerializeObject(input), Encoding.UTF8, "application/json");

                    // The response is discarded, so a non-success status is neither checked nor
                    // logged; only an exception reaches the catch below.
                    await client.PostAsync(url, httpContent);
                }
            }
            catch (Exception ex)
            {
                // Any exception, including the NullReferenceException from a null info, is logged
                // with the exception and swallowed, so the caller's task still completes normally.
                Log.Error(ex, "Server failed to store setup information!" + ex.Message);
            }
            // This runs after both success and a caught failure, so this message alone does not
            // show that the record was stored.
            Log.Information("Server finished adding setup information!");
        }

        ///<summary>
        ///Increment usage information to the Telemetry database hosted on Soltavex's server.
        ///</summary>
        public static async Task AddUsageInformation(string setupId, string version)
        {
            Log.Information("Server trying to add usage information...");
            try
            {
                string url = Resources.SOLTAVEX_SERVER_USAGE_URI;
                using (HttpClient client = new HttpClient())
                {
                    // The body has two fields; setupId is sent under the key InstallId, the same
                    // key AddSetupInformation uses.
                    var input = new Dictionary<string, string>
                    {
                        { "InstallId", setupId },
                        { "PluginVersion", version }
                    };
                    HttpContent httpContent = new StringContent(JsonConvert.SerializeObject(input), Encoding.UTF8, "application/json");

                    await client.PostAsync(url, httpContent);
                }
            }
            catch (Exception ex)
            {
                // Unlike the setup methods, this logs at warning level and passes only the
                // message, not the exception object, so no stack trace is recorded.
                Log.Warning("Server failed to add usage information!" + ex.Message);
            }
            Log.Information("Server finished adding usage information!");
        }

        ///<summary>
        ///Update setup information to the Telemetry database hosted on Soltavex's server.
        ///</summary>
        public static async Task UpdateSetupInformation(SetupInfo info)
        {
            Log.Information("Server trying to update setup information...");
            try
            {
                string url = Resources.SOLTAVEX_SERVER_INSTALL_URI;

                using (HttpClient client = new HttpClient())
                {
                    var input = new Dictionary<string, string>
                    {
                        { "ProductName", info.ProductName},
                        { "ProductVersion", info.ProductVersion },
                        { "ProductId", info.ProductId},
                        { "RhinoVersion", info.RhinoVersion },
                        { "RhinoLanguage", info.RhinoLanguage },
                        { "MachineId", info.MachineId },
                        { "InstallId", info.InstallId },
                        { "OperatingSystemProductName", info.OperatingSystemProductName },
                        { "OperatingSystemLanguage", info.OperatingSystemLanguage},
                        { "TimeZoneId", info.TimeZoneId},
                    };
                    HttpContent httpContent = new StringContent(JsonConvert.SerializeObject(input), Encoding.UTF8, "application/json");

                    // This sends PUT to the same address with the same ten-field body as
                    // AddSetupInformation; the HTTP method is the only difference.
                    await client.PutAsync(url, httpContent);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Server failed to update setup information!" + ex.Message);
            }
            Log.Information("Server finished updating setup information!");
        }

        /// <summary>
        /// Asks the license server to issue a license for email and pluginId. licenseType defaults
        /// to 0 and is sent as its decimal text, so 3 becomes "3".
        /// </summary>
        public static async Task RegisterApeUser(string email, Guid pluginId, int licenseType = 0)
        {

            Log.Information("Server trying to register the new user...");

            // An email that IsValidEmail rejects, including null or empty, ends the method right
            // after the first log line. No request is sent and the task completes without any sign
            // of failure.
            if (!IsValidEmail(email))
            {
                return;
            }
            Log.Information("Email validity check done!");

            try
            {
                // The path is joined by plain concatenation, so the resource value needs a
                // trailing slash. With one, the result is base plus "api/License"; without it, the
                // two segments run together.
                string url = Resources.SOLTAVEX_LICENSE_SERVER_URI + @"api/License";

                using (var client = new HttpClient())
                {
                    var requestData = new Dictionary<string, object> {
                        { "productId", pluginId.ToString() },
                        { "licenseType", licenseType.ToString() }, //use string because server expects so
                        { "requestedBy", "SoltavexPlugin" },
                        { "customerEmail", email },
                    };

                    HttpContent httpContent = new StringContent(JsonConvert.SerializeObject(requestData), Encoding.UTF8, "application/json");
                    // The scheme name is the AuthenticationSchemes.Basic enum name, "Basic". The
                    // header is set on this client only, so it never leaks into other calls.
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(AuthenticationSchemes.Basic.ToString(), "<BASIC_AUTH_CREDENTIALS>");
                    var response = await client.PostAsync(url, httpContent);

                    var resultContent = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Server failed to register the user - " + ex.Message);

            }

            Log.Information("Server finished registering process");
        }

        /// <summary>
        /// Uses the same endpoint, email check and header as RegisterApeUser, but always sends
        /// license type "2" and adds the caller's first name, last name and userId.
        /// </summary>
        public static async Task RequestTrialLicense(string firstName, string lastName, string email, Guid pluginId, string userId)
        {

            // The log text is identical to RegisterApeUser's, so the two calls cannot be told
            // apart from these lines alone.
            Log.Information("Server trying to register the new user...");

            if (!IsValidEmail(email))
            {
                return;
            }
            Log.Information("Email validity check done!");

            try
            {
                string url = Resources.SOLTAVEX_LICENSE_SERVER_URI + @"api/License";

                using (var client = new HttpClient())
                {
                    var requestData = new Dictionary<string, object>
                    {
                        { "productId", pluginId.ToString() },
                        { "licenseType", "2" }, //use string because server expects so
                        { "requestedBy", "SoltavexPlugin" },
                        { "firstName", firstName },
                        { "lastName", lastName },
                        { "customerEmail", email },
                        { "userId", userId },
                    };

                    HttpContent httpContent = new StringContent(JsonConvert.SerializeObject(requestData), Encoding.UTF8, "application/json");
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(AuthenticationSchemes.Basic.ToString(), "<BASIC_AUTH_CREDENTIALS>");
                    var response = await client.PostAsync(url, httpContent);

                    var resultContent = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Server failed to register the user - " + ex.Message);

            }

            Log.Information("Server finished registering process");
        }

        /// <summary>
        /// Sends the user's profile together with machineId and pluginId to the User endpoint.
        /// Because UserInfo is a struct it can never be null, but any of its strings may be, and
        /// those are sent as JSON null.
        /// </summary>
        public static async Task ActivateUserPlugin(UserInfo user, Guid pluginId, string machineId, bool update = false)
        {

            // Unlike the two registration calls, this one does not check the email before sending.
            Log.Information("Server trying to register the user...");

            try
            {
                string url = Resources.SOLTAVEX_LICENSE_SERVER_URI + @"api/User";

                using (var client = new HttpClient())
                {
                    // The user's UserId travels under the key "id".
                    var requestData = new Dictionary<string, object> {
                        { "email", user.Email },
                        { "firstName", user.FirstName },
                        { "lastName", user.LastName },
                        { "organisation", user.Organisation },
                        { "address", user.Address },
                        { "country", user.Country },
                        { "industry", user.Industry },
                        { "id", user.UserId },
                        { "machineId", machineId },
                        { "productId", pluginId.ToString() },
                    };

                    HttpContent httpContent = new StringContent(JsonConvert.SerializeObject(requestData), Encoding.UTF8, "application/json");
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(AuthenticationSchemes.Basic.ToString(), "<BASIC_AUTH_CREDENTIALS>");

                    // update only chooses the verb: PUT when true, POST otherwise, with an
                    // identical body and header.
                    if (update)
                    {
                        await client.PutAsync(url, httpContent);
                    }
                    else
                    {
                        await client.PostAsync(url, httpContent);
                    }

                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Server failed to register the user - " + ex.Message);
            }

            Log.Information("Server finished registering process");
        }

        /// <summary>
        /// Accepts whatever System.Net.Mail.MailAddress can parse. Its constructor throws for null,
        /// empty or malformed text, and any exception turns the result to false. Display-name forms
        /// with the address in angle brackets are also accepted.
        /// </summary>
        private static bool IsValidEmail(string email)
        {
            bool valid = true;
            try
            {
                // The object is built only to trigger parsing and is then discarded.
                _ = new System.Net.Mail.MailAddress(email);
            }
            catch
            {
                valid = false;
            }
            return valid;
        }

        /// <summary>
        /// Returns an empty SoltavexLicense after an exception or a non-success status, so callers
        /// can tell failure only by its default field values.
        /// </summary>
        [Obsolete]
        public static async Task<SoltavexLicense> CheckoutLicenseObsolete(string productId, string licenseKey, string machineId)
        {
            Log.Information("Server trying to checkout the requested license...");
            // Starts empty and is the object returned on every path, so the caller never receives
            // null.
            SoltavexLicense licenseState = new();
            try
            {
                // This path sits under the same license base as the User and License calls but
                // names a different route.
                string url = Resources.SOLTAVEX_LICENSE_SERVER_URI + @"apezoo/checkout_license";
                using (var client = new HttpClient())
                {
                    var requestData = new Dictionary<string, object> {
                        { "machineId", machineId },
                        { "licenseKey", licenseKey},
                        { "productId", productId}
                    };

                    HttpContent httpContent = new StringContent(JsonConvert.SerializeObject(requestData), Encoding.UTF8, "application/json");
                    client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue(AuthenticationSchemes.Basic.ToString(), "<BASIC_AUTH_CREDENTIALS>");
                    var response = await client.PostAsync(url, httpContent);

                    // Only a success status leads to reading the body. Any other status leaves the
                    // using block and reaches the final return with the empty state.
                    if (response.IsSuccessStatusCode)
                    {
                        Log.Information("Successfully checked out the license from Ape server.");
                        var resultContent = await response.Content.ReadAsStringAsync();

                        // Malformed JSON throws here and is caught below. A body of the literal
                        // null deserializes to null, which skips the copy but still returns
                        // through the success branch.
                        SoltavexLicense license = JsonConvert.DeserializeObject<SoltavexLicense>(resultContent);
                        if (license != null)
                        {
                            // Only SerialNumber and the capped expiry are copied into the returned
                            // object.
                            licenseState.SerialNumber = license.SerialNumber;

                            var serverLeaseExpiryDate = license.Expiry;
                            // The lease is capped at 20 days from now. For example, an expiry 30
                            // days ahead becomes now plus 20 days, while one 5 days ahead, or
                            // already past, is kept as sent.
                            if (DateTime.UtcNow.AddDays(20) < license.Expiry)
                            {
                                serverLeaseExpiryDate = DateTime.UtcNow.AddDays(20);
                            }
                            licenseState.LeaseExpiry = serverLeaseExpiryDate;
                        }
                        return licenseState;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Server failed to checkout the license - " + ex.Message);
            }

            return licenseState;
        }

        #endregion Server External
    }
}
