/*
 * Exposes images, icons and one text entry embedded in this assembly as typed static properties,
 * each reading its entry by key through one shared ResourceManager. That manager is built on first
 * access and reused, and every property passes the shared Culture value, so setting Culture once
 * changes which localized variant all later reads return. Properties holding an image or icon cast
 * the returned object to Bitmap or Icon, while the text entry uses GetString. No call order is
 * required, because reading any property triggers the lazy creation of the manager.
 */
namespace Soltavex.Ape.UI.Properties {
    /// <summary>
    /// The debugger attribute makes the debugger step over these members by default, so stepping
    /// into a property lands back in the calling code instead of the lookup.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        /// <summary>
        /// Null until the first read of ResourceManager, then kept for the rest of the process and
        /// shared by every property below.
        /// </summary>
        private static global::System.Resources.ResourceManager resourceMan;
        
        /// <summary>
        /// Null unless Culture is set, and a null culture makes each lookup use the current
        /// thread's UI culture.
        /// </summary>
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        /// <summary>
        /// All members are static and no lookup goes through an instance, while the internal
        /// constructor keeps code outside the assembly from creating one.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                // The test uses a plain reference comparison, so no overloaded equality is
                // involved. Check and assignment are not locked, so two threads reading first at
                // the same moment may each build a manager, and the later assignment replaces the
                // earlier one.
                if (object.ReferenceEquals(resourceMan, null)) {
                    // The base name must match the name of the embedded .resources manifest in
                    // this assembly. If it does not, the first lookup throws
                    // MissingManifestResourceException instead of returning null.
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Soltavex.Ape.UI.Properties.Resources", typeof(Resources).Assembly);
                    // The manager is built in a local and stored in the field only after its
                    // constructor returns.
                    resourceMan = temp;
                }
                // Every later call returns the cached manager, so the manifest is located only
                // once.
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            // Setting null restores lookup by the current UI culture. A culture without matching
            // entries falls back through its parent cultures to the neutral resources in this
            // assembly.
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        /// Like every Icon property here, this returns null when no entry has this key and throws
        /// InvalidCastException when the entry exists but holds another type.
        /// </summary>
        internal static System.Drawing.Icon _220727_Ape_logo_notransparency_01 {
            get {
                // The lookup walks from the given culture toward the neutral set: with Culture set
                // to fr-FR, the manager tries fr-FR, then fr, then the neutral resources.
                object obj = ResourceManager.GetObject("_220727_Ape_logo_notransparency_01", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        /// This is the Bitmap counterpart of the pattern above: a missing key yields null, and an
        /// entry of another type throws on the cast.
        /// </summary>
        internal static System.Drawing.Bitmap Ape_logo_1100_1100_Transparent {
            get {
                object obj = ResourceManager.GetObject("Ape_logo_1100_1100_Transparent", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// This entry also returns an Icon, so callers needing a Bitmap must convert it themselves.
        /// </summary>
        internal static System.Drawing.Icon Ape_logo_WIP_01 {
            get {
                object obj = ResourceManager.GetObject("Ape_logo_WIP_01", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon bricks_Visibility {
            get {
                object obj = ResourceManager.GetObject("bricks_Visibility", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        /// Names in this group pair with names in the etoIcons group below, but the return types
        /// differ: these return Icon and those return Bitmap.
        /// </summary>
        internal static System.Drawing.Icon etoIco_Edit {
            get {
                object obj = ResourceManager.GetObject("etoIco_Edit", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon etoIco_Expander {
            get {
                object obj = ResourceManager.GetObject("etoIco_Expander", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        /// Disabled states are separate entries, because nothing here derives a disabled look from
        /// the enabled icon. Each state must therefore exist in the resources.
        /// </summary>
        internal static System.Drawing.Icon etoIco_ExpanderDisabled {
            get {
                object obj = ResourceManager.GetObject("etoIco_ExpanderDisabled", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon etoIco_Highlight {
            get {
                object obj = ResourceManager.GetObject("etoIco_Highlight", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon etoIco_HighlightDisabled {
            get {
                object obj = ResourceManager.GetObject("etoIco_HighlightDisabled", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon etoIco_Options {
            get {
                object obj = ResourceManager.GetObject("etoIco_Options", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon etoIco_Solver {
            get {
                object obj = ResourceManager.GetObject("etoIco_Solver", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon etoIco_SolverDisabled {
            get {
                object obj = ResourceManager.GetObject("etoIco_SolverDisabled", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        /// The etoIcons group returns Bitmap, and entries such as PlayEnabled and PlayDisabled are
        /// independent lookups with no shared state.
        /// </summary>
        internal static System.Drawing.Bitmap etoIcons_dynamicEdit {
            get {
                object obj = ResourceManager.GetObject("etoIcons_dynamicEdit", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap etoIcons_ExpanderCollapsed {
            get {
                object obj = ResourceManager.GetObject("etoIcons_ExpanderCollapsed", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap etoIcons_ExpanderExpanded {
            get {
                object obj = ResourceManager.GetObject("etoIcons_ExpanderExpanded", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap etoIcons_Maximize {
            get {
                object obj = ResourceManager.GetObject("etoIcons_Maximize", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap etoIcons_MaximizeDisabled {
            get {
                object obj = ResourceManager.GetObject("etoIcons_MaximizeDisabled", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap etoIcons_Option {
            get {
                object obj = ResourceManager.GetObject("etoIcons_Option", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap etoIcons_PlayDisabled {
            get {
                object obj = ResourceManager.GetObject("etoIcons_PlayDisabled", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap etoIcons_PlayEnabled {
            get {
                object obj = ResourceManager.GetObject("etoIcons_PlayEnabled", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static System.Drawing.Bitmap etoIcons_SolverDisabled {
            get {
                object obj = ResourceManager.GetObject("etoIcons_SolverDisabled", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// This is the only text entry. GetString returns the text for the resolved culture,
        /// returns null if the key is absent, and throws InvalidOperationException if the entry is
        /// not a string.
        /// </summary>
        internal static string EULA_AdaptivePartsEnvironment_v1_0 {
            get {
                return ResourceManager.GetString("EULA_AdaptivePartsEnvironment_v1_0", resourceCulture);
            }
        }
        
        /// <summary>
        /// All profileTool entries are Icon. A key string that no longer matches its entry name
        /// returns null instead of throwing, since GetObject reports a missing entry as null.
        /// </summary>
        internal static System.Drawing.Icon profileTool_AddHoles {
            get {
                object obj = ResourceManager.GetObject("profileTool_AddHoles", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon profileTool_ConvertExtrusion {
            get {
                object obj = ResourceManager.GetObject("profileTool_ConvertExtrusion", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon profileTool_CreateProfile {
            get {
                object obj = ResourceManager.GetObject("profileTool_CreateProfile", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon profileTool_DynamicEdit {
            get {
                object obj = ResourceManager.GetObject("profileTool_DynamicEdit", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon profileTool_EditMode {
            get {
                object obj = ResourceManager.GetObject("profileTool_EditMode", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon profileTool_ExtractProfile {
            get {
                object obj = ResourceManager.GetObject("profileTool_ExtractProfile", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon profileTool_ExtrudeProfile {
            get {
                object obj = ResourceManager.GetObject("profileTool_ExtrudeProfile", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon profileTool_RenameProfile {
            get {
                object obj = ResourceManager.GetObject("profileTool_RenameProfile", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        internal static System.Drawing.Icon profileTool_Subtract {
            get {
                object obj = ResourceManager.GetObject("profileTool_Subtract", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
        
        /// <summary>
        /// This is a Bitmap, resolved through the same culture fallback as the entries above.
        /// </summary>
        internal static System.Drawing.Bitmap Soltavex_logo_240x70 {
            get {
                object obj = ResourceManager.GetObject("Soltavex_logo_240x70", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        /// Keys are matched case-sensitively because the manager keeps its default IgnoreCase of
        /// false, so this key must match its entry name exactly.
        /// </summary>
        internal static System.Drawing.Icon slot {
            get {
                object obj = ResourceManager.GetObject("slot", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }
    }
}
