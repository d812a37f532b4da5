namespace Soltavex.Ape.Grasshopper.Properties
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources()
        {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Soltavex.Ape.Grasshopper.Properties.Resources", typeof(Resources).Assembly);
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
        internal static global::System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static System.Drawing.Icon _220629_ApeColourSource
        {
            get
            {
                object obj = ResourceManager.GetObject("_220629_ApeColourSource", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static System.Drawing.Icon _220629_ApeGeometryProperties
        {
            get
            {
                object obj = ResourceManager.GetObject("_220629_ApeGeometryProperties", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static System.Drawing.Icon _220629_ApeInput
        {
            get
            {
                object obj = ResourceManager.GetObject("_220629_ApeInput", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static System.Drawing.Icon _220629_ApeOutput
        {
            get
            {
                object obj = ResourceManager.GetObject("_220629_ApeOutput", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static System.Drawing.Icon _220719_GHIcons_BETA_ApeGeometry
        {
            get
            {
                object obj = ResourceManager.GetObject("_220719_GHIcons_BETA_ApeGeometry", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static System.Drawing.Icon _220719_GHIcons_BETA_Layers
        {
            get
            {
                object obj = ResourceManager.GetObject("_220719_GHIcons_BETA_Layers", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static System.Drawing.Icon _220719_GHIcons_BETA_PenBrush
        {
            get
            {
                object obj = ResourceManager.GetObject("_220719_GHIcons_BETA_PenBrush", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static System.Drawing.Icon _220719_GHIcons_Oven
        {
            get
            {
                object obj = ResourceManager.GetObject("_220719_GHIcons_Oven", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static System.Drawing.Icon _220725_bake_v1
        {
            get
            {
                object obj = ResourceManager.GetObject("_220725_bake_v1", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static System.Drawing.Icon _220725_bake_v2
        {
            get
            {
                object obj = ResourceManager.GetObject("_220725_bake_v2", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static System.Drawing.Icon _220725_bake_v3
        {
            get
            {
                object obj = ResourceManager.GetObject("_220725_bake_v3", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static System.Drawing.Icon _220725_bake_v4
        {
            get
            {
                object obj = ResourceManager.GetObject("_220725_bake_v4", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static System.Drawing.Icon _220725_bake_v5
        {
            get
            {
                object obj = ResourceManager.GetObject("_220725_bake_v5", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static System.Drawing.Icon _220725_bake_v6
        {
            get
            {
                object obj = ResourceManager.GetObject("_220725_bake_v6", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static System.Drawing.Bitmap ape_metadata
        {
            get
            {
                object obj = ResourceManager.GetObject("ape_metadata", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Icon ApeInput
        {
            get
            {
                object obj = ResourceManager.GetObject("ApeInput", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static System.Drawing.Icon BETA_Ape_ColorSource
        {
            get
            {
                object obj = ResourceManager.GetObject("BETA_Ape_ColorSource", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static System.Drawing.Icon BETA_Ape_Input
        {
            get
            {
                object obj = ResourceManager.GetObject("BETA_Ape_Input", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static System.Drawing.Icon BETA_Ape_ObjectProperties
        {
            get
            {
                object obj = ResourceManager.GetObject("BETA_Ape_ObjectProperties", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static System.Drawing.Icon BETA_Ape_ObjectProperties_V2
        {
            get
            {
                object obj = ResourceManager.GetObject("BETA_Ape_ObjectProperties_V2", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static System.Drawing.Icon BETA_Ape_Output
        {
            get
            {
                object obj = ResourceManager.GetObject("BETA_Ape_Output", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        internal static System.Drawing.Bitmap dropdown1
        {
            get
            {
                object obj = ResourceManager.GetObject("dropdown1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap dropdown2
        {
            get
            {
                object obj = ResourceManager.GetObject("dropdown2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap ghIco_Lock
        {
            get
            {
                object obj = ResourceManager.GetObject("ghIco_Lock", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap ghIcon_Export
        {
            get
            {
                object obj = ResourceManager.GetObject("ghIcon_Export", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap ghIcon_Import
        {
            get
            {
                object obj = ResourceManager.GetObject("ghIcon_Import", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap publisher_11
        {
            get
            {
                object obj = ResourceManager.GetObject("publisher_11", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap publisher_12
        {
            get
            {
                object obj = ResourceManager.GetObject("publisher_12", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap publisher_13
        {
            get
            {
                object obj = ResourceManager.GetObject("publisher_13", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap release_adlock
        {
            get
            {
                object obj = ResourceManager.GetObject("release_adlock", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap release_Bake
        {
            get
            {
                object obj = ResourceManager.GetObject("release_Bake", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap release_ColourSource
        {
            get
            {
                object obj = ResourceManager.GetObject("release_ColourSource", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap release_definition
        {
            get
            {
                object obj = ResourceManager.GetObject("release_definition", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap release_forklift
        {
            get
            {
                object obj = ResourceManager.GetObject("release_forklift", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap release_Geometry
        {
            get
            {
                object obj = ResourceManager.GetObject("release_Geometry", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap release_Input
        {
            get
            {
                object obj = ResourceManager.GetObject("release_Input", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap release_MetaData
        {
            get
            {
                object obj = ResourceManager.GetObject("release_MetaData", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap release_ObjectProperties
        {
            get
            {
                object obj = ResourceManager.GetObject("release_ObjectProperties", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap release_Output
        {
            get
            {
                object obj = ResourceManager.GetObject("release_Output", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap release_sparkbake
        {
            get
            {
                object obj = ResourceManager.GetObject("release_sparkbake", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap release_sparkcsv
        {
            get
            {
                object obj = ResourceManager.GetObject("release_sparkcsv", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap release_sparktxt
        {
            get
            {
                object obj = ResourceManager.GetObject("release_sparktxt", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        internal static System.Drawing.Bitmap release_sparkvox
        {
            get
            {
                object obj = ResourceManager.GetObject("release_sparkvox", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
