/*
 * ApeUserInfo keeps the user's registration details in one lazily loaded instance, stored as JSON
 * in ApeUserInfo.dat under the plugin's app data folder. First use of Instance creates the file
 * with a blank record if it is missing, then reads it through ApeUserInfoFile.ReadFile.
 * ApeUserInfoFile wraps the record with the plugin version and, in its ISerializable members,
 * stores the record as one encrypted string, while ApeUserInfo's own ISerializable members map
 * each field to a named entry. SetNewValues and SetRegisteredStatus change the shared instance and
 * write it back at once.
 */
using Eto.Forms;
using Newtonsoft.Json;
using Soltavex.Ape.CommonUtils;
using ApeCommon;
using Serilog;
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;

namespace Soltavex.Ape
{
[System.Serializable]
public class ApeUserInfo : ISerializable
{
    /// <summary>
    /// Filled on first read of Instance.
    /// </summary>
    private static ApeUserInfo apeUserInfo;
    public static ApeUserInfo Instance
    {
        // Read logs and returns null when it throws, so Instance can return null; the field then
        // stays null and the next access tries to load again.
        get { return apeUserInfo ?? (apeUserInfo = GetUserInfo()); }
    }

    #region Fields
    private Guid ID_value;
    private string FirstName_value;
    private string LastName_value;
    private string UserEmail_value;
    private string UserOrganisation_value;
    private string UserAddress_value;
    private string UserCountry_value;
    private LicenseMode UserLicenseType_value;
    private bool IsRegistered_value;

    /// <summary>
    /// New records start with NoSelection; the serialization constructor keeps this value when no
    /// Industry entry is present, since field initializers run in every constructor.
    /// </summary>
    private IndustryUser industry_value = IndustryUser.NoSelection;

    #endregion

    #region Internal constructor
    /// <summary>
    /// Internal constructor to prevent creation of external instance, must initialize with Instance
    /// </summary>
    private ApeUserInfo() 
    { 
        // Every blank record gets a fresh random id; the serialization constructor does not run
        // this, so a record without an ID entry keeps Guid.Empty.
        ID_value = Guid.NewGuid();
    }

    #endregion



    #region Internal Properties
    /// <summary>
    /// Guid 
    /// </summary>
    public Guid ID
    {
        get
        {
            return ID_value;
        }
        private set
        {
            ID_value = value;
        }
    }
    public string FirstName
    {
        get
        {
            return FirstName_value;
        }
        set
        {
            FirstName_value = value;
        }
    }
    public string LastName
    {
        get
        {
            return LastName_value;
        }
        set
        {
            LastName_value = value;
        }
    }
    public string UserEmail
    {
        get
        {
            return UserEmail_value;
        }
        set
        {
            UserEmail_value = value;
        }
    }
    public string UserOrganisation
    {
        get
        {
            return UserOrganisation_value;
        }
        set
        {
            UserOrganisation_value = value;
        }
    }
    public string UserAddress
    {
        get
        {
            return UserAddress_value;
        }
        set
        {
            UserAddress_value = value;
        }
    }
    public string UserCountry
    {
        get
        {
            return UserCountry_value;
        }
        set
        {
            UserCountry_value = value;
        }
    }
    public LicenseMode UserLicenseType
    {
        get
        {
            return UserLicenseType_value;
        }
        set
        {
            UserLicenseType_value = value;
        }
    }
    
    public IndustryUser Industry
    {
        get
        {
            return industry_value;
        }
        set
        {
            industry_value = value;
        }
    }
    public bool IsRegistered
    {
        get
        {
            return IsRegistered_value;
        }
        set
        {
            IsRegistered_value = value;
        }
    }
    #endregion


    #region  Read and Write data to file
    /// <summary>
    /// Computed once when the class is initialized.
    /// </summary>
    public static string filePath { get; } = Path.Combine(SoltavexApePlugIn.AppDataFolder, "ApeUserInfo.dat");

    private static ApeUserInfo GetUserInfo()
    {
        try
        {
            if (!File.Exists(filePath))
            {
                CreateFile();
            }

            return Read();
        }
        catch (Exception)
        {
            // Reached only when File.Exists or CreateFile throws, as Read catches its own errors;
            // the fresh record here is not saved.
            return new ApeUserInfo();
        }
    }

