/*
 * Holds a set of numeric and on/off tool values as change-notifying properties, and offers static
 * helpers that store and read values in the Rhino plug-in settings of PluginID. Each property
 * starts from a static default and raises PropertyChanged only when the new value differs. The key
 * strings name settings entries, but nothing here ties a property to its key, so callers pair them
 * when saving or loading. ProfileToolSingleton wraps the model in one lazily created shared
 * instance, which SetNull discards.
 */
using Rhino.PlugIns;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace AdaptiveProfiles
{
    public class apePTViewModel : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling member's name when no name is given; the property
        /// setters pass nameof explicitly instead.
        /// </summary>
        public void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region Save and Get settings
        /// <summary>
        /// Every helper fetches the settings object again for PluginID and writes the value under
        /// Key, replacing any earlier value for that key.
        /// </summary>
        public static void SetString(string Key, string LatestInput)
        {
            var settings = PlugIn.GetPluginSettings(PluginID, false);
            settings.SetString(Key, LatestInput);
        }
        public static void SetBool(string Key, bool LatestOption)
        {
            var settings = PlugIn.GetPluginSettings(PluginID, false);
            settings.SetBool(Key, LatestOption);
        }
        public static void SetInt(string Key, int LatestInteger)
        {
            var settings = PlugIn.GetPluginSettings(PluginID, false);
            settings.SetInteger(Key, LatestInteger);
        }
        public static void SetDouble(string Key, double latestDouble)
        {
            var settings = PlugIn.GetPluginSettings(PluginID, false);
            settings.SetDouble(Key, latestDouble);
        }

        /// <summary>
        /// The second argument is the fallback returned when Key has no stored value; it is not
        /// written to the settings.
        /// </summary>
        public static string GetString(string Key, string LatestInput)
        {
            var settings = PlugIn.GetPluginSettings(PluginID, false);
            return settings.GetString(Key, LatestInput);
        }
        public static bool GetBool(string Key, bool LatestOption)
        {
            var settings = PlugIn.GetPluginSettings(PluginID, false);
            return settings.GetBool(Key, LatestOption);
        }
        public static int GetInt(string Key, int LatestInteger)
        {
            var settings = PlugIn.GetPluginSettings(PluginID, false);
            return settings.GetInteger(Key, LatestInteger);
        }
        public static double GetDouble(string Key, double latestDouble)
        {
            var settings = PlugIn.GetPluginSettings(PluginID, false);
            return settings.GetDouble(Key, latestDouble);
        }
        #endregion
        #region Variables

        #region Default Values
        public static double defaultPT_Diameter { get; } = 5;
        public static double defaultPT_Depth { get; } = 50;

        /// <summary>
        /// Computed from defaultPT_Diameter as 5 * 2 = 10; static initializers run in declaration
        /// order, so moving this line above defaultPT_Diameter would read 0 and give 0.
        /// </summary>
        public static double defaultPT_HeadDiameter { get; } = defaultPT_Diameter * 2;
        public static double defaultPT_BoreDepth { get; } = 20;
        public static double defaultPT_SinkAngle { get; } = 90;
        public static double defaultPT_RowSpacing { get; } = 40;
        public static int defaultPT_HoleType { get; } = 0;
        public static bool defaultPT_Through { get; } = false;
        public static bool defaultPT_includeStart { get; } = true;
        public static bool defaultPT_includeEnd { get; } = true;

        /// <summary>
        /// Instance backing fields are seeded from the static defaults, so each new model starts
        /// with these values.
        /// </summary>
        private double tempDiameter = defaultPT_Diameter;
        private double tempDepth = defaultPT_Depth;
        private double tempHeadDiameter = defaultPT_HeadDiameter;
        private double tempBoreDepth = defaultPT_BoreDepth;
        private double tempSinkAngle = defaultPT_SinkAngle;
        private double tempRowSpacing = defaultPT_RowSpacing;
        private int tempHoleType = defaultPT_HoleType;
        private bool tempThroughAll = defaultPT_Through;
        private bool tempIncludeStart = defaultPT_includeStart;
        private bool tempIncludeEnd = defaultPT_includeEnd;
        #endregion

        #region strings to save bottom settings 
        /// <summary>
        /// Settings entry names; the row spacing entry is keyPT_Spacing and the through flag is
        /// keyPT_Through, which differ from their property names.
        /// </summary>
        public static readonly string keyPT_Diameter = "apeProfileTool_Keys_Diameter";
        public static readonly string keyPT_Depth = "apeProfileTool_Keys_Depth";
        public static readonly string keyPT_HeadDiameter = "apeProfileTool_Keys_HeadDiameter";
        public static readonly string keyPT_BoreDepth = "apeProfileTool_Keys_BoreDepth";
        public static readonly string keyPT_SinkAngle = "apeProfileTool_Keys_SinkAngle";
        public static readonly string keyPT_HoleType = "apeProfileTool_Keys_HoleType";
        public static readonly string keyPT_Through = "apeProfileTool_Keys_Through";
        public static readonly string keyPT_Spacing = "apeProfileTool_Keys_Spacing";
        public static readonly string keyPT_includeStart = "apeProfileTool_Keys_inclStart";
        public static readonly string keyPT_includeEnd = "apeProfileTool_Keys_inclEnd";


        #endregion

        /// <summary>
        /// Only the settings helpers use this ID.
        /// </summary>
        public static readonly Guid PluginID = new Guid("8A440F74-202A-403C-90B6-D51FEB8EFBC1");

        #endregion
        #region Properties
        /// <summary>
        /// Every property follows this pattern: an exact equality check, so assigning the same
        /// value raises no event, while any change, even a tiny floating-point difference, notifies
        /// listeners.
        /// </summary>
        public double Diameter
        {
            get => tempDiameter;
            set
            {
                if (tempDiameter != value)
                {
                    tempDiameter = value;
                    OnPropertyChanged(nameof(Diameter));
                }
            }
        }
        public double Depth
        {
            get => tempDepth;
            set
            {
                if (tempDepth != value)
                {
                    tempDepth = value;
                    OnPropertyChanged(nameof(Depth));
                }
            }
        }
        public double HeadDiameter
        {
            get => tempHeadDiameter;
            set
            {
                if (tempHeadDiameter != value)
                {
                    tempHeadDiameter = value;
                    OnPropertyChanged(nameof(HeadDiameter));
                }
            }
        }

        public double BoreDepth
        {
            get => tempBoreDepth;
            set
            {
                if (tempBoreDepth != value)
                {
                    tempBoreDepth = value;
                    OnPropertyChanged(nameof(BoreDepth));
                }
            }
        }
        public double SinkAngle
        {
            get => tempSinkAngle;
            set
            {
                if (tempSinkAngle != value)
                {
                    tempSinkAngle = value;
                    OnPropertyChanged(nameof(SinkAngle));
                }
            }
        }
        public double RowSpacing
        {
            get => tempRowSpacing;
            set
            {
                if (tempRowSpacing != value)
                {
                    tempRowSpacing = value;
                    OnPropertyChanged(nameof(RowSpacing));
                }
            }
        }
        public int HoleType
        {
            get => tempHoleType;
            set
            {
                if (tempHoleType != value)
                {
                    tempHoleType = value;
                    OnPropertyChanged(nameof(HoleType));
                }
            }
        }
        public bool ThroughAll
        {
            get => tempThroughAll;
            set
            {
                if (tempThroughAll != value)
                {
                    tempThroughAll = value;
                    OnPropertyChanged(nameof(ThroughAll));
                }
            }
        }
        public bool IncludeStart
        {
            get => tempIncludeStart;
            set
            {
                if (tempIncludeStart != value)
                {
                    tempIncludeStart = value;
                    OnPropertyChanged(nameof(IncludeStart));
                }
            }
        }
        public bool IncludeEnd
        {
            get => tempIncludeEnd;
            set
            {
                if (tempIncludeEnd != value)
                {
                    tempIncludeEnd = value;
                    OnPropertyChanged(nameof(IncludeEnd));
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// One shared model: GetInstance builds it on the first call and returns the same object
    /// afterwards; SetNull drops it, so the next call starts again from the defaults while earlier
    /// references keep the old object.
    /// </summary>
    public sealed class ProfileToolSingleton : apePTViewModel
    {
        #region Elements
        private static ProfileToolSingleton _instance;
        #endregion
        /// <summary>
        /// Private, so GetInstance is the only way to create one.
        /// </summary>
        private ProfileToolSingleton()
        {

        }

        public static ProfileToolSingleton GetInstance()
        {
            if (_instance == null)
            {
                _instance = new ProfileToolSingleton();
            }
            return _instance;
        }

        public static void SetNull()
        {
            _instance = null;
        }
    }
}
