/*
 * Reads text resources embedded in the executing assembly, finding each one by the end of its
 * manifest name. The license page can also have its version and release-date placeholders filled
 * in. Each reader expects exactly one resource name to end with the given suffix.
 */
using System.IO;
using System.Linq;
using System.Reflection;
namespace Soltavex.Acapulco.Helpers
{
    public static class LicenseTextChanges
    {
        public static string ReadAndChangeHTMLText(string ReleaseDateTxt, string VersionTxt)
        {
            var html = "";
            var webAssembly = Assembly.GetExecutingAssembly();
            var resourceMarkdownName =
                webAssembly.GetManifestResourceNames().Single(str => str.EndsWith("licenseAgreement.html"));
            using (var stream = webAssembly.GetManifestResourceStream(resourceMarkdownName))
            using (var reader = new StreamReader(stream))
            {
                html = reader.ReadToEnd();
                html = ChangeLicenseData(html, ReleaseDateTxt, VersionTxt);
            }

            return html;
        }

        public static string ChangeLicenseData(string licenseToUpdate, string ReleaseDateTxt, string VersionTxt)
        {
            // Replace swaps every occurrence of each token, so "v VersionValueChanged" with "2.1"
            // becomes "v 2.1".
            return licenseToUpdate.Replace("VersionValueChanged", VersionTxt)
                .Replace("ReleaseDataChanged", ReleaseDateTxt);
        }

        public static string ReadHtmlText(string htmlFileName)
        {
            var html = "";
            var webAssembly = Assembly.GetExecutingAssembly();
            var resourceMarkdownName =
                webAssembly.GetManifestResourceNames().Single(str => str.EndsWith(htmlFileName + ".html"));
            using (var stream =
                   webAssembly.GetManifestResourceStream(
                       resourceMarkdownName))
            using (var reader = new StreamReader(stream))
            {
                html = reader.ReadToEnd();
            }

            return html;
        }

        public static string ReadTxt(string stringFile)
        {
            string internalTxt = "";
            var webAssembly = Assembly.GetExecutingAssembly();
            // stringFile must include its extension, since nothing is added before matching.
            var resourceMarkdownName =
                webAssembly.GetManifestResourceNames().Single(str => str.EndsWith(stringFile));
            using (var stream =
                   webAssembly.GetManifestResourceStream(
                       resourceMarkdownName))
            using (var reader = new StreamReader(stream))
            {
                internalTxt = reader.ReadToEnd();
            }

            return internalTxt;
        }
    }
}
