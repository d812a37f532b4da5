// Stand-in for the Rhino program itself (Rhino's part of a plug-in's life): it starts the Eto text platform,
// opens a new document, loads plug-in assemblies as Rhino does (the PlugIn object, then its commands, then
// OnLoad), and runs commands by their English names from typed lines. While a command asks, the next lines
// answer it (see Rhino.Input.Custom.GetBaseClass and EtoText.TextUi for what a line can be).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using EtoText;
using Grasshopper.Kernel;
using Rhino;
using Rhino.Commands;
using Rhino.PlugIns;

namespace RhinoHost
{
  /// <summary>The command line of the stand-in Rhino: Load the plug-ins, then Run reads typed lines.</summary>
  public partial class Host
  {
    readonly List<string> m_pluginFolders = new List<string>();

    /// <summary>Typed lines are read from input; the command line, dialogs and panels are written to output.</summary>
    public Host(TextReader input, TextWriter output)
    {
      RhinoApp.InputSource = input;
      RhinoApp.ClearScript();
      RhinoApp.Output = output;
      TextUi.Input = input;
      TextUi.Output = output;
      TextUi.ModelessIdle = RhinoApp.RaiseIdle;
      // the command line beside a window: a command's name typed in a modeless one runs it; a prompt's ">line" types in the window
      TextUi.CommandLine = line => { if (Command.Find(line) == null) return false; RunCommand(line); return true; };
      RhinoApp.WindowLine = TextUi.TypeInShownWindow;
      TextPlatform.Initialize();
      AppDomain.CurrentDomain.AssemblyResolve += ResolveFromPlugInFolders;
      BuiltInCommands.Create();
      Document = RhinoDoc.Create(null);
      RhinoDoc.RaiseOpenDocument(Document, null);
    }

    /// <summary>The document opened at start.</summary>
    public RhinoDoc Document { get; }

    /// <summary>The plug-ins whose OnLoad succeeded, in load order.</summary>
    public List<PlugIn> PlugIns { get; } = new List<PlugIn>();

    /// <summary>Loads every assembly in turn; returns false when any of them had a plug-in that did not load.</summary>
    public bool Load(params string[] paths)
    {
      bool ok = true;
      foreach (var path in paths)
        ok &= LoadAssembly(path);
      return ok;
    }

    bool LoadAssembly(string path)
    {
      Assembly assembly;
      try
      {
        var full = Path.GetFullPath(path);
        m_pluginFolders.Add(Path.GetDirectoryName(full));
        assembly = Assembly.LoadFrom(full);
      }
      catch (Exception e)
      {
        RhinoApp.WriteLine("Unable to load " + path + ": " + e.Message);
        return false;
      }
      bool ok = true;
      if (LoadableTypes(assembly).Any(t => typeof(GH_AssemblyInfo).IsAssignableFrom(t) && !t.IsAbstract))
        LoadGrasshopperLibrary(assembly);
      foreach (var type in LoadableTypes(assembly).Where(t => typeof(PlugIn).IsAssignableFrom(t) && !t.IsAbstract))
        ok &= LoadPlugIn(type);
      return ok;
    }

    /// <summary>As Rhino: the plug-in object, then its commands, then OnLoad; a failed load removes the commands.</summary>
    bool LoadPlugIn(Type type)
    {
      PlugIn plugIn;
      try
      {
        plugIn = (PlugIn)Activator.CreateInstance(type);
      }
      catch (TargetInvocationException e)
      {
        RhinoApp.WriteLine("Unable to create plug-in " + type.FullName + ": " + e.InnerException?.Message);
        return false;
      }
      var commands = CreateCommands(type.Assembly);
      LoadReturnCode rc;
      string message;
      try
      {
        rc = PlugIn.LoadPlugIn(plugIn, out message);
      }
      catch (Exception e)
      {
        rc = LoadReturnCode.ErrorShowDialog;
        message = e.ToString();
      }
      if (rc != LoadReturnCode.Success)
      {
        foreach (var command in commands)
          Command.Unregister(command);
        RhinoApp.WriteLine("Unable to load " + plugIn.Name + " plug-in: " + (string.IsNullOrEmpty(message) ? "initialization failed." : message));
        return false;
      }
      PlugIns.Add(plugIn);
      RhinoApp.WriteLine("Loaded " + plugIn.Name + " plug-in (" + commands.Count + " commands).");
      return true;
    }

