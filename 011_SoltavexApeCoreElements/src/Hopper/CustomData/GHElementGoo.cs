using ApeCommon.Grasshopper;
using ApeCommon.Grasshopper.Goo;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.DocObjects;
using Rhino.Geometry;
using System;

namespace Soltavex.Ape.Core.Elements.Hopper.CustomData
{
    [Serializable]
    public class GHElementGoo : ApeGeometricGoo<GHElement>, IGH_BakeAwareData, IGH_PreviewData
    {
        /// <summary>
        /// Name of GH_Goo
        /// </summary>
        public override string TypeName
        {
            get {
                return GetTypeName();
            }
        }

        /// <summary>
        /// Description of GH_Goo
        /// </summary>
        public override string TypeDescription
        {
            get {
                return "An A.p.e. Grasshopper definition";
            }
        }

        /// <summary>
        /// Default Constructor
        /// </summary>
        public GHElementGoo()
        {
        }

        /// <summary>
        /// Constructor from A.p.e. Element object, element plane and restricted run flag
        /// </summary>
        /// <param name="gHElement"></param>
        /// <param name="elementPlane"></param>
        /// <param name="runRestricted"></param>
        public GHElementGoo(GHElement gHElement, Plane elementPlane, bool runRestricted) : base(gHElement, elementPlane, runRestricted)
        {

        }

        /// <summary>
        /// Constructor of GHElementGoo object by passing an InstanceObject
        /// </summary>
        /// <param name="block"></param>
        /// <param name="runRestricted"></param>
        public GHElementGoo(InstanceObject block, bool runRestricted) : base(block, runRestricted)
        {
        }

        /// <summary>
        /// Constructor from GHElementGoo
        /// </summary>
        /// <param name="other"></param>
        public GHElementGoo(GHElementGoo other) : base(other)
        {
        }

        /// <summary>
        /// Duplicates GHElement
        /// </summary>
        /// <returns>GHElementGoo</returns>
        public override IGH_Goo Duplicate()
        {
            return new GHElementGoo(this);
        }

        /// <summary>
        /// Duplicates the GH_Goo Geometry.  For non-geometric GH_Goo this will cast the object.
        /// </summary>
        /// <returns>GHElementGoo</returns>
        public override IGH_GeometricGoo DuplicateGeometry()
        {
            return new GHElementGoo(this);
        }
        private string GetTypeName()
        {
            // Empty type name when no element is held, instead of throwing.
            if(m_value!=null)
                return m_value.GetBlockNameRoot();
            return "";
        }
        /// <summary>
        /// Gets the string representation
        /// </summary>
        /// <returns>string</returns>
        public override string ToString()
        {
            // Referenced goo shows its block id next to the name; invalid goo shows the reason
            // instead of the name.
            if (IsReferencedGeometry)
            {
                return TypeName + " " + blockID.ToString();
            }
            else if (!IsValid)
            {
                // whyNotValid is filled by CheckValidity, so its text is the last reason that
                // method set.
                return whyNotValid;
            }
            return TypeName;
        }

        /// <summary>
        /// Executes transformation
        /// </summary>
        /// <param name="xform">Transform object</param>
        /// <returns>GHElementGoo object</returns>
        public override IGH_GeometricGoo Transform(Transform xform)
        {
            // Plane is a struct, so transforming the copy leaves this goo's plane untouched; the
            // result is a new goo sharing the same GHElement.
            Plane p = elementPlane;
            p.Transform(xform);
            return new GHElementGoo(m_value, p, runRestricted);
        }

        /// <summary>
        /// Sets whyNotValid on every path, clearing it to empty once the value is valid.
        /// </summary>
        protected override bool CheckValidity()
        {
            if (m_value == null)
            {
                whyNotValid = "Value is null";
                return false;
            }

            if (m_value.IsValid == false)
            {
                whyNotValid = "GHElement is invalid";
                return false;
            }

            // Empty reason string marks a valid element.
            whyNotValid = "";
            return true;
        }

    }
}
