/*
 * Loads extension assemblies from one folder once per process and stores both the assemblies and
 * the PluginExtension objects built from them in Instances.
 */
using Rhino;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace ApeCommon
{
  public static class ExtensionLoader
  {
    static bool Loaded = false;
    /// <summary>
    /// After a successful load, later calls return at once. A missing directory returns without
    /// setting Loaded, so a later call can still try. Assemblies that lack exactly one
    /// PluginExtension type stay in ExtensionAssemblies but add no extension.
    /// </summary>
    public static void LoadExtensions(string directory)
    {
      if (Loaded)
        return;

      if (!Directory.Exists(directory))
        return;

      Instances.ExtensionAssemblies = LoadExtensionAssemblies(directory);

      Instances.pluginExtensions = new List<PluginExtension>();
      foreach (var assembly in Instances.ExtensionAssemblies)
      {
        var ext = PluginExtension.Create(assembly);
        if (ext != null)
          Instances.pluginExtensions.Add(ext);
      }
      Loaded = true;
    }

    static List<Assembly> LoadExtensionAssemblies(string directory)
    {
      DirectoryInfo info = new DirectoryInfo(directory);
      // Only the top folder is searched, and .apx files load before .dll files. LoadFrom throws if
      // a matched file is not a valid assembly, and that ends the whole load.
      FileInfo[] apxs = info.GetFiles("*.apx");
      FileInfo[] dlls = info.GetFiles("*.dll");
      var assemblies = new List<Assembly>();
      if (apxs != null)
      {
        foreach (var apx in apxs)
        {
          assemblies.Add(Assembly.LoadFrom(apx.FullName));
        }
        foreach (var dll in dlls)
        {
          assemblies.Add(Assembly.LoadFrom(dll.FullName));
        }
      }
      return assemblies;
    }

    static List<PluginExtension> GetExtensionTypes(Assembly assembly)
    {
      return assembly.GetTypes().Where(x => typeof(PluginExtension).IsAssignableFrom(x)).ToList().ConvertAll(t => Activator.CreateInstance(t) as PluginExtension);
    }
  }
}
