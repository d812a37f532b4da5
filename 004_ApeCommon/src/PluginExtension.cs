/*
 * Represents one extension assembly. Create finds the single PluginExtension subclass in it,
 * instantiates that class, and fills its Rhino command and type-mapper lists by instantiating
 * every matching type in the assembly.
 */
using Rhino;
using Rhino.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ApeCommon
{
  public class PluginExtension
  {
    private Assembly extensionAssembly;
    public Assembly Assembly { get { return extensionAssembly; } }
    /// <summary>
    /// The base getter returns the default Guid, and FindPluginExtension in Instances matches on
    /// this value.
    /// </summary>
    public virtual Guid Id { get; }
    internal List<ApeCommon.Elements.ITypeMapper> typeMappers = new List<ApeCommon.Elements.ITypeMapper>();
    internal List<Command> rhinoCommands = new List<Command>();
    public List<Command> GetCommands()
    {
      return rhinoCommands;
    }
    public PluginExtension() { }
    public virtual bool GetLicense()
    {
      return false;
    }
    internal void LoadTypes()
    {
      rhinoCommands = GetTypes<Command>(new List<Assembly>() {extensionAssembly});
      typeMappers = GetTypes<ApeCommon.Elements.ITypeMapper>(new List<Assembly>() { extensionAssembly });
    }
    internal static PluginExtension Create(Assembly assembly)
    {
      List<Type> extensionTypes = GetExtensionTypes(assembly);
      // Zero or several candidate types give null, so an assembly with two extension classes is
      // skipped entirely.
      if (extensionTypes.Count == 1)
      {
        PluginExtension extension = Activator.CreateInstance(extensionTypes[0]) as PluginExtension;
        extension.extensionAssembly = assembly;
        extension.LoadTypes();
        return extension;
      }
      return null;
    }
    private static List<Type> GetExtensionTypes(Assembly assembly)
    {
      return assembly.GetTypes().Where(x => typeof(PluginExtension).IsAssignableFrom(x)).ToList();
    }
    internal static List<T> GetTypes<T>(List<Assembly> assemblies) where T : class
    {
      List<Type> types = new List<Type>();
      foreach (Assembly assembly in assemblies)
      {
        types.AddRange(assembly.GetTypes());
      }
      // Each type assignable to T is created with its parameterless constructor, so matching types
      // need one. A failed creation throws out of LoadTypes.
      return types.Where(x => typeof(T).IsAssignableFrom(x)).ToList().ConvertAll(t => Activator.CreateInstance(t) as T);
    }
  }
}
