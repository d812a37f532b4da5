/*
 * Wraps one Grasshopper canvas object as a serializable input whose value can be read from, and
 * pushed back into, the canvas. The live constructor runs Initialize to record the object's
 * instance GUID, name and load state, then GetInitialValue so a subclass can read the object's
 * current value. Subclasses supply the value conversion by overriding these hooks and AssignValue.
 * The deserialization constructor restores only stored fields and leaves GrasshopperComponent null
 * until LoadComponent finds the object again by ComponentInstanceID. Setting Value stores it and
 * then calls AssignValue, which throws while no component is attached.
 */
using ApeCommon.Adapters;
using Grasshopper.GUI.Base;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Grasshopper.Kernel.Special;
using Grasshopper.Kernel.Types;
using Newtonsoft.Json.Linq;
using Rhino;
using Rhino.Commands;
using Rhino.Geometry;
using Rhino.Input;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;

namespace Soltavex.Ape.Core.Elements.Hopper.Inputs
{
    /// <summary>
    /// Serialization goes through GetObjectData and the protected constructor, while the component
    /// reference and LoadState are NonSerialized and must be rebuilt by LoadComponent.
    /// </summary>
    [Serializable]
    public abstract class GHInputBase : ISerializable
    {
        /// <summary>
        /// Subclasses write this field directly in GetInitialValue so the starting value is set
        /// without going through AssignValue and recomputing the solution.
        /// </summary>
        protected object value;

        public string Name { get; set; }
        public string Group { get; set; }
        public GHInputDataType InputType { get; set; }

        /// <summary>
        /// If this property is incorrectly set, this can fail serialization
        /// </summary>
        public bool GlobalParameter { get; set; }

        /// <summary>
        /// Indicates if this input is the owner of the inputs in its group
        /// </summary>
        /// <remarks>
        /// This is only used when calling this value as an <see cref="IBinder"/> from another piece of software
        /// </remarks>
        public bool IsParent { get; internal set; }
        public virtual object Value
        {
            get { return value; }
            set
            {
                // The field is written before AssignValue runs, so if AssignValue throws, for
                // example because no component is loaded, Value still returns the new object.
                this.value = value;
                AssignValue(value);
            }
        }
        public Guid ComponentInstanceID { get; set; }
        public GH_ParamAccess ParamAccess { get; set; }

        /// <summary>
        /// This is null after deserialization until LoadComponent succeeds, and each AssignValue
        /// override depends on it.
        /// </summary>
        [NonSerialized]
        public GH_ActiveObject GrasshopperComponent;
        /// <summary>
        /// ComponentValue_Name also serves as the serialization key for Name in GetObjectData and
        /// the deserialization constructor.
        /// </summary>
        public const string ComponentValue_Category = "Category";
        public const string ComponentValue_Name = "Name";
        public const string ComponentValue_Global = "Anchored";
        public const string ComponentValue_ListAccess = "Multiple";

        /// <summary>
        /// Used to keep track of the state of the
        /// Grasshopper component being loaded initially
        /// through file instantiation.
        /// </summary>
        [NonSerialized]
        public GHComponentLoadState LoadState;

        /// <summary>
        /// Initialize must come first because GetInitialValue in subclasses reads through
        /// GrasshopperComponent. Both are virtual and run before the subclass constructor body, so
        /// fields a subclass sets in its own constructor, such as InputType, are not yet set when
        /// they run.
        /// </summary>
        public GHInputBase(IGH_DocumentObject gH_DocumentObject)
        {
            Initialize(gH_DocumentObject);
            GetInitialValue();
        }

