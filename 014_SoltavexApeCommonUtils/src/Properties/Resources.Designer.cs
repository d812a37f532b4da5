namespace Soltavex.Ape.CommonUtils.Properties
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Resources;

    [GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [DebuggerNonUserCode]
    internal class Resources
    {
        private static ResourceManager resourceMan;
        private static CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("Soltavex.Ape.CommonUtils.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [EditorBrowsable(EditorBrowsableState.Advanced)]
        internal static CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string SOLTAVEX_SERVER_INSTALL_URI
        {
            get { return ResourceManager.GetString("SOLTAVEX_SERVER_INSTALL_URI", resourceCulture); }
        }

        internal static string SOLTAVEX_SERVER_USAGE_URI
        {
            get { return ResourceManager.GetString("SOLTAVEX_SERVER_USAGE_URI", resourceCulture); }
        }

        internal static string SOLTAVEX_LICENSE_SERVER_URI
        {
            get { return ResourceManager.GetString("SOLTAVEX_LICENSE_SERVER_URI", resourceCulture); }
        }
    }
}
