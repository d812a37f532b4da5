/*
 * Abstract base for cutting features that holds the cutter's plane and solid Brep. Subclasses
 * build cutterBrep and then call the base CreateCutterBrep, which raises CutterUpdated. Adding the
 * cutter to a FeatureCollection triggers that rebuild. Flip reorients the existing brep rather
 * than regenerating it.
 */
using ApeCommon.Adapters;
using Soltavex.Ape.CommonUtils;
using Rhino.Geometry;
using System;
using System.Runtime.Serialization;

namespace ApeCommon.Elements.Features
{
    [Serializable]
    public abstract class Cutter : ApeFeature, ISerializable
    {
        protected Plane plane;

        protected Brep cutterBrep;

        public virtual Plane Plane 
        { 
            get => plane;
            protected set => plane = value;
        }

        public Brep CutterBrep 
        { 
            get => cutterBrep;
            protected set => cutterBrep = value;
        }

        internal delegate void OnCutterUpdate(object sender, EventArgs e);

        internal event OnCutterUpdate CutterUpdated;

        public Cutter(Plane plane)
        {
            this.plane = plane;
        }

        /// <summary>
        /// The plane is read from the key "cutterPlane", which must match GetObjectData; unknown
        /// keys are ignored.
        /// </summary>
        protected Cutter(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            SerializationInfoEnumerator enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                SerializationEntry current = enumerator.Current;
                switch (current.Name)
                {
                    case "cutterPlane":
                        plane = General.GetValue<Plane>(info, current.Name);
                        break;
                    case nameof(cutterBrep):
                        cutterBrep = General.GetValue<Brep>(info, current.Name);
                        break;

                }
            }
        }

        protected Cutter()
        {
        }

        /// <summary>
        /// The base step only raises CutterUpdated. Overrides build the brep first and call this
        /// last, so subscribers see the new solid.
        /// </summary>
        internal protected virtual void CreateCutterBrep()
        {
            if(CutterUpdated != null)
            {
                CutterUpdated(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Adds first, which sets FeatureParent, then rebuilds through the virtual CreateCutterBrep
        /// so the subclass override runs.
        /// </summary>
        public override void AddToCollection(FeatureCollection collection)
        {
            collection.Add(this);
            CreateCutterBrep();
        }

        public virtual void Flip()
        {
            // Plane is a struct, so this copy keeps the orientation from before Flip. The
            // plane-to-plane transform between the two frames moves the existing brep into the
            // flipped frame without rebuilding it.
            Plane startPlane = new Plane(plane);

            plane.Flip();

            Transform trans = Rhino.Geometry.Transform.PlaneToPlane(startPlane, plane);

            if(cutterBrep != null)
            {
                cutterBrep.Transform(trans);
            }
        }

        protected override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
            info.AddValue("cutterPlane", plane);
            info.AddValue(nameof(cutterBrep), cutterBrep);
        }

        public override string ToString()
        {
            return "Cutter";
        }
    }
}
