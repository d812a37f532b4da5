/*
 * Collects the plug-in's user-facing text in one static class: command-line prompts, dialog and
 * panel captions, button labels, option names and error messages, grouped by feature in regions.
 * Most entries are const strings. Some contain string.Format placeholders or end in a space or
 * colon so the caller can join a value on. The two newer-version messages are static fields
 * instead of constants.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Soltavex.Acapulco
{
    /// <summary>
    /// Because most members are const, their values are compiled into each call site; after editing
    /// one, code in other assemblies that uses it must be rebuilt to pick up the change.
    /// </summary>
    public static class PromptMessages
    {
        public const string SelectPoint = "Select a point";
        public const string RefreshList = "Refresh List";
        public const string SelectBlock = "Select block";
        public const string SelectBlocksShowPlane = "Select blocks to show plane";
        public const string BakePlane = "Add plane as Object";
        public const string Options = "Options";
        public const string SelectObjForBlock = "Select objects to define block";
        public const string SelectPlaneOrigin = "Select the origin for plane";
        public const string SelectPointXDirection = "Select a point in the X direction";
        public const string SelectPointYDirection = "Select a point in the Y direction";
        public const string SelectObjectForPlanarity = "Select objects to check planarity";
        public const string PromtReplaceBlock = "Do you want to replace it?";
        public const string SelectFirstSurface = "Select first surface";
        public const string SelectSecondSurface = "Select second surface";
        public const string PressEnterToCreate = "Press Enter to create";

        #region About Acapulco text prompts
        /// <summary>
        /// The trailing space separates the label from a version string appended after it, giving
        /// the label followed by something like 1.2.3.
        /// </summary>
        public const string AcapulcoVersion = "Acapulco Version: ";
        public const string LicensePrivacy = "License and Privacy";
        public const string LegalNotices = "Legal Notices";
        /// <summary>
        /// Unlike the constants, this is a mutable static field read at run time. It is meant for
        /// string.Format, with {0} for what was released and {1} for the version; the \n splits it
        /// into two lines.
        /// </summary>
        public static string NewerVersionFood4Rhino = "A newer version of {0} has been released.\nVersion {1} is available for download at Food4Rhino";
        /// <summary>
        /// Takes the same two arguments in the same order; the blank line from \n\n sets the
        /// closing question apart.
        /// </summary>
        public static string NewerVersionPackageManager = "A newer version of {0} has been released.\nVersion {1} is available for installing at the package manager.\n\nWould you like to install now?";
        public const string LegalNoticesTxt = "The Acapulco logo is a registered trademark of Soltavex GmbH. This software uses serilog. Serilog is an open source software under the Apache 2.0 license. copyright and maintained by its contributors. For more information visit: serilog.net";
        /// <summary>
        /// Ends mid-sentence with a space, so further text has to follow it when shown.
        /// </summary>
        public const string LegalNoticesWithUrl = "The Acapulco logo is a registered trademark of Soltavex GmbH. This software uses third party components, for more information please refer ";
        public const string LicenseAgreement = "License Agreement and Privacy Settings";
        public const string DevelopersTxt = "Acapulco is developed by";
        /// <summary>
        /// Also ends with a trailing space, waiting for the text that completes the sentence.
        /// </summary>
        public const string AcapulcoPrivacyPolicyText = "For more information, please see the ";
        public const string LicenseAboutAcapulco = "About Acapulco";
        /// <summary>
        /// The leading spaces here and in LicenseAllowUpdatesInfo are part of the string and indent
        /// it when displayed; trimming them changes the layout.
        /// </summary>
        public const string LicenseAllowStatisticsInfo = "      Allow Acapulco to send pseudonymized usage statistics.";
        public const string LicenseCollectData = "Enable automatic Update Checks and User Statistics";
        public const string LicenseAcceptText = "Accept license agreement";
        public const string LicenseAllowUpdatesInfo = "      Allow Acapulco to periodically check for updates and send pseudonymized usage statistics.";
        #endregion About Acapulco text prompts
        #region Block Manager text prompts
        public const string BlockManager = "Block Manager";
        public const string GetBlockInstanceToAddObjectsTo = "Select block instance to add objects to";
        public const string GetObjectsToAddToBlock = "Select objects to add to block";
        public const string GetBlockToOrient = "Select block instance to orient from";
        public const string GetObjectsToOrient = "Select objects to orient";
        public const string GetTargetBlock = "Select target block to orient objects";
        public const string GetCurvesToShorten = "Select curves to shorten";
        public const string CurveLength = "Curve length";
        public const string UserPressedEnter = "User pressed Enter";
        /// <summary>
        /// The colon and space, like the trailing spaces on the next two entries, let a measured
        /// value be concatenated directly after the text.
        /// </summary>
        public const string SurfaceParallelDist = "Surfaces parallel distance: ";
        public const string AngleBetweenSurfaces = "Angle between surfaces is ";
        public const string EvaluatingAngleAt = "Evaluating angle at point ";
        /// <summary>
        /// Ends with " :" so a count or list can follow; BlocksFiltered keeps the same form.
        /// </summary>
        public const string BlockDefinitions = "Block Definitions :";
        public const string FilterBlockByName = "Filter blocks by name:";
        public const string TypeToFilter = "Type to filter blocks...";
        public const string BlocksFiltered = "Block Definitions filtered :";
        public const string ExportToCSV = "Export to CSV";
        public const string Name = "Name";
        public const string Count = "Count";
        public const string Nested = "Nested";
        public const string TopLevel = "Top Level";
        public const string Status = "Status";
        public const string Description = "Description";
        public const string EnableSelParent = "Enable selecting parent blocks for nested blocks.";
        public const string Static = "Static";
        public const string LinkedAndEmbedded = "Liked and Embedded";
        public const string Liked = "Linked";
        public const string Select = "Select";
        public const string Path = "Path";
        /// <summary>
        /// OK through No are short captions with no feature-specific wording.
        /// </summary>
        public const string OK = "OK";
        public const string Cancel = "Cancel";
        public const string Agree = "I agree";
        public const string Disagree = "I disagree";
        public const string Yes = "Yes";
        public const string No = "No";
        public const string BlockDefinitionProp = "Block Definition Properties";
        public const string Hyperlink = "Hyperlink";
        #endregion Block Manager text prompts
        #region Settings Panel text prompts
        public const string SettingsSaved = "Settings saved";
        public const string Settings = "Settings";
        public const string Save = "Save";
        public const string Language = "Language";
        public const string Preferences = "Preferences";
        public const string Checkforupdates = "Check for plug-in Updates";
        public const string ReportErrors = "Send error reports";
        public const string ParticipateInDataCollection = "Send usage statistics";
        public const string UpdateAvailable = "Update available";
        public const string Download = "Download";
        public const string Loaded = "Loaded";
        #endregion Settings Panel text prompts
        #region Version Expired Panel text prompts
        public const string UpdateVersionDialogTitle = "Please update soon";
        public const string UpdateVersionText = "Please consider updating your Plug-in";
        /// <summary>
        /// Takes two arguments, {0} the version text and {1} the number of days;
        /// string.Format(VerisonRunOut, "1.0", 7) gives "...1.0 \nis going to expire in 7 days."
        /// followed by the update line.
        /// </summary>
        public const string VerisonRunOut = "Acapulco Version: {0} \nis going to expire in {1} days.\n\nPlease update through the package manager.";
        /// <summary>
        /// ExpiredVersionDialog formats this with the version it was given as {0} and shows it in a
        /// centered, word-wrapping label; the \n breaks stay as line breaks.
        /// </summary>
        public const string ExpiredVersion = "Acapulco Version: {0} \nis outdated and no longer supported.\nThere is a new verison available.\n\nPlease update Acapulco through the package manager.";
        /// <summary>
        /// Used as the title of ExpiredVersionDialog, while the NotNow and OpenPackageManager
        /// entries below label its two buttons.
        /// </summary>
        public const string ExpiredVersionTitle = "Expired Acapulco Version";
        public const string RemindMe = "Remind me tomorrow";
        public const string NotNow = "Not now";
        public const string OpenPackageManager = "Open Package Manager";

        #endregion
        #region Shorten Curve Panel text prompts
        public const string Off = "Off";
        public const string On = "On";
        /// <summary>
        /// Most entries from here on contain no spaces, because Rhino command-line option names may
        /// contain only letters, digits and underscores; a caption with spaces would not be
        /// accepted as an option name.
        /// </summary>
        public const string ShortenStyle = "ShortenSytle";
        public const string ShortenOptions = "Shorten options";
        public const string AtStart = "AtStart";
        public const string AtEnd = "AtEnd";
        public const string KeepCuts = "KeepCuts";
        public const string ShortenClosedCurves = "ShortenClosedCurves";
        public const string Style = "Style";
        public const string AlongCurve = "AlongCurve";
        public const string Sphere = "Sphere";
        public const string TangentDirection = "TangentDirection";
        #endregion
        #region Edge Surface Panel text prompts
        public const string ExtendSurface = "ExtendSurface";
        public const string ExtensionLength = "ExtensionLength";
        public const string ExtrusionWidth = "ExtrusionWidth";
        public const string NumberOfDivisions = "NumberOfDivisions";
        public const string FlipSurface = "FlipSurface";
        #endregion
        #region Check Planarity Panel text prompts
        public const string PlanarityTolerance = "PlanarityTolerance";
        public const string AddTextDots = "AddTextDots";
        public const string Planarity = "Planarity";
        public const string Tolerance = "Tolerance";
        #endregion
        #region Text Prompts For Object Naming Generator
        public const string NameObjectsPanelTitle = "Acapulco Object Name Generator";
        /// <summary>
        /// Each numeric error names its accepted range: 0 to 19999999 here, then 1 to 99 and 1 to 6
        /// in the next two; the text only describes the limits and checks nothing itself.
        /// </summary>
        public const string NameObjectsNumericError1 = "Please Only Enter Numbers between 0 and 19999999.";
        public const string NameObjectsNumericError2 = "Please Only Enter Numbers between 1 and 99.";
        public const string NameObjectsNumericError3 = "Please Only Enter Numbers betwee, and including, 1 and 6.";
        /// <summary>
        /// This message allows only uppercase A-Z, and the next allows uppercase letters or digits
        /// with no symbols.
        /// </summary>
        public const string NameObjectsAlphabetical = "Please Only Use UpperCase Letters for A-Z option.";
        public const string NameObjectsAlphanumerical = "Please Only Use Uppercase Letters or Numbers for A-Z, 0-9 option. Please do not use symbols or other special characters.";
        public const string NameObjectsCommandCancel = "User Cancelled";
        public const string NameObjectsCommandInputError1 = "Please input valid string";
        /// <summary>
        /// Informational rather than an error, unlike the entries just above it.
        /// </summary>
        public const string NameObjectsPanelInfo1 = "Get Object Command Has started";
        #endregion
    }
}
