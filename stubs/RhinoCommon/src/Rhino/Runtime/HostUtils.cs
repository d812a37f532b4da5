// Stand-in for RhinoCommon's Rhino.Runtime.HostUtils: facts about the machine Rhino runs on, read from .NET.
using System;
using System.Globalization;

namespace Rhino.Runtime
{
  public static partial class HostUtils
  {
    public static bool RunningOnWindows => Environment.OSVersion.Platform == PlatformID.Win32NT;
    public static string OperatingSystemVersion => Environment.OSVersion.Version.ToString();
    public static string OperatingSystemEdition => "";
    public static string OperatingSystemProductName => Environment.OSVersion.VersionString;
    /// <summary>This machine's id: a Guid made from the machine name, the same on every run.</summary>
    public static Guid DeviceId
    {
      get
      {
        using (var md5 = System.Security.Cryptography.MD5.Create())
          return new Guid(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(Environment.MachineName)));
      }
    }
    /// <summary>The locale id of the operating system's language.</summary>
    public static uint CurrentOSLanguage => (uint)CultureInfo.InstalledUICulture.LCID;
  }
}
