/*
 * Exercises the A.P.E. common utilities without a real backend: licence calls refused offline,
 * encryption and serialization round trips, CSV writing, version expiry and update checks, and
 * telemetry posts. The version cases use a VersionConfig subclass whose public fields let each
 * case move the creation date, expiry or update URL. The telemetry case serves a local
 * HttpListener on the port the posts go to and records the requests in the order they arrive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Soltavex.Ape.CommonUtils;
using Xunit;

namespace Soltavex.Tests.CommonUtils
{
    public class ApeCommonUtilsTests
    {
        private const string Key = "ENCRYPTION_KEY_PLACEHOLDER_32CHR";

        /// <summary>
        /// The expiry is 90 days, with warning levels at 60 and 80; CreationDate defaults to today,
        /// so a fresh config reports UpToDate.
        /// </summary>
        private class TestVersionConfig : VersionConfig
        {
            public int Expiration = 90, Lv1 = 60;
            public DateTime Created = DateTime.Today;
            public string Url = "http://localhost:5080/versions.json";
            public override int ExpirationDays => Expiration;
            public override int WarningLV1Days => Lv1;
            public override int WarningLV2Days => 80;
            public override DateTime CreationDate => Created;
            public override string Version => "1.2.0.3";
            public override string PlugInName => "Ape";
            public override string LatestVersionUrl => Url;
            public override bool IsBeta => false;
        }

        [Fact]
        public void LicenceCallsRefuseOfflineWithTheCodesMessage()
        {
            // A malformed key yields null, while the well-formed key below yields a licence that
            // carries the refusal in Remark.
            Assert.Null(Licensing.CheckoutLicense("not-a-key", "machine"));
            SoltavexLicense license = Licensing.CheckoutLicense("AB12-CD34-EF56-GH78-IJ90-KL12", "machine");
            Assert.True(license.Remark.StartsWith("Server error - ") || license.Remark.StartsWith("Could not init the license"), license.Remark);
            Assert.False(Licensing.IsValid(license));
            Assert.False(Licensing.IsKeyAvailable("AB12-CD34-EF56-GH78-IJ90-KL12"));
            // A full-length key with this prefix counts as a creator key; the prefix followed by
            // one character does not.
            Assert.True(Licensing.IsCreatorKey("AP1C-CD34-EF56-GH78-IJ90-KL12"));
            Assert.False(Licensing.IsCreatorKey("AP1Cx"));
        }

        [Fact]
        public void EncryptionRoundTripsAndRejectsAnotherKey()
        {
            string cipher = Encryption.EncryptString(Key, "[{\"Key\":\"A\"}]");
            Assert.Equal("[{\"Key\":\"A\"}]", Encryption.DecryptString(Key, cipher));
            Assert.Equal("plain", AesOperation.DecryptString(Key, AesOperation.EncryptString(Key, "plain")));
            // Decrypting with a different key of the same length must throw; ThrowsAny accepts any
            // exception type.
            Assert.ThrowsAny<Exception>(() => Encryption.DecryptString("ANOTHER_KEY_PLACEHOLDER_32CHR___", cipher));

            var values = new List<object> { "a", 2.5 };
            Assert.Equal(values, General.CreateFromBytes<List<object>>(General.ConvertToBytes(values)));
            Assert.Equal(values, General.StringToObject<List<object>>(General.ObjectToString(values)));
            // A string that is not base64 gives null instead of an exception.
            Assert.Null(General.StringToObject<List<object>>("not base64"));
        }

        [Fact]
        public void CsvQuotesOnlyFieldsThatNeedIt()
        {
            var rows = new List<List<string>> { new List<string> { "a", "b,c", "say \"hi\"" }, new List<string> { "1", "2", "3" } };
            // Worked example: b,c is wrapped in quotes because of its comma, say "hi" is wrapped
            // and its quotes doubled, plain fields stay bare, and each row ends with
            // Environment.NewLine.
            Assert.Equal("a,\"b,c\",\"say \"\"hi\"\"\"" + Environment.NewLine + "1,2,3" + Environment.NewLine, CsvExporter.CreateCsv(rows));
            // With a semicolon delimiter and the third argument true, every field is quoted even
            // though none needs it.
            Assert.Equal("\"1\";\"2\";\"3\"" + Environment.NewLine, CsvExporter.CreateCsv(rows.GetRange(1, 1), ";", true));
            string file = Path.GetTempFileName();
            Assert.True(CsvExporter.ExportToCsv(rows, file));
            Assert.Equal(CsvExporter.CreateCsv(rows), File.ReadAllText(file));
            // A path under an existing file cannot be created, and this exporter reports that as
            // false instead of throwing.
            Assert.False(CsvExporter.ExportToCsv(rows, Path.Combine(file, "no", "such.csv")));
        }

        [Fact]
        public void UpdateManagerReadsExpiryAndLatestVersion()
        {
            string json = Path.GetTempFileName();
            File.WriteAllText(json, "{\"Ape\":{\"Version\":\"1.3.0\"}}");
            var manager = new UpdateManager(new TestVersionConfig { Url = new Uri(json).AbsoluteUri });
            Assert.True(manager.UpToDate);
            Assert.Equal("1.3.0", manager.LatestVersion);
            Assert.True(manager.NewVersionAvailable);
            Assert.False(manager.IsNewerVersion("1.2.0-beta"));
            Assert.True(manager.IsNewerVersion("1.2.1-alpha"));

            // Created 70 days ago with a 90-day expiry: 20 days remain, past the 60-day warning
            // level, so it is neither up to date nor expired; the default URL gets no reply here,
            // which leaves LatestVersion empty.
            var warned = new UpdateManager(new TestVersionConfig { Created = DateTime.Today.AddDays(-70) });
            Assert.False(warned.UpToDate || warned.Expired);
            Assert.Equal("v1.2.0.3 will expire in 20 days. Please consider to update your Plug-in.", warned.VersionStatus);
            Assert.Equal("", warned.LatestVersion);

            var expired = new UpdateManager(new TestVersionConfig { Created = DateTime.Today.AddDays(-91) });
            Assert.True(expired.Expired);
            Assert.Equal("Ape v1.2.0.3 has expired. Please update your Plug-In.", expired.VersionStatus);
            // An expiry of -1 keeps even a 900-day-old version up to date.
            Assert.True(new UpdateManager(new TestVersionConfig { Expiration = -1, Created = DateTime.Today.AddDays(-900) }).UpToDate);
        }

        [Fact]
        public async Task SetupAndUsageInformationArePostedToTheTelemetryServer()
        {
            var info = new SetupInfo { ProductName = "Ape", ProductVersion = "1.0", InstallId = "install", RhinoLicenseType = "hidden" };
            await SoltavexServer.AddUsageInformation("install", "1.0"); // nothing listens: the failure is logged, not thrown
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://localhost:5080/api/");
                listener.Start();
                var received = new List<string>();
                Task serve = Task.Run(() =>
                {
                    // The loop ends after two requests, matching the setup and usage posts awaited
                    // below.
                    for (int i = 0; i < 2; i++)
                    {
                        HttpListenerContext context = listener.GetContext();
                        using (var reader = new StreamReader(context.Request.InputStream))
                        {
                            received.Add(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + reader.ReadToEnd());
                        }
                        context.Response.Close();
                    }
                });
                await SoltavexServer.AddSetupInformation(info);
                await SoltavexServer.AddUsageInformation("install", "1.0");
                // Awaiting the server task makes sure both requests are recorded before received
                // is read.
                await serve;
                Assert.StartsWith("POST /api/Setup ", received[0]);
                JObject setup = JObject.Parse(received[0].Substring("POST /api/Setup ".Length));
                Assert.Equal(10, setup.Count);
                Assert.Equal("install", (string)setup["InstallId"]);
                // RhinoLicenseType was set on info, yet it is not in the posted JSON.
                Assert.Null(setup["RhinoLicenseType"]);
                Assert.Equal("POST /api/Usage {\"InstallId\":\"install\",\"PluginVersion\":\"1.0\"}", received[1]);
            }
        }
    }
}
