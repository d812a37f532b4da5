namespace Soltavex.Ape.UI.Localization {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Written in the form of its sibling Licensing, with the entries PromptMessages reads from Url.resx.
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Url {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Url() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Soltavex.Ape.UI.Localization.Url", typeof(Url).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string apeOptionsLegal_3rdP_JSON_Link {
            get {
                return ResourceManager.GetString("apeOptionsLegal_3rdP_JSON_Link", resourceCulture);
            }
        }
        
        internal static string apeOptionsLegal_3rdP_Serilog_Link {
            get {
                return ResourceManager.GetString("apeOptionsLegal_3rdP_Serilog_Link", resourceCulture);
            }
        }
        
        internal static string apeOptionsLegal_3rdP_WPF_Link {
            get {
                return ResourceManager.GetString("apeOptionsLegal_3rdP_WPF_Link", resourceCulture);
            }
        }
        
        internal static string apeOptionsLegal_3rdP_WPFExtended_Link {
            get {
                return ResourceManager.GetString("apeOptionsLegal_3rdP_WPFExtended_Link", resourceCulture);
            }
        }
        
        internal static string apeOptionsLegal_EndUserLink {
            get {
                return ResourceManager.GetString("apeOptionsLegal_EndUserLink", resourceCulture);
            }
        }
        
        internal static string apeOptionsLegal_MoreInfoLink {
            get {
                return ResourceManager.GetString("apeOptionsLegal_MoreInfoLink", resourceCulture);
            }
        }
        
        internal static string BuyApeLink {
            get {
                return ResourceManager.GetString("BuyApeLink", resourceCulture);
            }
        }
        
        internal static string etoLicensing_RhinoAccountsLink {
            get {
                return ResourceManager.GetString("etoLicensing_RhinoAccountsLink", resourceCulture);
            }
        }
    }
}