    /// <summary>As Grasshopper loads a library: its GH_AssemblyInfo read and its object types registered by id.</summary>
    static void LoadGrasshopperLibrary(Assembly assembly)
    {
      var server = Grasshopper.Instances.ComponentServer;
      server.AddAssembly(assembly);
      var info = server.Libraries.FirstOrDefault(l => l.Assembly == assembly);
      int count = server.ObjectIds.Count(id => server.FindAssemblyByObject(id)?.Assembly == assembly);
      RhinoApp.WriteLine("Loaded Grasshopper library " + (info?.Name ?? assembly.GetName().Name) + " (" + count + " objects).");
    }

    /// <summary>Makes and registers every command class of the assembly.</summary>
    internal static List<Command> CreateCommands(Assembly assembly)
    {
      var commands = new List<Command>();
      foreach (var type in LoadableTypes(assembly).Where(t => typeof(Command).IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null))
      {
        try
        {
          commands.Add((Command)Activator.CreateInstance(type));
          Command.Register(commands[commands.Count - 1]);
        }
        catch (TargetInvocationException e)
        {
          RhinoApp.WriteLine("Unable to create command " + type.FullName + ": " + e.InnerException?.Message);
        }
      }
      return commands;
    }

    internal static IEnumerable<Type> LoadableTypes(Assembly assembly)
    {
      try
      {
        return assembly.GetTypes();
      }
      catch (ReflectionTypeLoadException e)
      {
        return e.Types.Where(t => t != null);
      }
    }

    /// <summary>A plug-in's own dependencies are found next to it, as Rhino finds them.</summary>
    Assembly ResolveFromPlugInFolders(object sender, ResolveEventArgs args)
    {
      var name = new AssemblyName(args.Name).Name;
      var loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name);
      if (loaded != null)
        return loaded;
      foreach (var folder in m_pluginFolders)
      {
        var file = Path.Combine(folder, name + ".dll");
        if (File.Exists(file))
          return Assembly.LoadFrom(file);
      }
      return null;
    }

    /// <summary>
    /// Reads typed lines until "Exit" or the end of input: a command's English name runs it (its prompts read
    /// the following lines). Rhino's idle event is raised whenever the command line waits. Plug-ins are shut
    /// down at the end, unless end is false (the session goes on with more typed lines).
    /// </summary>
    public void Run(bool end = true)
    {
      while (true)
      {
        RhinoApp.RaiseIdle();
        RhinoApp.Write("Command: ");
        var line = RhinoApp.ReadInputLine();
        if (line == null)
        {
          RhinoApp.WriteLine();
          break;
        }
        line = line.Trim();
        if (line.Length == 0)
          continue;
        if (line.Equals("Exit", StringComparison.OrdinalIgnoreCase))
          break;
        RunCommand(line);
      }
      if (!end)
        return;
      PlugIn.ShutdownPlugIns();
      RhinoApp.Exit();
    }

    /// <summary>Runs one command by name; an exception is reported as Rhino reports it and ends the command.</summary>
    public Result RunCommand(string name)
    {
      try
      {
        return RhinoApp.ExecuteCommand(Document, name);
      }
      catch (Exception e)
      {
        RhinoApp.WriteLine("Command " + name + " failed: " + e);
        return Result.Failure;
      }
    }

    /// <summary>The program: RhinoHost.exe plugin.dll... with the command line on the console.</summary>
    public static int Main(string[] args)
    {
      var host = new Host(Console.In, Console.Out);
      host.Load(args);
      host.Run();
      return 0;
    }
  }
}
