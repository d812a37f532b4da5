/*
 * Wraps one Rhino command's PersistentSettings so the profile-hole and drill-set commands can
 * store and read their last-used hole options by string key. Constant properties supply fallback
 * values, and the readonly strings name each stored entry. Each Get method returns the stored
 * value, or the fallback passed in when the key has nothing stored yet.
 */
using AdaptiveProfiles.Commands;

namespace AdaptiveProfiles.UI
{
    public class apePTPersistentSettings
    {
        // default values
        public bool defaultPT_Through { get; }
        /// <summary>
        /// Expression-bodied, so each of these returns the same constant on every read;
        /// defaultPT_Through above has no initializer and is always false.
        /// </summary>
        public double defaultPT_Diameter => 5;
        public double defaultPT_Depth => 50;
        public double defaultPT_HeadDiameter => 10;
        public double defaultPT_BoreDepth => 20;
        public double defaultPT_SinkAngle => 90;
        public double defaultPT_RowSpacing => 40;
        /// <summary>
        /// A HoleType value, as the commands read it: 1 means clearance.
        /// </summary>
        public int defaultPT_HoleType => 1;
        public bool defaultPT_includeStart => true;
        public bool defaultPT_includeEnd => true;


        //Key value pair
        private Rhino.PersistentSettings commandSettings { get; set; }
        /// <summary>
        /// Callers pass these same public strings to the Set and Get methods; changing a string
        /// leaves values stored under the old key unread.
        /// </summary>
        public readonly string keyPT_Diameter = "apeProfileTool_Keys_Diameter";
        public readonly string keyPT_Depth = "apeProfileTool_Keys_Depth";
        public readonly string keyPT_HeadDiameter = "apeProfileTool_Keys_HeadDiameter";
        public readonly string keyPT_BoreDepth = "apeProfileTool_Keys_BoreDepth";
        public readonly string keyPT_SinkAngle = "apeProfileTool_Keys_SinkAngle";
        public readonly string keyPT_HoleType = "apeProfileTool_Keys_HoleType";
        public readonly string keyPT_Through = "apeProfileTool_Keys_Through";
        public readonly string keyPT_Spacing = "apeProfileTool_Keys_Spacing";
        public readonly string keyPT_includeStart = "apeProfileTool_Keys_inclStart";
        public readonly string keyPT_includeEnd = "apeProfileTool_Keys_inclEnd";


        // constructors
        public apePTPersistentSettings(AdaptiveProfiles.Commands.apeAddProfileHole command)
        {
            // Both constructors keep a reference to the given command's own Settings, so values
            // are stored per command rather than shared between the two commands.
            this.commandSettings = command.Settings;
        }

        public apePTPersistentSettings(AdaptiveProfiles.Commands.apeAddDrillSet command)
        {
            this.commandSettings = command.Settings;
        }


        // methods - SET
        public void SetBool(string Key, bool LatestOption)
        {
            // Overwrites any value already stored under Key in that command's settings.
            this.commandSettings.SetBool(Key, LatestOption);
        }

        public void SetInt(string Key, int LatestInteger)
        {
            this.commandSettings.SetInteger(Key, LatestInteger);
        }

        public void SetDouble(string Key, double latestDouble)
        {
            this.commandSettings.SetDouble(Key, latestDouble);
        }


        // methods - GET
        public bool GetBool (string Key, bool LatestOption)
        {
            // The second argument is a fallback returned when Key has nothing stored; it is not
            // written.
            return this.commandSettings.GetBool(Key, LatestOption);    
        }

        public int GetInt(string Key, int LatestInteger)
        {
            // Same fallback rule as GetBool, for integers.
            return this.commandSettings.GetInteger(Key, LatestInteger);
        }

        public double GetDouble(string Key, double latestDouble)
        {
            return this.commandSettings.GetDouble(Key, latestDouble);
        }

    }
}
