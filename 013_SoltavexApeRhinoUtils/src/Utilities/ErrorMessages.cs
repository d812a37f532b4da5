/*
 * Keeps the user-facing error texts as compile-time string constants, so each message is written
 * in one place.
 */
namespace Soltavex.Ape.RhinoUtils.Utilities
{
    public static class ErrorMessages
    {
        public const string CurveNotLongEnough = "Given curve is not long enough for the operation";
        public const string FileNotFound = "File does not exist!";
        public const string ErrorExecutingCommand = "Command did not run successfully!";
        public const string InvalidPlane = "Invalid Plane";
        public const string BlockNameBlank = "Block instance name cannot be blank";
        /// <summary>
        /// Ends with a colon and a space, so the text reads as a prefix for the conflicting block
        /// name.
        /// </summary>
        public const string BlockNameTaken = "Block name already exists: ";
        public const string BlockCreationFailed = "Block creation failed";
        public const string UnableToFindIntersection = "Unable to find intersection";
    }
}
