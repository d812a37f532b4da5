/*
 * Provides a closed set of popup categories, each carrying one message string in Value. The
 * private constructor means only the static properties can create instances, and every property
 * read builds a new object. Two reads of the same category are therefore never the same reference,
 * so callers such as GenericLicensingDialog compare Value strings instead. Value also becomes the
 * dialog title. Categories stay distinct only while their message strings differ.
 */
using Rhino.Geometry;
using Soltavex.Ape.UI;

namespace Soltavex.Ape
{
    public class EtoGenericPopupCategory
    {
        /// <summary>
        /// Private so that the static properties below are the only source of categories.
        /// </summary>
        private EtoGenericPopupCategory(string value)
        {
            Value = value;
        }
        /// <summary>
        /// Serves as both the identity used in comparisons and the text shown as the dialog title.
        /// </summary>
        public string Value { get; private set; }

        /// <summary>
        /// Each get returns a new instance. Comparing two results with == on the objects is false,
        /// so compare Value.
        /// </summary>
        public static EtoGenericPopupCategory NoLicense
        {
            get
            {
                return new EtoGenericPopupCategory(PromptMessages.etoPopUps_NoLicense); //Viewer mode
            }
        }
        public static EtoGenericPopupCategory EvaluationMode
        {
            get
            {
                return new EtoGenericPopupCategory(PromptMessages.etoPopUps_EvalMode); //continue WITHOUT Trial start
            }
        }
        public static EtoGenericPopupCategory EvaluationExpired
        {
            get
            {
                return new EtoGenericPopupCategory(PromptMessages.etoPopUps_EvalExpired); //Viewer mode EXPIRED
            }
        }
        public static EtoGenericPopupCategory EvaluationExpiring
        {
            get
            {
                // This text comes from LicenseManager rather than PromptMessages.
                // GenericLicensingDialog reads it from the same place for its label.
                return new EtoGenericPopupCategory(LicenseManager.etoPopUps_EvalExpiring); //continue WITHOUT Trial start
            }
        }
        public static EtoGenericPopupCategory AllLicensesInUse
        {
            get
            {
                return new EtoGenericPopupCategory(PromptMessages.etoPopUps_AllInUse); //Viewer mode - all in use, try again
            }
        }
        public static EtoGenericPopupCategory AllLicensesInUseCloudZoo
        {
            get
            {
                return new EtoGenericPopupCategory(PromptMessages.etoPopUps_AllInUseZoo); //Viewer mode - all in use, try again
            }
        }
        public static EtoGenericPopupCategory AllLicensesInUseDesigner
        {
            get
            {
                // If this string ever equals another category's string, GenericLicensingDialog
                // would match more than one of its branches.
                return new EtoGenericPopupCategory(PromptMessages.etoPopUps_AllInUseZooDev);
            }
        }
        public static EtoGenericPopupCategory AllLicensesInUseDeveloper
        {
            get
            {
                return new EtoGenericPopupCategory(PromptMessages.etoPopUps_AllInUseZooDesign);
            }
        }
        public static EtoGenericPopupCategory LicensesAboutToExpire
        {
            get
            {
                return new EtoGenericPopupCategory(PromptMessages.etoPopUps_AboutToExpire); //continue ANYWAY
            }
        }
    }

}
