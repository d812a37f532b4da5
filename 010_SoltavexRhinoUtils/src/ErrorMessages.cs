/*
 * Holds fixed English error texts as compile-time constants in one static class, so every caller
 * shares a single wording for each failure rather than repeating its own literal.
 */
namespace Soltavex.RhinoUtils
{
    public static class ErrorMessages
    {
        public const string CurveNotLongEnough = "Given curve is not long enough for the operation";
        public const string FileNotFound = "File does not exist!";
        public const string ErrorExecutingCommand = "Command did not run successfully!";
        public const string InvalidPlane = "Invalid Plane";
        public const string BlockNameBlank = "Block instance name cannot be blank";
        /// <summary>
        /// Unlike the other entries, this text ends with a colon and space, leaving room for a
        /// value to be appended after it.
        /// </summary>
        public const string BlockNameTaken = "Block name already exists: ";
        public const string BlockCreationFailed = "Block creation failed";
        public const string UnableToFindIntersection = "Unable to find intersection";
    }
}
