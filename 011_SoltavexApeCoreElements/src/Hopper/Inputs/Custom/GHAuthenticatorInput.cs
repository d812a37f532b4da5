/*
 * A serializable boolean input that shows whether the owning Grasshopper component authenticates.
 * The owning component implements IAuthenticatorComponent, and CheckAuthentication asks it through
 * Authenticate, storing the result in Authenticated. The check runs after the base initial value
 * is fetched, and again whenever the value is set from the Rhino command line. The UI gets a
 * read-only toggle bound to Authenticated, and the goo output is a single boolean.
 */
using ApeCommon.Adapters;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Soltavex.Ape.Core.Elements.Hopper.Authentication;
using Soltavex.Ape.Core.Elements.Hopper.CustomParams;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Soltavex.Ape.Core.Elements.Hopper.Inputs.Custom
{
    [Serializable]
    public class GHAuthenticatorInput : GHInputBase, ISerializable
    {
        #region "Properties"
        /// <summary>
        /// This is null if the owning component doesn't implement IAuthenticatorComponent;
        /// CheckAuthentication then can't run.
        /// </summary>
        public IAuthenticatorComponent Component => GrasshopperComponent as IAuthenticatorComponent;
        public bool Authenticated { get; private set; }
        #endregion

        #region "Constructors"
        public GHAuthenticatorInput(IAuthenticatorComponent component) : base(component as GH_Component) { }

        public GHAuthenticatorInput(SerializationInfo info, StreamingContext context) : base(info, context)
        { }
        #endregion

        #region "Methods"
        /// <summary>
        /// Authenticated isn't written, so after deserialization it stays false until
        /// CheckAuthentication runs again.
        /// </summary>
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }

        protected override void GetInitialValue()
        {
            base.GetInitialValue();
            // Authentication is checked only after the base initial value is set up.
            CheckAuthentication();
        }

        public void CheckAuthentication()
        {
            Authenticated = Component.Authenticate();
        }

        public override IControlBinder GetControlBinder(int displayOrder, IUIAdapter owner)
        {
            // The toggle reaches Authenticated through reflection and is read-only, so the UI only
            // displays the state and can't change it.
            return new BooleanToggleBinder(Name, Group, Authenticated, displayOrder, this, IsParent, GetType().GetProperty(nameof(Authenticated)), owner) { ReadOnly = true };
        }

        public override GHInputDataTypeHint GetDataType()
        {
            return GHInputDataTypeHint.Boolean;
        }

        public override IEnumerable<IGH_Goo> GetGooCollection()
        {
            return new GH_Boolean[] { new GH_Boolean(Authenticated) };
        }

        public override CommandLineResult SetFromRhinoCommandLine(Rhino.RhinoDoc doc, Transform transform)
        {
            // Running from the command line only refreshes the flag. The result is Default
            // whatever the outcome.
            CheckAuthentication();
            return CommandLineResult.Default;
        }
        #endregion
    }
}