    /// <summary>
    /// The same fixed key encrypts in ApeUserInfoFile.GetObjectData and decrypts in its
    /// serialization constructor, so both must see the same value.
    /// </summary>
    internal static string GetKey()
    {
        return "USER_INFO_ENCRYPTION_KEY";
    }
    private static ApeUserInfo Read()
    {
        try
        {
            if (!File.Exists(filePath))
            {
                CreateFile();
            }

            var apeUserInfoFile = ApeUserInfoFile.ReadFile(filePath);
            // ReadFile returns null after logging any read or parse error; the caller then gets a
            // blank, unsaved record with a new id.
            if (apeUserInfoFile == null)
            {
                return new ApeUserInfo();
            }
            // Can be null if the file had no UserInfo entry, since the file constructor only sets
            // UserInfo when it meets one.
            return apeUserInfoFile.UserInfo;
        }
        catch (Exception e)
        {
            Log.Error(e, "User info file read: " + e.Message);
            return null;
        }
    }

    /// <summary>
    /// Writes a file holding a blank record only when none exists yet; the result of Write is not
    /// checked.
    /// </summary>
    private static void CreateFile()
    {
        string path= Path.Combine(SoltavexApePlugIn.AppDataFolder, "ApeUserInfo.dat");

        if (!File.Exists(path)) 
        {
            ApeUserInfoFile apeUserInfoFile = new ApeUserInfoFile(new ApeUserInfo());
            apeUserInfoFile.Write(filePath);
        }


    }

    
    /// <summary>
    /// Stamps the current assembly version, overwrites the file with this record and reports
    /// success; errors are logged and give false.
    /// </summary>
    public bool Write()
    {
        string path = Path.Combine(SoltavexApePlugIn.AppDataFolder, "ApeUserInfo.dat");

        try
        {
            var file = new ApeUserInfoFile(this);
            return file.Write(filePath);
        }
        catch (Exception e)
        {
            Log.Error(e, "ApeUserInfo Write: " + e.Message); 
            return false;
        }
    }

    #endregion


    #region Page indexes and report status

    /// <summary>
    /// Overwrites every field except IsRegistered, including the id, then saves once; a failed save
    /// is logged by Write and not reported here.
    /// </summary>
    public static void SetNewValues(Guid guid, string firtsName, string lastName, string userEmail, string userOrg, string userAddress, string userCountry, LicenseMode featureBundle, IndustryUser industry)
    {
        Instance.ID = guid;
        Instance.LastName = lastName;
        Instance.UserEmail = userEmail;
        Instance.FirstName = firtsName;
        Instance.UserOrganisation = userOrg;
        Instance.UserAddress = userAddress;
        Instance.UserCountry = userCountry;
        Instance.UserLicenseType = featureBundle;
        Instance.Industry = industry;
        Instance.Write();
    }

    /// <summary>
    /// Changes only the registered flag and saves the whole record.
    /// </summary>
    public static void SetRegisteredStatus(bool isRegistered)
    {
        Instance.IsRegistered = isRegistered;
        Instance.Write();
    }

    #endregion

    #region Serialization

    /// <summary>
    /// Touching Instance loads the record and creates the file if it is missing.
    /// </summary>
    public static void Initialize()
    {
        Instance._Initialize();
    }

    private void _Initialize()
    {

    }

    /// <summary>
    /// Walks the stored entries by name and ignores any it does not know. A string field whose
    /// entry is not a string becomes empty; a license type that is not a LicenseMode, including a
    /// FeatureBundle value, becomes NoLicense; a wrong-typed Industry becomes Other and a
    /// wrong-typed IsRegistered false. A missing entry leaves the field at its default.
    /// </summary>
    public ApeUserInfo(SerializationInfo info, StreamingContext context)
    {
        SerializationInfoEnumerator enumerator = info.GetEnumerator();
        while (enumerator.MoveNext())
        {
            SerializationEntry entry = enumerator.Current;
            switch (entry.Name)
            {
                case "ID":
                    if (entry.Value is Guid g1)
                        ID_value = g1;
                    break;
                case "FirstName":
                    if (entry.Value is string) FirstName_value = (string)entry.Value;
                    else FirstName_value = "";
                    break;
                case "LastName":
                    if (entry.Value is string) LastName_value = (string)entry.Value;
                    else LastName_value = "";
                    break;
                case "UserEmail":
                    if (entry.Value is string) UserEmail_value = (string)entry.Value;
                    else UserEmail_value = "";
                    break;
                case "UserOrganisation":
                    if (entry.Value is string) UserOrganisation_value = (string)entry.Value;
                    else UserOrganisation_value = "";
                    break;
                case "UserAddress":
                    if (entry.Value is string) UserAddress_value = (string)entry.Value;
                    else UserAddress_value = "";
                    break;
                case "UserCountry":
                    if (entry.Value is string) UserCountry_value = (string)entry.Value;
                    else UserCountry_value = "";
                    break;
                case "UserLicenseType":
                    if (entry.Value is LicenseMode) UserLicenseType_value = (LicenseMode)entry.Value;
                    else if (entry.Value is FeatureBundle) UserLicenseType_value = LicenseMode.NoLicense;
                    else UserLicenseType_value = LicenseMode.NoLicense;
                    break;
                case "Industry":
                    if (entry.Value is IndustryUser) industry_value = (IndustryUser)entry.Value;
                    else industry_value = IndustryUser.Other;
                    break;
                case "IsRegistered":
                    if (entry.Value is bool entry1 ) IsRegistered_value = entry1;
                    else IsRegistered_value = false;
                    break;
                default:
                    break;


            }                    }


    }

