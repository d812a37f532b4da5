/*
 * Holds the naming settings as one shared view model that the panel binds to two-way. When the
 * single instance is created during type initialization, each property starts from the value
 * stored in SharedParameters under its key, or from that key's default. Callers get the object
 * through GetInstance and can listen on PropertyChanged, which OnPropertyChanged raises with a
 * property name.
 */
using Eto.Forms;
using Soltavex.Acapulco.Helpers;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;

namespace Soltavex.Acapulco
{
    public sealed class ParamSingleton: INotifyPropertyChanged
    {
        #region Constructors
        /// <summary>
        /// Created eagerly by the static initializer, so every GetInstance call returns this same
        /// object.
        /// </summary>
        private static ParamSingleton instance =  new ParamSingleton();

        public static ParamSingleton GetInstance() => instance;
        #endregion

        #region Numeric Input Parameters
        public string Prefix { set; get; } = SharedParameters.GetString(SharedParameters.keyPrefix, SharedParameters.defPrefix);
        public string Suffix { set; get; } = SharedParameters.GetString(SharedParameters.keySuffix, SharedParameters.defSuffix);
        public int NumStart { set; get; } = SharedParameters.GetInt(SharedParameters.keyNumStart, SharedParameters.defNumStart);
        public int NumDigits { set; get; } = SharedParameters.GetInt(SharedParameters.keyNumDigits, SharedParameters.defNumDigits);
        #endregion

        #region Alphabetical Input Parameters
        public string AphStart { set; get; } = SharedParameters.GetString(SharedParameters.keyAphStart, SharedParameters.defAphStartString);
        /// <summary>
        /// Starts from the default character count, not from a stored value.
        /// </summary>
        public int AphChar { set; get; } = SharedParameters.defAphCharCount;
        /// <summary>
        /// Stores the bool as an index: false is 0 and true is 1, matching the panel's segmented
        /// button.
        /// </summary>
        public int AphNum { set; get; } = Convert.ToInt32(SharedParameters.GetBool(SharedParameters.keyAphNum, SharedParameters.defAphNumbers));
        #endregion

        #region Checks & Running Parameters
        /// <summary>
        /// 0 means numeric naming and 1 means alphabetical, matching the panel's tab order.
        /// </summary>
        public int Type { set; get; } = SharedParameters.GetInt(SharedParameters.keyType, SharedParameters.defType);
        public bool Lock { set; get; } = SharedParameters.GetBool(SharedParameters.keyLock, SharedParameters.defLockObj);
        public bool Hide { set; get; } = SharedParameters.GetBool(SharedParameters.keyHide, SharedParameters.defHideObj);
        public bool Group { set; get; } = SharedParameters.GetBool(SharedParameters.keyGroup, SharedParameters.defGroup);
        public bool Dot { set; get; } = SharedParameters.GetBool(SharedParameters.keyDot, SharedParameters.defCreateDot);
        public bool Overwrite { set; get; } = SharedParameters.GetBool(SharedParameters.keyOverwrite, SharedParameters.defOverwrite);
        public bool Append { set; get; } = SharedParameters.GetBool(SharedParameters.keyAppend, SharedParameters.defAppend);
        public bool Ignore { set; get; } = SharedParameters.GetBool(SharedParameters.keyIgnore, SharedParameters.defIgnore);
        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// When no name is passed, CallerMemberName fills propertyName with the name of the calling
        /// member.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
