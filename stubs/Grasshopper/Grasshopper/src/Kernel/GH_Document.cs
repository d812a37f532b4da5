// Stand-in for Grasshopper.Kernel.GH_Document (McNeel's Grasshopper.dll): the objects of a
// definition, their wires, the solution that runs them in dependency order, its events, and the
// archive form ("DefinitionObjects" holding each object's type and library id, "GHALibraries"
// naming the plug-in libraries used).
using GH_IO;
using GH_IO.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Grasshopper.Kernel
{
    public partial class GH_DocObjectEventArgs : EventArgs
    {
        public GH_DocObjectEventArgs(GH_Document document, IEnumerable<IGH_DocumentObject> objects)
        {
            Document = document;
            Objects = objects.ToList();
        }

        public GH_Document Document { get; }
        public IList<IGH_DocumentObject> Objects { get; }
        public int ObjectCount => Objects.Count;
    }

    public partial class GH_DocContextEventArgs : EventArgs
    {
        public GH_DocContextEventArgs(GH_Document document, GH_DocumentContext context)
        {
            Document = document;
            Context = context;
        }

        public GH_Document Document { get; }
        public GH_DocumentContext Context { get; }
    }

    public partial class GH_SolutionEventArgs : EventArgs
    {
        public GH_SolutionEventArgs(GH_Document document)
        {
            Document = document;
        }

        public GH_Document Document { get; }
    }

    public delegate void GH_DocObjectEventHandler(object sender, GH_DocObjectEventArgs e);
    public delegate void GH_DocContextEventHandler(object sender, GH_DocContextEventArgs e);
    public delegate void GH_SolutionEventHandler(object sender, GH_SolutionEventArgs e);
    public delegate void GH_ScheduleDelegate(GH_Document doc);

    public partial class GH_Document : GH_ISerializable, IDisposable
    {
        private static readonly List<WeakReference<GH_Document>> liveDocuments = new List<WeakReference<GH_Document>>();
        private readonly List<IGH_DocumentObject> objects = new List<IGH_DocumentObject>();

        public GH_Document()
        {
            lock (liveDocuments)
                liveDocuments.Add(new WeakReference<GH_Document>(this));
        }

        public Guid DocumentID { get; private set; } = Guid.NewGuid();

        public string FilePath { get; set; }

        public bool Enabled { get; set; } = true;

        public bool IsModified { get; set; }

        public GH_SolutionState SolutionState { get; private set; } = GH_SolutionState.Idle;

        public IList<IGH_DocumentObject> Objects => objects.AsReadOnly();

        public int ObjectCount => objects.Count;

        public IEnumerable<IGH_DocumentObject> SelectedObjects() => objects.Where(o => o.Attributes?.Selected == true);

        public event GH_DocObjectEventHandler ObjectsAdded;
        public event GH_DocObjectEventHandler ObjectsDeleted;
        public event GH_DocContextEventHandler ContextChanged;
        public event GH_SolutionEventHandler SolutionStart;
        public event GH_SolutionEventHandler SolutionEnd;

        /// <summary>The live document holding an object (a component's parameter counts as held).</summary>
        internal static GH_Document FindDocumentOf(IGH_DocumentObject obj)
        {
            if (obj is IGH_Param param && GH_ParamOwner.Of(param) is IGH_DocumentObject owner)
                obj = owner;
            lock (liveDocuments)
            {
                liveDocuments.RemoveAll(w => !w.TryGetTarget(out _));
                foreach (var reference in liveDocuments)
                {
                    if (reference.TryGetTarget(out var document) && document.objects.Contains(obj))
                        return document;
                }
            }
            return null;
        }

        #region Objects

        public bool AddObject(IGH_DocumentObject obj, bool update) => AddObject(obj, update, objects.Count);

        public bool AddObject(IGH_DocumentObject obj, bool update, int index)
        {
            if (obj == null || objects.Contains(obj))
                return false;
            objects.Insert(Math.Max(0, Math.Min(index, objects.Count)), obj);
            obj.AddedToDocument(this);
            IsModified = true;
            ObjectsAdded?.Invoke(this, new GH_DocObjectEventArgs(this, new[] { obj }));
            if (update && obj is IGH_ActiveObject active)
                active.ExpireSolution(true);
            return true;
        }

        /// <summary>Takes the object out with its wires; everything it fed is expired.</summary>
        public bool RemoveObject(IGH_DocumentObject obj, bool update)
        {
            if (obj == null || !objects.Contains(obj))
                return false;
            var downstream = obj is IGH_ActiveObject active ? FindAllDownstreamObjects(active) : new List<IGH_ActiveObject>();
            foreach (var param in ParamsOf(obj))
            {
                param.RemoveAllSources();
                foreach (var recipient in param.Recipients.ToList())
                    recipient.RemoveSource(param);
            }
            objects.Remove(obj);
            obj.RemovedFromDocument(this);
            IsModified = true;
            ObjectsDeleted?.Invoke(this, new GH_DocObjectEventArgs(this, new[] { obj }));
            foreach (var d in downstream)
                d.ClearData();
            if (update)
                NewSolution(false);
            return true;
        }

        /// <summary>The parameters of an object: itself, or a component's inputs and outputs.</summary>
        private static IEnumerable<IGH_Param> ParamsOf(IGH_DocumentObject obj)
        {
            if (obj is IGH_Param param)
                return new[] { param };
            if (obj is IGH_Component component)
                return component.Params.ToList();
            return Enumerable.Empty<IGH_Param>();
        }

        public IGH_DocumentObject FindObject(Guid id, bool topLevelOnly)
        {
            foreach (var obj in objects)
            {
                if (obj.InstanceGuid == id)
                    return obj;
                if (!topLevelOnly && obj is IGH_Component component)
                {
                    var param = component.Params.FirstOrDefault(p => p.InstanceGuid == id);
                    if (param != null)
                        return param;
                }
            }
            return null;
        }

        public T FindObject<T>(Guid id, bool topLevelOnly) where T : class, IGH_DocumentObject => FindObject(id, topLevelOnly) as T;

        /// <summary>Every active object fed, directly or not, by the given one.</summary>
        public List<IGH_ActiveObject> FindAllDownstreamObjects(IGH_ActiveObject obj)
        {
            var found = new List<IGH_ActiveObject>();
            var queue = new Queue<IGH_ActiveObject>();
            queue.Enqueue(obj);
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                IEnumerable<IGH_Param> outputs = current is IGH_Component c ? c.Params.Output : current is IGH_Param p ? new[] { p } : Enumerable.Empty<IGH_Param>();
                foreach (var recipient in outputs.SelectMany(o => o.Recipients))
                {
                    var next = (IGH_ActiveObject)GH_ParamOwner.Of(recipient) ?? recipient;
                    if (next != obj && !found.Contains(next))
                    {
                        found.Add(next);
                        queue.Enqueue(next);
                    }
                }
            }
            return found;
        }

        /// <summary>The downstream objects that pass the filter.</summary>
        public List<IGH_ActiveObject> FindAllDownstreamObjects(IGH_ActiveObject obj, Func<IGH_ActiveObject, bool> filter) =>
            FindAllDownstreamObjects(obj).Where(filter ?? (_ => true)).ToList();

        #endregion

        #region Solution

        /// <summary>Expires every object and solves again.</summary>
        public void ExpireSolution()
        {
            foreach (var active in objects.OfType<IGH_ActiveObject>())
                active.ClearData();
            NewSolution(false);
        }

        /// <summary>
        /// Solves every object that has no result yet (all of them with expireAllObjects); an
        /// object's sources are solved before it.
        /// </summary>
        public void NewSolution(bool expireAllObjects)
        {
            if (!Enabled || SolutionState == GH_SolutionState.Computing)
                return;
            if (expireAllObjects)
            {
                foreach (var active in objects.OfType<IGH_ActiveObject>())
                    active.ClearData();
            }
            SolutionState = GH_SolutionState.Computing;
            SolutionStart?.Invoke(this, new GH_SolutionEventArgs(this));
            try
            {
                foreach (var active in objects.OfType<GH_ActiveObject>().ToList())
                    active.SolveIfBlank();
            }
            finally
            {
                SolutionState = GH_SolutionState.Idle;
            }
            SolutionEnd?.Invoke(this, new GH_SolutionEventArgs(this));
            if (scheduled.Count > 0)
                RunScheduled();
        }

        private readonly List<GH_ScheduleDelegate> scheduled = new List<GH_ScheduleDelegate>();

        /// <summary>
        /// The callback runs once the current solution has ended (at once when none runs), and a
        /// new solution follows it. There is no timer here, so the delay is not waited.
        /// </summary>
        public void ScheduleSolution(int delay, GH_ScheduleDelegate callback)
        {
            if (callback != null)
                scheduled.Add(callback);
            // When no solution is running, the callback and the new solution both finish before
            // this method returns, whereas Grasshopper returns at once and solves later from its
            // timer.
            if (SolutionState != GH_SolutionState.Computing)
                RunScheduled();
        }

        private void RunScheduled()
        {
            var callbacks = scheduled.ToList();
            scheduled.Clear();
            foreach (var callback in callbacks)
                callback(this);
            NewSolution(false);
        }

        #endregion

        #region Archive

        public bool Write(GH_IWriter writer)
        {
            var header = writer.CreateChunk("DefinitionHeader");
            header.SetGuid("DocumentID", DocumentID);

            var server = Instances.ComponentServer;
            var libraries = objects
                .Select(o => server.FindAssemblyByObject(o))
                .Where(l => l != null)
                .Distinct()
                .ToList();
            var libraryChunk = writer.CreateChunk("GHALibraries");
            libraryChunk.SetInt32("Count", libraries.Count);
            for (int i = 0; i < libraries.Count; i++)
            {
                var library = libraryChunk.CreateChunk("Library", i);
                library.SetGuid("Id", libraries[i].Id);
                library.SetString("Name", libraries[i].Name ?? string.Empty);
                library.SetString("Author", libraries[i].AuthorName ?? string.Empty);
                library.SetString("Version", libraries[i].Version ?? string.Empty);
                library.SetString("AssemblyFullName", libraries[i].Assembly?.FullName ?? string.Empty);
            }

            var objectsChunk = writer.CreateChunk("DefinitionObjects");
            objectsChunk.SetInt32("ObjectCount", objects.Count);
            for (int i = 0; i < objects.Count; i++)
            {
                var obj = objects[i];
                var chunk = objectsChunk.CreateChunk("Object", i);
                chunk.SetGuid("GUID", obj.ComponentGuid);
                chunk.SetString("Name", obj.Name ?? string.Empty);
                chunk.SetGuid("Lib", server.FindAssemblyByObject(obj)?.Id ?? Guid.Empty);
                obj.Write(chunk.CreateChunk("Container"));
            }
            return true;
        }

        /// <summary>
        /// Builds every object the component server knows from its type id and reads it; objects
        /// of unknown types are left out. Wires are linked once all objects are in.
        /// </summary>
        public bool Read(GH_IReader reader)
        {
            foreach (var obj in objects.ToList())
                RemoveObject(obj, false);

            var header = reader.FindChunk("DefinitionHeader");
            Guid id = Guid.Empty;
            if (header != null && header.TryGetGuid("DocumentID", ref id))
                DocumentID = id;

            var objectsChunk = reader.FindChunk("DefinitionObjects");
            if (objectsChunk == null)
                return false;
            int count = objectsChunk.GetInt32("ObjectCount");
            for (int i = 0; i < count; i++)
            {
                var chunk = objectsChunk.FindChunk("Object", i);
                if (chunk == null)
                    continue;
                var obj = Instances.ComponentServer.EmitObject(chunk.GetGuid("GUID"));
                var container = chunk.FindChunk("Container");
                if (obj == null || container == null)
                    continue;
                obj.Read(container);
                objects.Add(obj);
            }

            var all = objects.SelectMany(ParamsOf).ToList();
            foreach (var param in all.OfType<IGH_OwnedParam>())
            {
                foreach (var sourceId in param.SourceIdsToLink)
                {
                    var source = all.FirstOrDefault(p => p.InstanceGuid == sourceId);
                    if (source != null)
                        ((IGH_Param)param).AddSource(source);
                }
                param.SourceIdsToLink.Clear();
            }

            foreach (var obj in objects.ToList())
                obj.AddedToDocument(this);
            return true;
        }

        /// <summary>A copy made through the archive: same objects, ids and wires.</summary>
        public static GH_Document DuplicateDocument(GH_Document document)
        {
            if (document == null)
                return null;
            var archive = new GH_Archive();
            archive.AppendObject(document, "Definition");
            var copy = new GH_Document();
            archive.ExtractObject(copy, "Definition");
            copy.Enabled = document.Enabled;
            copy.DocumentID = Guid.NewGuid();
            return copy;
        }

        #endregion

        public void Dispose()
        {
            foreach (var obj in objects.ToList())
                RemoveObject(obj, false);
            lock (liveDocuments)
                liveDocuments.RemoveAll(w => !w.TryGetTarget(out var d) || d == this);
        }
    }
}