    /// <summary>
    /// Writes all ten fields under the names the serialization constructor matches, so a renamed
    /// entry would fall through to its default case and be lost on reading.
    /// </summary>
    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {

        info.AddValue("ID", ID_value);
        info.AddValue("FirstName", FirstName_value);
        info.AddValue("LastName", LastName_value);
        info.AddValue("UserEmail", UserEmail_value);
        info.AddValue("UserOrganisation", UserOrganisation_value);
        info.AddValue("UserAddress", UserAddress_value);
        info.AddValue("UserCountry", UserCountry_value);
        info.AddValue("UserLicenseType", UserLicenseType_value);
        info.AddValue("Industry", industry_value);
        info.AddValue("IsRegistered", IsRegistered_value);
    }

    public void GetRegisteredStatus(SerializationInfo info, StreamingContext context)
    {
    }

    #endregion

}

/// <summary>
/// Envelope written to disk: the record plus the plugin version that wrote it.
/// </summary>
[System.Serializable]
public class ApeUserInfoFile : ISerializable
{
    public ApeUserInfo UserInfo { get; private set; }

    public string PluginVersion { get; set; }

    public ApeUserInfoFile(ApeUserInfo apeUserInfo)
    {
        UserInfo= apeUserInfo;
        PluginVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
    }

    public ApeUserInfoFile(SerializationInfo info, StreamingContext context)
    {
        SerializationInfoEnumerator enumerator = info.GetEnumerator();
        while (enumerator.MoveNext())
        {
            SerializationEntry entry = enumerator.Current;
            switch (entry.Name)
            {
                case "UserInfo":
                    // Steps run in reverse of GetObjectData: read the encrypted string, decrypt
                    // with the shared key, then turn the text back into a record.
                    string encryptUserInfo = info.GetString("UserInfo");
                    string decryptUserInfo = Encryption.DecryptString(ApeUserInfo.GetKey(), encryptUserInfo);
                    UserInfo = General.StringToObject<ApeUserInfo>(decryptUserInfo);
                    break;
                case "PluginVersion":
                    PluginVersion = info.GetString("PluginVersion");
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Returns null on any failure, including a missing file, after logging it; callers treat null
    /// as no stored record.
    /// </summary>
    public static ApeUserInfoFile ReadFile(string path)
    {
        try
        {
            Newtonsoft.Json.JsonSerializer serializer = new Newtonsoft.Json.JsonSerializer();

            using (FileStream s = File.OpenRead(path))
            {
                using (var sr = new StreamReader(s))
                {
                    using (var reader = new JsonTextReader(sr))
                    {
                        var data = serializer.Deserialize<ApeUserInfoFile>(reader);
                        return data;
                    }
                }
            }
        }
        catch (Exception e)
        {
            Log.Error(e, "ApeUserInfo Deserialize: " + e.Message);
            return null;
        }
    }

    /// <summary>
    /// StreamWriter creates or replaces the file; the JSON is indented. Returns false after logging
    /// on any error.
    /// </summary>
    public bool Write(string path)
    {
        try
        {
            Newtonsoft.Json.JsonSerializer serializer = new Newtonsoft.Json.JsonSerializer();
            serializer.Formatting = Formatting.Indented;

            using (var sw = new StreamWriter(path))
            {
                using (var writer = new JsonTextWriter(sw))
                {
                    serializer.Serialize(writer, this);
                }
            }
            return true;
        }
        catch (Exception e)
        {
            Log.Error(e, "ApeUserInfo Write: " + e.Message);
            return false;
        }
    }

    public void GetObjectData(SerializationInfo info, StreamingContext context)
    {
        // The record becomes a single string encrypted with GetKey, so its fields are stored as
        // one entry beside the plain plugin version.
        var data1 = General.ObjectToString(UserInfo);
        var encryptedData = Encryption.EncryptString(ApeUserInfo.GetKey(), data1);
        info.AddValue("UserInfo", encryptedData);
        info.AddValue("PluginVersion", PluginVersion);
    }
}

}