        /// <summary>
        /// Walking the entries, instead of asking for each fixed key, means a missing key is
        /// skipped and its property keeps its default. Keys not listed, such as a subclass's own
        /// keys, are ignored here.
        /// </summary>
        protected GHInputBase(SerializationInfo info, StreamingContext context)
        {
            var enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var element = enumerator.Current;
                switch (element.Name)
                {
                    case "value":
                        // JSON w/ Newstonsoft deserializes method args as JToken
                        if (element.Value is JToken jToken)
                        {
                            // Data read from JSON arrives as a JToken instead of a typed object,
                            // so it is converted and assigned to the field named value.
                            CommonUtils.JsonUtilities.AssignJtoken(this, "value", jToken);
                        }
                        else
                        {
                            this.value = info.GetValue("value", typeof(object));
                        }
                        break;
                    case "InputType":
                        this.InputType = (GHInputDataType)info.GetValue("InputType", typeof(GHInputDataType));
                        break;
                    case "GlobalParameter":
                        this.GlobalParameter = info.GetBoolean("GlobalParameter");
                        break;
                    case "ComponentInstanceID":
                        this.ComponentInstanceID = (Guid)info.GetValue("ComponentInstanceID", typeof(Guid));
                        break;
                    case ComponentValue_Name:
                        this.Name = info.GetString(ComponentValue_Name);
                        break;
                    case "Group":
                        this.Group = info.GetString("Group");
                        break;
                    case "ParamAccess":
                        this.ParamAccess = (GH_ParamAccess)info.GetValue("ParamAccess", typeof(GH_ParamAccess));
                        break;
                    case "IsParent":
                        this.IsParent = info.GetBoolean("IsParent");
                        break;
                }
            }
        }

        /// <summary>
        /// Anything other than a GH_ActiveObject is rejected with ArgumentException, so a live
        /// input always starts with a component and a Loaded state.
        /// </summary>
        protected virtual void Initialize(IGH_DocumentObject gH_DocumentObject)
        {
            var grasshopperComponent = gH_DocumentObject as GH_ActiveObject;
            if (grasshopperComponent != null)
            {
                ComponentInstanceID = grasshopperComponent.InstanceGuid;
                GrasshopperComponent = grasshopperComponent;
                LoadState = GHComponentLoadState.Loaded;
                // During live construction Name is still unset, so this normally yields the canvas
                // object's name or, in overrides, its nickname.
                Name = GetControlName(grasshopperComponent);
            }
            else
            {
                throw new ArgumentException("Parameter is not of the type GH_ActiveObject", nameof(gH_DocumentObject));
            }
        }

        /// <summary>
        /// A non-blank Name already on the input wins over the canvas object's name.
        /// </summary>
        protected virtual string GetControlName(GH_ActiveObject gH_ActiveObject)
        {
            if (!string.IsNullOrWhiteSpace(Name))
            {
                return Name;
            }
            else 
            {
                return gH_ActiveObject.Name; 
            }
        }

        protected virtual void AssignValue(object val)
        {
            // Overrides call this first, so an input restored from serialization but not yet
            // reattached fails here before touching the canvas.
            if (GrasshopperComponent == null)
            {
                throw new InvalidOperationException("Component not loaded");
            }
        }

        /// <summary>
        /// The base hook does nothing, so value stays null unless a subclass reads one.
        /// </summary>
        protected virtual void GetInitialValue()
        {
            return;
        }

        public virtual void LoadComponent(GH_Document gH_Document)
        {
            // If no matching GH_ActiveObject is found, GrasshopperComponent keeps whatever it held
            // before, which is null after deserialization, and LoadState becomes Failed.
            if (gH_Document.FindObject(ComponentInstanceID, false) is GH_ActiveObject ghComponent)
            {
                GrasshopperComponent = ghComponent;
                LoadState = GHComponentLoadState.Loaded;
            }
            else
            {
                LoadState = GHComponentLoadState.Failed;
            }
        }

        /// <summary>
        /// Each concrete input reports its data kind, its value as Grasshopper goo, a command-line
        /// prompt and a UI binder.
        /// </summary>
        public abstract GHInputDataTypeHint GetDataType();
        public abstract IEnumerable<IGH_Goo> GetGooCollection();
        public abstract CommandLineResult SetFromRhinoCommandLine(RhinoDoc doc, Transform transform);
        public abstract IControlBinder GetControlBinder(int displayOrder, IUIAdapter owner);

        /// <summary>
        /// Writes eight entries whose keys match the cases read by the deserialization constructor.
        /// The value field is written as-is, so its runtime type must itself be serializable.
        /// </summary>
        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue(ComponentValue_Name, this.Name);
            info.AddValue("Group", this.Group);
            info.AddValue("InputType", this.InputType);
            info.AddValue("GlobalParameter", this.GlobalParameter);
            info.AddValue("ComponentInstanceID", this.ComponentInstanceID);
            info.AddValue("value", this.value);
            info.AddValue("ParamAccess", this.ParamAccess);
            info.AddValue("IsParent", this.IsParent);
        }
    }
}
