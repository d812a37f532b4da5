/*
 * Wraps a Grasshopper canvas object whose results are read, as a serializable output. The live
 * constructor records the object's GUID and nickname through Initialize, then LoadValues makes the
 * component collect its inputs and compute. Value can be set only by subclasses and by the
 * deserialization constructor. After deserialization GrasshopperComponent is null until
 * LoadComponent finds the object again by its GUID.
 */
using Grasshopper.Kernel;
using Grasshopper.Kernel.Parameters;
using Newtonsoft.Json.Linq;
using System;
using System.Dynamic;
using System.Runtime.Serialization;
using System.Security.Policy;

namespace Soltavex.Ape.Core.Elements.Hopper.Outputs
{
    [Serializable]
    public abstract class GHOutputBase : ISerializable
    {
        public string Name { get; set; }
        public Guid ComponentInstanceID { get; set; }
        /// <summary>
        /// The base class never fills this during live construction, so it stays null unless a
        /// subclass or deserialization sets it.
        /// </summary>
        public object Value { get; protected set; }

        [NonSerialized]
        public GH_ActiveObject GrasshopperComponent;

        [NonSerialized]
        public GHComponentLoadState LoadState;

        public GHOutputBase(IGH_DocumentObject gH_DocumentObject)
        {
            // Initialize must come first because LoadValues calls into GrasshopperComponent.
            Initialize(gH_DocumentObject);
            LoadValues();
        }

        /// <summary>
        /// Reconstructor for cloning an aue output
        /// </summary>
        /// <param name="info"></param>
        /// <param name="context"></param>
        public GHOutputBase(SerializationInfo info, StreamingContext context)
        {
            // Only Value, ComponentInstanceID and Name are restored, and missing keys leave their
            // defaults.
            var enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var element = enumerator.Current;
                switch (element.Name) 
                {
                    case "Value":
                        // JSON w/ Newstonsoft deserializes method args as JToken
                        if (element.Value is JToken jToken)
                        {
                            // JSON input arrives as a JToken, which is converted and assigned to
                            // the Value property.
                            CommonUtils.JsonUtilities.AssignJtoken(this, "Value", jToken);
                        }
                        else 
                        {
                            this.Value = info.GetValue("Value", typeof(object));
                        }
                        break;
                    case "ComponentInstanceID":
                        this.ComponentInstanceID = (Guid)info.GetValue("ComponentInstanceID", typeof(Guid));
                        break;
                    case "Name":
                        this.Name = info.GetString("Name");
                        break;
                }
            }
        }

        /// <summary>
        /// A non-GH_ActiveObject throws ArgumentException. Name is always taken from the nickname
        /// here, with no fallback to the object's Name.
        /// </summary>
        protected virtual void Initialize(IGH_DocumentObject gH_DocumentObject)
        {
            var grasshopperComponent = gH_DocumentObject as GH_ActiveObject;
            if (grasshopperComponent != null)
            {
                ComponentInstanceID = grasshopperComponent.InstanceGuid;
                GrasshopperComponent = grasshopperComponent;
                LoadState = GHComponentLoadState.Loaded;
                Name = grasshopperComponent.NickName;

            }
            else
            {
                throw new ArgumentException("Parameter is not of the type GH_ActiveObject", nameof(gH_DocumentObject));
            }
        }

        public virtual void LoadComponent(GH_Document gH_Document)
        {
            // If the GUID does not match a GH_ActiveObject in the document, the state becomes
            // Failed and the component reference is left unchanged.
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

        internal virtual void LoadValues()
        {
            // Inputs are collected before ComputeData runs, so the computation sees the current
            // upstream data.
            GrasshopperComponent.CollectData();
            GrasshopperComponent.ComputeData();
        }

        public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            // These three keys match the cases the deserialization constructor reads.
            info.AddValue("Value", Value);
            info.AddValue("ComponentInstanceID", this.ComponentInstanceID);
            info.AddValue("Name", Name);
        }
    }
}
