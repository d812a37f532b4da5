/*
 * Holds one install's product, host application, operating system, time zone and machine
 * identifiers as plain settable strings. SoltavexServer reads this object when it posts or updates
 * a setup record, copying the fields it sends by name into a JSON object.
 */
using System.Security.Principal;

namespace Soltavex.Ape.CommonUtils
{
    /// <summary>
    /// Install details for telemetry. OperatingSystemEdition, OperatingSystemVersion and
    /// RhinoLicenseType are not included in the SoltavexServer payloads.
    /// </summary>
    public class SetupInfo
    {
        public string ProductName { get; set; }
        public string ProductVersion { get; set; }
        public string ProductId { get; set; }
        /// <summary>
        /// Every property is null until set, and a null value in a sent field is written as JSON
        /// null rather than left out.
        /// </summary>
        public string InstallId { get; set; }
        public string RhinoVersion { get; set; }
        public string RhinoLanguage { get; set; }
        public string OperatingSystemProductName { get; set; }
        public string OperatingSystemLanguage { get; set; }
        public string TimeZoneId { get; set; }
        public string MachineId { get; set; }
        public string OperatingSystemEdition { get; set; }
        public string OperatingSystemVersion { get; set; }
        public string RhinoLicenseType { get; set; }
    }
}
