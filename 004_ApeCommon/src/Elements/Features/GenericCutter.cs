/*
 * Wraps an already built Brep as a cutter, using WorldXY as its plane unless a plane is given.
 * CreateCutterBrep is overridden to do nothing, so the brep is never regenerated and CutterUpdated
 * is not raised from here. Validity only requires a non-null, valid brep.
 */
using ApeCommon.Adapters;
using Soltavex.Ape.CommonUtils;
using Rhino.Geometry;
using System;
using System.Runtime.Serialization;

namespace ApeCommon.Elements.Features
{
    [Serializable]
    public class GenericCutter : Cutter, ISerializable
    {
        public GenericCutter(Brep cutterBrep) : this(cutterBrep, Plane.WorldXY) { }

        public GenericCutter(Brep cutterBrep, Plane plane)
            : base(plane)
        {
            this.cutterBrep = cutterBrep;
            CheckValidity();
        }

        protected GenericCutter(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        internal protected override void CreateCutterBrep()
        {
        }

        protected override void CheckValidity()
        {
            IsValid = CutterBrep != null && CutterBrep.IsValid;
        }

        /// <summary>
        /// Moves the plane and the supplied brep together in place.
        /// </summary>
        public override void Transform(Transform xForm)
        {
            plane.Transform(xForm);
            cutterBrep.Transform(xForm);
        }

        /// <summary>
        /// No UI binder is offered for this cutter type.
        /// </summary>
        public override IControlBinder GetControlBinder(IUIAdapter adapter, int displayOrder)
        {
            return null;
        }

        public override string ToString()
        {
            return "Generic Void Cutter";
        }
    }
}
