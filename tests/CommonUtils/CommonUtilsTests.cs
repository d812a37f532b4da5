/*
 * Checks the Soltavex.CommonUtils versions of the telemetry, CSV and byte helpers, whose failure
 * handling differs from the A.P.E. ones. Setup posting returns the server's install id, or null
 * offline, and CSV export throws instead of returning false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;
using Soltavex.CommonUtils;
using Xunit;

namespace Soltavex.Tests.CommonUtils
{
    public class CommonUtilsTests
    {
        [Fact]
        public async Task SetupInformationReturnsTheServersInstallIdAndNullOffline()
        {
            var info = new SetupInfo { ProductName = "Acapulco", ProductVersion = "1.0" };
            // No listener is up yet, so the failed post returns null.
            Assert.Null(await SoltavexServer.AddSetupInformation(info));
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://localhost:5080/api/");
                listener.Start();
                Task serve = Task.Run(() =>
                {
                    HttpListenerContext context = listener.GetContext();
                    // The listener answers the one request with a JSON body holding InstallId,
                    // which AddSetupInformation returns.
                    byte[] body = System.Text.Encoding.UTF8.GetBytes("{\"InstallId\":\"new-install\"}");
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                });
                Assert.Equal("new-install", await SoltavexServer.AddSetupInformation(info));
                await serve;
            }
        }

        [Fact]
        public void CsvExportQuotesCommasAndFailsLoudly()
        {
            string file = Path.GetTempFileName();
            Assert.True(CsvExporter.ExportToCsv(new List<List<string>> { new List<string> { "a", "b,c" } }, file));
            // Each field here is followed by a comma, including the last one in the row.
            Assert.Equal("a,\"b,c\"," + Environment.NewLine, File.ReadAllText(file));
            Assert.ThrowsAny<Exception>(() => CsvExporter.ExportToCsv(new List<List<string>>(), Path.Combine(file, "x.csv")));
        }

        [Fact]
        public void ObjectsRoundTripThroughBytes()
        {
            var ids = new List<Guid> { Guid.NewGuid() };
            Assert.Equal(ids, General.CreateFromBytes<List<Guid>>(General.ConvertToBytes(ids)));
        }
    }
}
