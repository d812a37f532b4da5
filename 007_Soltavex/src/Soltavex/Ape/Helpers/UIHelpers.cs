/*
 * Reads the shared ApeUserInfo instance and checks its first name, last name, email, organisation
 * and address for empty values; the method returns nothing and its arguments are passed by value.
 */
using Eto.Drawing;
using System.Windows.Forms;
using System;
using Soltavex.Ape.CommonUtils;
using System.Windows.Forms.VisualStyles;
using Eto.Forms;
using ApeCommon;

namespace Soltavex.Ape.Helpers
{
    class UIHelpers
    {
        // ==================================================================================================
        //  static methods
        // ==================================================================================================
        public static void GetApeUserInfoDialogs(System.Guid userID, string userFirst, string userLast, string userEmail, string userOrg, string userAddress, string userCountry, LicenseMode featureBundle, global::IndustryUser industry)
        {
            var userInfo = ApeUserInfo.Instance;

            // Each check reads Length directly, so each of these stored strings must be non-null
            // here.
            if (userInfo.FirstName.Length < 1) userFirst = null;
            if (userInfo.LastName.Length < 1)   userFirst = null;
            if (userInfo.UserEmail.Length < 1)  userFirst = null;
            if (userInfo.UserOrganisation.Length < 1) userFirst = null;
            if (userInfo.UserAddress.Length < 1) userFirst = null;

            return;
        }
    }
}
