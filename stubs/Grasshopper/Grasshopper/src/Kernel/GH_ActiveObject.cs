// Stand-in for Grasshopper's active objects (McNeel's Grasshopper.dll): objects that take part in
// a solution (components and parameters), with their solution phase and runtime messages.
using GH_IO.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Grasshopper.Kernel
{
    public partial interface IGH_ActiveObject : IGH_DocumentObject
    {
        bool Locked { get; set; }
        GH_SolutionPhase Phase { get; set; }
        GH_RuntimeMessageLevel RuntimeMessageLevel { get; }
        void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text);
        IList<string> RuntimeMessages(GH_RuntimeMessageLevel level);
        void ClearRuntimeMessages();
        void ClearData();
        void CollectData();
        void ComputeData();
    }

    public abstract partial class GH_ActiveObject : GH_DocumentObject, IGH_ActiveObject
    {
        private readonly List<KeyValuePair<GH_RuntimeMessageLevel, string>> messages = new List<KeyValuePair<GH_RuntimeMessageLevel, string>>();

        protected GH_ActiveObject(IGH_InstanceDescription tag) : base(tag) { }

        protected GH_ActiveObject(string name, string nickname, string description, string category, string subCategory)
            : base(name, nickname, description, category, subCategory)
        {
        }

        public virtual bool Locked { get; set; }

        public GH_SolutionPhase Phase { get; set; } = GH_SolutionPhase.Blank;

        public virtual GH_RuntimeMessageLevel RuntimeMessageLevel =>
            messages.Count == 0 ? GH_RuntimeMessageLevel.Blank : messages.Max(m => m.Key);

        public void AddRuntimeMessage(GH_RuntimeMessageLevel level, string text)
        {
            if (!messages.Any(m => m.Key == level && m.Value == text))
                messages.Add(new KeyValuePair<GH_RuntimeMessageLevel, string>(level, text));
        }

        public IList<string> RuntimeMessages(GH_RuntimeMessageLevel level) =>
            messages.Where(m => m.Key == level).Select(m => m.Value).ToList();

        public virtual void ClearRuntimeMessages() => messages.Clear();

        public virtual void ClearData()
        {
            ClearRuntimeMessages();
            Phase = GH_SolutionPhase.Blank;
        }

        public abstract void CollectData();

        public abstract void ComputeData();

        /// <summary>
        /// Clears this object's results and those of everything downstream; with recompute the
        /// document solves again.
        /// </summary>
        public override void ExpireSolution(bool recompute)
        {
            var document = OnPingDocument();
            ExpireDownstream(new HashSet<IGH_ActiveObject>());
            if (recompute)
                document?.NewSolution(false);
        }

        internal virtual void ExpireDownstream(HashSet<IGH_ActiveObject> done)
        {
            if (!done.Add(this))
                return;
            ClearData();
            foreach (var recipient in DownstreamObjects())
                (recipient as GH_ActiveObject)?.ExpireDownstream(done);
        }

        /// <summary>Objects fed by this one's output.</summary>
        internal virtual IEnumerable<IGH_ActiveObject> DownstreamObjects() => Enumerable.Empty<IGH_ActiveObject>();

        /// <summary>Runs this object when the current solution has not reached it yet.</summary>
        internal void SolveIfBlank()
        {
            if (Phase != GH_SolutionPhase.Blank || Locked)
                return;
            CollectData();
            ComputeData();
        }

        public override bool Write(GH_IWriter writer)
        {
            base.Write(writer);
            writer.SetBoolean("Locked", Locked);
            return true;
        }

        public override bool Read(GH_IReader reader)
        {
            base.Read(reader);
            bool locked = false;
            if (reader.TryGetBoolean("Locked", ref locked))
                Locked = locked;
            return true;
        }
    }
}
