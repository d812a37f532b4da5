namespace Soltavex.Ape.UI.Localization {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Written in the form of its sibling Licensing, with the entries PromptMessages reads from CommandLine.resx.
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class CommandLine {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal CommandLine() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Soltavex.Ape.UI.Localization.CommandLine", typeof(CommandLine).Assembly);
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
        
        internal static string etoActivation_CommandLineRegistered {
            get {
                return ResourceManager.GetString("etoActivation_CommandLineRegistered", resourceCulture);
            }
        }
        
        internal static string etoActivation_CommandLineReminderLastDay {
            get {
                return ResourceManager.GetString("etoActivation_CommandLineReminderLastDay", resourceCulture);
            }
        }
        
        internal static string etoActivation_CommandLineReminderNotRegistered {
            get {
                return ResourceManager.GetString("etoActivation_CommandLineReminderNotRegistered", resourceCulture);
            }
        }
        
        internal static string etoActivation_CommandLineReminderRegistrationDays {
            get {
                return ResourceManager.GetString("etoActivation_CommandLineReminderRegistrationDays", resourceCulture);
            }
        }
        
        internal static string etoActivation_CommandLineReminderSkipped {
            get {
                return ResourceManager.GetString("etoActivation_CommandLineReminderSkipped", resourceCulture);
            }
        }
        
        internal static string etoLicenseState_ExpirationReminderSkipped {
            get {
                return ResourceManager.GetString("etoLicenseState_ExpirationReminderSkipped", resourceCulture);
            }
        }
        
        internal static string etoLicenseState_Internal {
            get {
                return ResourceManager.GetString("etoLicenseState_Internal", resourceCulture);
            }
        }
        
        internal static string etoLicenseState_Trial {
            get {
                return ResourceManager.GetString("etoLicenseState_Trial", resourceCulture);
            }
        }
        
        internal static string etoLicenseState_Viewer {
            get {
                return ResourceManager.GetString("etoLicenseState_Viewer", resourceCulture);
            }
        }
    }
}
