/*
 * LicenseManager is a static pass-through to the Licensing service: each method forwards a key,
 * key list or product id to one Licensing call, with checkout also sending this machine's Rhino
 * device id. It also holds the user-facing license messages and the product id list that
 * IsApeProduct checks. ApeLicense turns a license mode into a feature bundle each time Bundle is
 * read, and OnLicenseChangeEventArgs carries an old and new mode, logging the switch when created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.DocObjects;
using Grasshopper.Kernel;

using Soltavex.Ape.Core;
using Soltavex.Ape.CommonUtils;
using Soltavex.Ape.UI;
using Eto.Drawing;
using Eto.Forms;
using ApeCommon;
using Newtonsoft.Json;
using Serilog;


namespace Soltavex.Ape
{
    public static class LicenseManager
    {
        #region LicenseDisplayMessages
        internal static string etoLicenseState_Licensed(FeatureBundle bundle)
        {
            // The bundle enum's name is placed between the fixed phrases.
            return $"{"Running Adaptive Parts Environment with"} {bundle} {"license"}";
        }
        /// <summary>
        /// Static property initializers run once when the class is first used, so the day count
        /// here, and in the next message, stays at that value for as long as the process runs.
        /// </summary>
        internal static string etoPopUps_ContinueEval { get; } = $"{"Continue"} ({new UpdateManager(ApeVersionConfig.Instance).DaysLeftForExpiration} {"day(s) remaining)"}";
        internal static string etoPopUps_EvalExpiring { get; } = $"{"Your Evaluation License is about to expire in"} {new UpdateManager(ApeVersionConfig.Instance).DaysLeftForExpiration} {"day(s)"}";

        #endregion

        internal static void ActivateFeatureBundle()
        {
            var apeLicense = SoltavexApePlugIn.ApeLicense;
        }
        #region license generic
        internal static bool EnableLicensing = true;

        /// <summary>
        /// Compared by IsApeProduct with exact, case-sensitive matching.
        /// </summary>
        internal static string[] ApeProducts = { "15608752-1e6b-4673-a6ce-6eb2aff6e09f", "297b6d2d-d936-47c6-bd08-603ace0b0dc4", "1d7a4a10-0c0b-4dcf-bff5-9ceed0fcf8c3" };

        
        internal static bool IsApeProduct(string productId)
        {
            return ApeProducts.Contains(productId);
        }

        internal static SoltavexLicense GetLicenseDetails(string key)
        {
            return Licensing.GetLicense(key);
        }

        /// <summary>
        /// Read once when the class is initialized and sent with every checkout in InitLicense.
        /// </summary>
        static string machineId = Rhino.Runtime.HostUtils.DeviceId.ToString();
        internal static SoltavexLicense InitLicense(string key)
        {
            return Licensing.CheckoutLicense(key, machineId);
        }
        internal static SoltavexLicense FetchLicense(string key)
        {
            return Licensing.FetchLicense(key);
        }

        /// <summary>
        /// Same as the single-key overload but hands the whole list to Licensing in one call.
        /// </summary>
        internal static SoltavexLicense FetchLicense(List<string> keys)
        {
            return Licensing.FetchLicense(keys);
        }

        internal static bool IsValidKeyFormat(string key)
        {
            return Licensing.IsFormatValid(key);
        }

        internal static bool IsCreatorKey(string key)
        {
            return Licensing.IsCreatorKey(key);
        }

        internal static List<string> GetAvailableLicenseKeys(string productId)
        {
            return Licensing.GetLicenseKeys(productId);
        }

        internal static bool IsKeyAvailable(string key)
        {
            return Licensing.IsKeyAvailable(key);
        }

        /// <summary>
        /// Marked obsolete; returns false for every product id.
        /// </summary>
        [Obsolete]

        internal static bool HasValidLicense(string productId)
        {
            return false;
        }


        internal static void ReturnLicenses(string productId)
        {
            Licensing.ReturnLicenses(productId);
        }

        internal static void ReturnLicense(string key)
        {
            Licensing.ReturnLicense(key);
        }

        internal static void DeleteLicenses(string productId)
        {
            Licensing.DeleteLicenses(productId);
        }

        internal static void DeleteLicense(string key)
        {
            Licensing.DeleteLicense(key);
        }

        internal static List<SoltavexLicense> GetAllSoltavexLicenses()
        {
            return Licensing.GetAllLicenses();
        }

        #region internalcontrol
        internal static void RefreshLicenseTokens()
        {
            Licensing.RenewLicenses();
        }

        internal static void StoreLicenses()
        {
            Licensing.SaveLicenses();
        }
        #endregion
        #endregion

    }

    /// <summary>
    /// Edition plays no part in the bundle; only Mode does.
    /// </summary>
    internal struct ApeLicense
    {
        internal LicenseMode Mode;
        internal string Edition;

        internal FeatureBundle Bundle
        {
            get => GetFeatureBundle();
        }

        private FeatureBundle GetFeatureBundle()
        {
            // Creator, Trial, Educational and Internal give Full, Designer gives Basic, Corporate
            // gives FullExtended, and any other mode gives NoLicense; for example Mode = Designer
            // makes Bundle return Basic.
            if (Mode == LicenseMode.Creator || Mode == LicenseMode.Trial || Mode == LicenseMode.Educational || Mode == LicenseMode.Internal) 
                return FeatureBundle.Full;
            else if (Mode == LicenseMode.Designer) 
                return FeatureBundle.Basic;
            else if(Mode == LicenseMode.Corporate)
                return FeatureBundle.FullExtended;
            else
                return FeatureBundle.NoLicense;
        }
    }

    internal class OnLicenseChangeEventArgs : EventArgs
    {
        internal LicenseMode OldMode { get; private set; }
        internal LicenseMode NewMode { get; private set; }

        /// <summary>
        /// Every construction writes an information-level log entry with both modes, even when they
        /// are equal.
        /// </summary>
        internal OnLicenseChangeEventArgs(LicenseMode oldMode, LicenseMode newMode)
        {
            Log.Information($"Changed license from {oldMode} to {newMode}");
            OldMode = oldMode;
            NewMode = newMode;
        }
    }
}
