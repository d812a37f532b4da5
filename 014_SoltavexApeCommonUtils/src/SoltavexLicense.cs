/*
 * Data for one license, as stored in the local cache file and as exchanged as JSON with the
 * license server; Licensing compares Remark with "OK" to judge validity.
 */
using System;

namespace Soltavex.Ape.CommonUtils
{
    public class SoltavexLicense
    {
        public string ProductId { get; set; }
        public string SerialNumber { get; set; }
        public ManagedBy ManagedBy { get; set; }
        public string? Key { get; set; }
        public string? Edition { get; set; }
        public string? ProductName { get; set; }
        /// <summary>
        /// An object built with defaults has a lease ending at its creation time, so Licensing's
        /// under-ten-days checks treat it as due for refresh.
        /// </summary>
        public DateTime LeaseExpiry { get; set; } = DateTime.Now;
        public DateTime Expiry { get; set; } = DateTime.Now;
        public string MachineId { get; set; }
        public string Remark { get; set; } = "";
    }
}
