/*
 * Groups the user-facing message text for errors, warnings and aborted commands as compile-time
 * constants in one static class that cannot be instantiated. Because they are const, each value is
 * copied into any calling assembly when it is compiled, so editing a message only takes effect in
 * another assembly once that assembly is rebuilt.
 */
namespace Soltavex.Acapulco
{
    public static class ErrorMessages
    {
        public const string CurveNotLongEnough = "Given curve is not long enough for the operation";
        public const string FileNotFound = "File does not exist!";
        public const string ErrorExecutingCommand = "Command did not run successfully!";
        public const string InvalidPlane = "Invalid Plane";
        public const string BlockNameBlank = "Block instance name cannot be blank";
        public const string BlockNameNotFound = "Block name not found";
        public const string BlockNotFound = "Block is not found";
        /// <summary>
        /// Ends with a colon and a space so the clashing name can be appended: for a block named
        /// Door the text reads "Block name already exists: Door".
        /// </summary>
        public const string BlockNameTaken = "Block name already exists: ";
        public const string BlockCreationFailed = "Block creation failed";
        public const string UnableToFindIntersection = "Unable to find intersection";
        public const string NoBlockSelected = "No base block selected";
        public const string AbortingCommand = "Aborting command";
        public const string NoObjectSelected = "No objects selected";
        public const string TransformationInvertError = "Could not invert transformation";
        /// <summary>
        /// Starts with a space and has no subject, so it reads as a sentence only when appended to
        /// one, as in "Curve is not planar.".
        /// </summary>
        public const string IsNotPlanar = " is not planar.";
        public const string SaveFileBeforeExporting = "Save Rhino file before exporting to CSV";
        public const string Error = "Error";
        public const string ErrorWritingCSV = "Error writing CSV file";
        public const string BlockIsNested = "Only top level blocks were selected.";
        public const string ParentBlockIsSelected = "Top level and nested blocks were selected.";
        /// <summary>
        /// The embedded newline breaks this message into two lines wherever the text is shown as
        /// is.
        /// </summary>
        public const string BlockNameIsInvalid = "The suggested name is used or invalid.\nChoose a different name";
        public const string PluginNotLoaded = "Plugin will not load. Restart Rhino to try again.";
        public const string VersionExpired = "Version Expired";
        public const string CannotLoad = "Cannot load";
        /// <summary>
        /// These three messages share one wording and differ only in the option named at their
        /// start.
        /// </summary>
        public const string AlongCurveError = "AlongCurve Option: End Inputs exceed curve length.";
        public const string SphereOptionError = "Sphere Option: End Inputs exceed curve length.";
        public const string TangentDirectionError = "TangentDirection Option: End Inputs exceed curve length.";
        public const string Warning = "Warning";
    }
}
