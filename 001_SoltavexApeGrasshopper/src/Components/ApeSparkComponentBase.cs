/*
 * Base class for Grasshopper "Spark" components that build a fresh trigger of type T on every
 * solve and expose it through ISparkComponent. SolveInstance creates the trigger and reads the
 * optional Name and Category inputs, which the UI side gets back through GetControlName and
 * GetGroupName. Execute forwards to the trigger, while IsValid reports a flag that only subclasses
 * set. The two names are also saved and restored with the document through Write and Read.
 */
using Grasshopper.Kernel;
using Soltavex.Ape.Core.Elements.Trigger;

namespace Soltavex.Ape.Grasshopper.Components
{
    /// <summary>
    /// The new() constraint is what lets SolveInstance construct a blank trigger without knowing
    /// the concrete type.
    /// </summary>
    public abstract class ApeSparkComponentBase<T> : GH_Component, ISparkComponent where T : ApeSparkBase, new()
    {
        protected T _trigger;
        protected bool _isValid;

        protected const string OUT_OUTPUT_NAME = "Out";

        protected abstract string WriteExecutionLog();
        /// <summary>
        /// Defaults to 2, the number of inputs (Name, Category) this class registers ahead of any
        /// subclass inputs.
        /// </summary>
        protected virtual int PARAM_OFFSET { get; } = 2;

        protected string _controlName = $"";
        protected string _groupName = "";

        protected ApeSparkComponentBase(string name, string nickname, string description, string category) : base(name, nickname, description, category, "Spark")
        {
        }

        protected override void RegisterInputParams(GH_InputParamManager pManager)
        {
            // Both nicknames are the first letter of the full name ("N", "C"), and both default to
            // an empty string so the component solves with nothing connected.
            pManager.AddTextParameter($"Name", $"{"Name"[0]}", "Name of the control to be shown in UI", GH_ParamAccess.item, "");
            pManager.AddTextParameter($"Category", $"{"Category"[0]}", "Categorize controls under one name in UI Panel", GH_ParamAccess.item, "");
            pManager[0].Optional = true;
            pManager[1].Optional = true;
        }

        protected override void RegisterOutputParams(GH_OutputParamManager pManager)
        {
            pManager.AddTextParameter($"{OUT_OUTPUT_NAME}", "O", "Component output log", GH_ParamAccess.item);
        }

        protected override void SolveInstance(IGH_DataAccess DA)
        {
            // A new trigger per solve discards whatever the previous solve stored, so subclasses
            // must refill it every time.
            _trigger = new T();
            DA.GetData(0, ref _controlName);
            DA.GetData(1, ref _groupName);
        }

        string ISparkComponent.Execute()
        {
            // Before the first solve there is no trigger, and the call returns null instead of a
            // log string.
            if (_trigger != null)
            {
                return _trigger.Execute();
            }
            return null;
        }

        string ISparkComponent.GetControlName()
        {
            return _controlName;
        }

        string ISparkComponent.GetGroupName()
        {
            return _groupName;
        }

        public override bool Write(GH_IO.Serialization.GH_IWriter writer)
        {
            writer.SetString("_controlName", _controlName);
            writer.SetString("_groupName", _groupName);
            return base.Write(writer);
        }

        public override bool Read(GH_IO.Serialization.GH_IReader reader)
        {
            // When a key is missing from the file, the name falls back to an empty string, so
            // neither field is ever null after reading.
            var controlName = "";
            if (!reader.TryGetString("_controlName", ref controlName))
            {
                controlName = "";
            }
            _controlName = controlName;
            var groupName = "";
            if (!reader.TryGetString("_groupName", ref groupName))
            {
                groupName = "";
            }
            _groupName = groupName;
            return base.Read(reader);
        }

        public bool IsValid()
        {
            return _isValid;
        }
    }
}
