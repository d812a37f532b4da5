namespace Soltavex.Ape.Grasshopper
{
    /// <summary>
    /// Shared names and ids used when registering the Ape components.
    /// </summary>
    public class GlobalVariables
    {
        /// <summary>
        /// The name of the category that the Ape components will appear under.
        /// </summary>
        public const string CategoryName = "Adaptive Parts";

        /// <summary>
        /// The name of the subcategory for Ape components relating to meta data.
        /// </summary>
        public const string MetaDataSubcategoryName = "Meta Data";

        /// <summary>
        /// The name of the subcategory for Ape UI components.
        /// </summary>
        public const string UISubcategoryName = "UI Bricks";

        /// <summary>
        /// The GUID of the Ape definition lock component.
        /// </summary>
        public const string ApeDefinitionLockComponentID = "502e8d7e-65a2-4b13-b6bf-fac37734f87e";
    }
}
