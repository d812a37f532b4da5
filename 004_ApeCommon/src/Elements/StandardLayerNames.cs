/*
 * Layer names; the full paths join levels with "::", Rhino's nested-layer separator. For example,
 * FlatSheetLayer is BaseLayer, then ThreeDLayer, then FlatSheet.
 */
namespace ApeCommon.Elements
{
    public static class StandardLayerNames
    {
        public const string BaseLayer = "APEDefinitions";
        public const string ThreeDLayer = "3D";
        public const string TwoDLayer = "2D";
        public const string FlatSheetLayer = "APEDefinitions::3D::FlatSheet";
        public const string CurvedSheetLayer = "APEDefinitions::3D::CurvedSheet";
        public const string Generic3DLayer = "APEDefinitions::3D::Generic3D";
        public const string ProfileLayer = "APEDefinitions::3D::Profile3d";
        public const string ProfileSectionLayer = "APEDefinitions::2D::ProfileSection";
    }
}
