/*
 * Holds process-wide state that the library shares: the active Rhino document, the host plugin,
 * and the loaded extensions, whose type mappers are gathered when asked for.
 */
using ApeCommon.Elements;
using Rhino;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ApeCommon
{
  public static class Instances
  {
    /// <summary>
    /// Runs before the first use of any Instances member, so the document-open hook is only
    /// attached once something has touched this class.
    /// </summary>
    static Instances()
    {
      RhinoDoc.BeginOpenDocument += RhinoDoc_BeginOpenDocument;
    }
    static RhinoDoc _doc = null;
    private static ISoltavexPlugin _soltavexApePlugin = null;
    internal static List<PluginExtension> pluginExtensions { get; set; } = new List<PluginExtension>();
    /// <summary>
    /// A merge imports into the current document, so only a plain open replaces the stored
    /// document.
    /// </summary>
    static void RhinoDoc_BeginOpenDocument(object sender, DocumentOpenEventArgs e)
    {
      if (!e.Merge)
      {
        _doc = e.Document;
      }
    }
    public static RhinoDoc Doc
    {
      get { return _doc; }
    }
    public static ISoltavexPlugin SoltavexApePlugin { get { return _soltavexApePlugin; } }

    public static string ExtensionsDirectory { get; set; }
    internal static List<Assembly> ExtensionAssemblies { get; set; }
    public static IList<PluginExtension> PluginExtensions { get { return pluginExtensions.AsReadOnly(); } }
    internal static List<ITypeMapper> GetTypeMappers()
    {
      List<ITypeMapper> typeMappers = new List<ITypeMapper>();
      foreach (PluginExtension pluginExtension in pluginExtensions)
      {
        typeMappers.AddRange(pluginExtension.typeMappers);
      }
      return typeMappers;
    }
    /// <summary>
    /// Only fills an empty slot and returns true. Later calls return false, but a later non-merge
    /// open still replaces the document through the event.
    /// </summary>
    public static bool SetDoc(RhinoDoc doc)
    {
      if (_doc == null)
      {
        _doc = doc;
        return true;
      }
      return false;
    }
    /// <summary>
    /// Same one-time rule as SetDoc: once set, the plugin cannot be replaced through this method.
    /// </summary>
    public static bool SetPlugin(ISoltavexPlugin soltavexPlugin)
    {
      if (_soltavexApePlugin == null)
      {
        _soltavexApePlugin = soltavexPlugin;
        return true;
      }
      return false;
    }
    public static PluginExtension FindPluginExtension(Guid id)
    {
      return pluginExtensions.Where(x => x.Id == id).FirstOrDefault();
    }
  }
}
