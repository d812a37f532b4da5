/*
 * A serializable trigger input that exposes a button for its owning component, which implements
 * ISparkComponent. Name and group come from the component at construction and on Initialize.
 * Pressing the button calls PullTrigger through a reflected method handle, as does running it from
 * the command line. PullTrigger collects and computes the component's data, then executes it,
 * passing the transform when the component is world-aware and the input isn't global. The goo
 * output is always a single true value.
 */
using ApeCommon.Adapters;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Soltavex.Ape.Core.Elements.Trigger;
using Soltavex.Ape.Core.Elements.UIAdapters;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;

namespace Soltavex.Ape.Core.Elements.Hopper.Inputs.Custom
{
    [Serializable]
    public class GHSparkInput : GHInputBase, ISerializable
    {
        /// <summary>
        /// This fallback label is used when the component reports a blank or whitespace name.
        /// </summary>
        private const string UNKNOWN_NAME = "unnamed trigger";

        #region "Properties"
        /// <summary>
        /// This is null if the owning component doesn't implement ISparkComponent, and GetName,
        /// GetGroupName and PullTrigger depend on it.
        /// </summary>
        public ISparkComponent Component => GrasshopperComponent as ISparkComponent;
        #endregion

        #region "Constructors"
        public GHSparkInput(ISparkComponent sparkComponent) : base(sparkComponent as GH_Component)
        {
            Name = GetName();
            Group = GetGroupName();
        }

        /// <summary>
        /// No state beyond the base data is serialized; name and group are read again in
        /// Initialize.
        /// </summary>
        public GHSparkInput(SerializationInfo info, StreamingContext context) : base(info, context) { }

        protected override void Initialize(IGH_DocumentObject gH_DocumentObject)
        {
            base.Initialize(gH_DocumentObject);

            Name = GetName();
            Group = GetGroupName();
        }
        #endregion

        #region "Method"
        protected override void GetInitialValue()
        {
            base.GetInitialValue();
        }

        protected override string GetControlName(GH_ActiveObject gH_ActiveObject)
        {
            var controlName = Name;
            if (!string.IsNullOrWhiteSpace(controlName))
                return controlName;
            else
                return UNKNOWN_NAME;
        }

        private string GetName()
        {
            return Component.GetControlName();
        }

        private string GetGroupName()
        {
            return Component.GetGroupName();
        }

        protected override void AssignValue(object val)
        {
            base.AssignValue(val);
        }

        /// <summary>
        /// Data is collected and computed before executing, so the component runs on current
        /// inputs. A world-aware component gets the transform only when this input isn't global;
        /// otherwise the plain Execute is used. Either way the result is a string.
        /// </summary>
        private string PullTrigger(Transform xform)
        {
            GrasshopperComponent.CollectData();
            GrasshopperComponent.ComputeData();

            if (Component is ISparkWorldAwareComponent sparkWorldBindable && !GlobalParameter)
                return sparkWorldBindable.ExecuteAware(xform);

            return Component.Execute();
        }
        #endregion

        #region "Overrides"
        public override IControlBinder GetControlBinder(int displayOrder, IUIAdapter owner)
        {
            var methodName = nameof(PullTrigger);
            // PullTrigger is private, so it is found by reflection as a non-public instance method
            // and passed to the button binder.
            var method = typeof(GHSparkInput).GetMethod(methodName, BindingFlags.Instance | BindingFlags.NonPublic);

            return new SparkBinder(
                    Name,
                    Group,
                    true,
                    displayOrder,
                    ApeCommon.Adapters.ControlType.Button,
                    this,
                    IsParent,
                    null,
                    method,
                    owner
                );
        }

        public override GHInputDataTypeHint GetDataType()
        {
            return GHInputDataTypeHint.Boolean;
        }

        public override IEnumerable<IGH_Goo> GetGooCollection()
        {
            // The trigger always reports true as its single goo value.
            return new GH_Boolean[] { new GH_Boolean(true) };
        }

        public override CommandLineResult SetFromRhinoCommandLine(Rhino.RhinoDoc doc, Transform transform)
        {
            // The string that PullTrigger returns is discarded, and the result is Default even
            // after the trigger ran.
            PullTrigger(transform);
            return CommandLineResult.Default;
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        #endregion
    }
}
