/*
 * Grasshopper category and subcategory names as constants, which callers copy in at compile time.
 */
namespace Profiles.Core.Grasshopper
{
    public static class GlobalVariables
    {
        public const string GH_CATEGORY = "Adaptive Parts";
        public const string GH_SUBCATEGORY_PROFILE = "Profile";
        public const string GH_SUBCATEGORY_FEATURES = "Features";
    }
}
