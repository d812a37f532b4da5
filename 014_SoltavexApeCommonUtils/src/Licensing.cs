/*
 * Keeps this user's licenses in a file under ApplicationData, stored as JSON encrypted by
 * Encryption, and reconciles that cache with LicenseServer. A static list is loaded lazily by
 * PopulateLicenses and shared by every public method; changes are written back through
 * UpdateLicenseFile. Checkout, fetch, renewal and return go to the server, while lookups by key or
 * product are answered from the cache. A license counts as usable when its Remark is exactly "OK"
 * and its lease is not past.
 */
using Newtonsoft.Json;
using Serilog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace Soltavex.Ape.CommonUtils
{
    public static class Licensing
    {
        /// <summary>
        /// Stays null until PopulateLicenses first runs; every public method that reads it calls
        /// PopulateLicenses beforehand.
        /// </summary>
        private static List<SoltavexLicense> licenses;
        private static readonly string AppDataFolder = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "AdaptivePartsEnvironment");
        /// <summary>
        /// Nothing here creates AppDataFolder. When the folder is missing, the write in
        /// UpdateLicenseFile fails and the error is only logged.
        /// </summary>
        private static readonly string licenseFile = Path.Combine(AppDataFolder, "soltavex_licenses.bin");
        /// <summary>
        /// Loads the file only once. A failed load leaves the list null, so it falls back to an
        /// empty list, and the next save replaces the unreadable file.
        /// </summary>
        private static void PopulateLicenses()
        {
            if (licenses == null && File.Exists(licenseFile))
            {
                LoadLicenseList();
            }
            if (licenses == null)
            {
                licenses = new List<SoltavexLicense>(); ;
            }
        }

        /// <summary>
        /// Returns null for a badly formatted key. A key already in the cache is returned as it is,
        /// with no server call and no check of machineId. Otherwise the server checks it out, and
        /// the result is cached and saved only when the server marks it as managed by
        /// SOLTAVEX_SERVER.
        /// </summary>
        public static SoltavexLicense CheckoutLicense(string licenseKey, string machineId)
        {
            if ( !IsFormatValid( licenseKey ))
            {
                return null;
            }
            PopulateLicenses();
            SoltavexLicense license = null;
            license = licenses.Find(x => x.Key == licenseKey);

            if (license == null)
            {
                license = LicenseServer.AddLicense( licenseKey, machineId );
                license.MachineId = machineId;
                if (license.ManagedBy == ManagedBy.SOLTAVEX_SERVER)
                {
                    licenses.Add(license);
                    UpdateLicenseFile();
                }
            }
            return license;
        }

        /// <summary>
        /// Answers from the cache only. An entry whose lease ends within ten days is first
        /// refreshed from the server.
        /// </summary>
        public static SoltavexLicense FetchLicense(string licenseKey)
        {
            if ( !IsFormatValid( licenseKey ))
            {
                return null;
            }
            PopulateLicenses();
            int index = licenses.FindIndex(x => x.Key == licenseKey);
            if (index >= 0)
            {
                // The refresh may replace the object at this index, so the entry is read again
                // afterwards.
                InitiateRefreshProcess(index);
                return licenses[index];
            }
            return null;
        }

        /// <summary>
        /// Fetches the license based on list of license keys. 
        /// Starts from 0'th key, if license not found then will try by next key
        /// </summary>
        public static SoltavexLicense FetchLicense(List<string> keys)
        {
            SoltavexLicense license = null;
            // The first key that has a cached license wins; an empty key list returns null.
            foreach (var key in keys)
            {
                license = FetchLicense(key);
                if (license != null)
                {
                    break;
                }
            }
            return license;
        }
        public static bool IsValid(SoltavexLicense license)
        {
            // The Remark check is an exact, case-sensitive match with "OK".
            if (license != null && license.Remark == "OK" && !IsLeaseExpired(license))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike FetchLicense, this method does not check the key's format.
        /// </summary>
        public static bool IsKeyAvailable(string licenseKey)
        {
            PopulateLicenses();
            if (licenses.FindIndex(x => x.Key == licenseKey) != -1)
            {
                return true;
            }
            return false;
        }

        public static List<string> GetLicenseKeys(string productId)
        {
            PopulateLicenses();
            return licenses.FindAll(x => x.ProductId == productId)
                    .Select(x => x.Key).ToList();
        }

        /// <summary>
        /// Days counts whole days toward zero. A lease ending 9.5 days from today gives 9 and is
        /// refreshed, and an already past lease gives a negative count and is refreshed too. The
        /// new Remark is copied even when the refresh fails, so IsValid rejects that entry in
        /// memory, but the file is saved only on success.
        /// </summary>
        private static void InitiateRefreshProcess(int index)
        {
            if ((licenses[index].LeaseExpiry - DateTime.Today).Days < 10)
            {
                SoltavexLicense license = LicenseServer.AddLicense(licenses[index].Key, licenses[index].MachineId);
                licenses[index].Remark = license.Remark;
                if (license.Remark == "OK")
                {
                    // MachineId is carried over so that HasValidLicense's machine comparison still
                    // matches after the entry is replaced.
                    license.MachineId = licenses[index].MachineId;
                    licenses[index] = license;
                    UpdateLicenseFile();
                }
            }
        }

        public static void SaveLicenses()
        {
            UpdateLicenseFile();
        }

        /// <summary>
        /// Prefers the cached entry and falls back to a server lookup. The server's answer is
        /// returned but not cached.
        /// </summary>
        public static SoltavexLicense GetLicense( string licenseKey)
        {
            SoltavexLicense license = null;
            if (IsFormatValid(licenseKey))
            {
                PopulateLicenses();
                license = licenses.Find(x => x.Key == licenseKey);
                if (license == null)
                {
                    license = LicenseServer.GetLicense(licenseKey);

                }
            }
            return license;
        }

        /// <summary>
        /// Only the first license with this productId is released and removed.
        /// </summary>
        public static void CheckinLicense(string productId)
        {
            PopulateLicenses();
            SoltavexLicense license = null;
            license = licenses.Find(x => x.ProductId == productId);
            if (license != null)
            {
                LicenseServer.ReleaseLicense(license.SerialNumber, license.MachineId);
                licenses.Remove(license);
                UpdateLicenseFile();
            }
        }

        public static void DeleteLicenses(string productId)
        {
            PopulateLicenses();
            // FindAll returns a separate list, so removing entries from licenses inside the loop
            // is allowed.
            List<SoltavexLicense> lics = licenses.FindAll(x => x.ProductId == productId);
            foreach (var license in lics)
            {
                LicenseServer.ReleaseLicense(license.SerialNumber, license.MachineId);
                licenses.Remove(license);
            }
            // The file is rewritten even when no license matched.
            UpdateLicenseFile();
        }

        public static void DeleteLicense(string key)
        {
            PopulateLicenses();
            var license = licenses.Find(x => x.Key == key);
            if (license != null)
            {
                LicenseServer.ReleaseLicense(license.SerialNumber, license.MachineId);
                licenses.Remove(license);
            }
            UpdateLicenseFile();
        }

        /// <summary>
        /// Entries are kept but marked "Returned" with a lease ending now, so IsValid and
        /// HasValidLicense reject them afterwards.
        /// </summary>
        public static void ReturnLicenses(string productId)
        {
            PopulateLicenses();
            List<SoltavexLicense> lics = licenses.FindAll(x => x.ProductId == productId);
            foreach (var license in lics)
            {
                LicenseServer.ReleaseLicense(license.SerialNumber, license.MachineId);
                license.LeaseExpiry = DateTime.UtcNow;
                license.Remark = "Returned";
            }
            UpdateLicenseFile();
        }

        public static void ReturnLicense(string key)
        {
            PopulateLicenses();
            var license = licenses.Find(x => x.Key == key);
            if (license != null)
            {
                LicenseServer.ReleaseLicense(license.SerialNumber, license.MachineId);
                license.LeaseExpiry = DateTime.UtcNow;
                license.Remark = "Returned";
            }
            UpdateLicenseFile();
        }

        public static List<SoltavexLicense> GetAllLicenses()
        {
            PopulateLicenses();
            return licenses;
        }

        private static bool IsLeaseExpired(SoltavexLicense license)
        {
            // Compares against UtcNow, while RenewLicenses and InitiateRefreshProcess measure
            // against DateTime.Today.
            if (license.LeaseExpiry < DateTime.UtcNow)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Decrypts the file with the same key that UpdateLicenseFile uses. On failure the error is
        /// logged and licenses is left as it was.
        /// </summary>
        public static void LoadLicenseList()
        {
            try
            {
                using (FileStream fs = File.OpenRead(licenseFile))
                using (StreamReader reader = new StreamReader(fs))
                {
                    string plainText = Encryption.DecryptString(GetEncryptionKey(), reader.ReadToEnd());
                    licenses = JsonConvert.DeserializeObject<List<SoltavexLicense>>(plainText);
                }
            }
            catch (Exception error)
            {
                Log.Error(error, "Failed to read licenses: " + error.Message);
            }
        }

        /// <summary>
        /// No await appears in the body, so the method runs to completion synchronously, and
        /// callers that ignore the Task still get the write done before the call returns.
        /// </summary>
        private static async Task UpdateLicenseFile()
        {
            try
            {
                using StreamWriter sw = new(licenseFile);
                string sLicenses = JsonConvert.SerializeObject(licenses);
                string eLicenses = Encryption.EncryptString(GetEncryptionKey(), sLicenses);
                sw.Write(eLicenses);
            }
            catch (Exception error)
            {
                Log.Error(error, "Failed to save licenses: " + error.Message);
            }
        }

        /// <summary>
        /// Save and load both use this key, so changing it makes the existing file unreadable. Its
        /// UTF-8 length must be a valid AES key size.
        /// </summary>
        private static string GetEncryptionKey()
        {
            return "ENCRYPTION_KEY_PLACEHOLDER_32CHR";
        }

        /// <summary>
        /// Checks only the first license for the product. The machine id must match exactly, and
        /// Remark is not considered, unlike in IsValid.
        /// </summary>
        public static bool HasValidLicense(string productId, string machineId)
        {
            PopulateLicenses();
            var license = licenses.Find(x => x.ProductId == productId);
            if (license != null && !IsLeaseExpired(license) && string.Equals(machineId, license.MachineId))
            {
                return true;
            }
            return false;
        }

        public static void RenewLicenses()
        {
            PopulateLicenses();
            List<SoltavexLicense> updatedLicenses = new List<SoltavexLicense>();
            // Iterates over a copy so that entries can be removed from licenses inside the loop.
            foreach (var license in licenses.ToList())
            {
                if ((license.LeaseExpiry - DateTime.Today).Days < 10)
                {
                    SoltavexLicense renewedLicense = LicenseServer.RenewLicense(license.SerialNumber, license.MachineId);
                    // A failed renewal leaves the old entry in place. Successful renewals are
                    // appended to the end of the list after the loop.
                    if (renewedLicense.Remark == "OK")
                    {
                        renewedLicense.MachineId = license.MachineId;
                        updatedLicenses.Add(renewedLicense);
                        licenses.Remove(license);
                    }
                }
            }
            // The file is saved only when at least one license was renewed.
            if (updatedLicenses.Count > 0)
            {
                licenses.AddRange(updatedLicenses);
                UpdateLicenseFile();
            }
        }

        public static bool IsFormatValid(string licenseKey)
        {
            // Expects six groups of four capital letters or digits joined by hyphens, such as
            // ABCD-1234-EFGH-5678-IJKL-9012 (29 characters). Lowercase letters fail, and a null
            // key makes IsMatch throw.
            var regex = new Regex("^[A-Z0-9]{4}(-[A-Z0-9]{4}){5}$");
            return regex.IsMatch(licenseKey);
        }

        public static bool IsCreatorKey(string licenseKey)
        {
            // Requires both the prefix and a valid overall format.
            if (licenseKey.StartsWith("AP1C") && IsFormatValid( licenseKey))
            {
                return true;
            }
            return false;
        }
    }
}
