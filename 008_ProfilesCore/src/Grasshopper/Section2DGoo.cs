using ApeCommon.Grasshopper.Goo;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using Profiles.Core.Profile;


namespace Profiles.Core.Grasshopper
{
    /// <summary>
    /// A Grasshopper Goo wrapper to hold a Profile2D as a section
    /// </summary>
    [Serializable]
    public class Section2DGoo : ApeGeometricGoo<Profile.Profile2D>, IGH_BakeAwareData, IGH_PreviewData
    {
        //Properties

        /// <summary>
        /// Standard TpeName property
        /// </summary>
        public override string TypeName
        {
            // This is the type name shown in the visual scripting user interface.
            get { return "A.p.e. Section2D"; }
        }

        /// <summary>
        /// Standard typeDescription property
        /// </summary>
        public override string TypeDescription
        {
            get { return "A custom profile Section in 2D"; }
        }

        //Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public Section2DGoo() : base()
        {
        }

        /// <summary>
        /// Constructor for a Section2D that accepts a Profile2D and the plane of the section
        /// </summary>
        /// <param name="profile2d">The profile this class is meant to contain.</param>
        /// <param name="sectionPlane">The plane of the section</param>
        /// <param name="runRestricted">Denotes whether or not full preview is possible on this element based on the AP element count limit</param>
        public Section2DGoo(Profile.Profile2D profile2d, Plane sectionPlane, bool runRestricted) : base(profile2d, sectionPlane, runRestricted)
        {
        }

        /// <summary>
        /// Method to handle more complex Blocks which are typically translated forms of block objects
        /// </summary>
        /// <param name="block"> An instance object that represents block data to be used to create a section. </param>
        /// <param name="runRestricted">Denotes whether or not full preview is possible on this element based on the AP element count limit</param>
        public Section2DGoo(InstanceObject block, bool runRestricted) : base(block, runRestricted)
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        public Section2DGoo(Section2DGoo other) : base(other)
        {
        }

        /// <summary>
        /// IGH_GeometricGoo standard implementation. Used as a copy constructor and must not be null
        /// </summary>
        /// <returns>A duplicate of the internal value as a Section2DGoo</returns>
        public override IGH_Goo Duplicate()
        {
            return new Section2DGoo(this);
        }

        /// <summary>
        /// IGH_GeometricGoo standard implementation
        /// </summary>
        /// <returns>A duplicate of the internal value as a IGH_GeometricGoo</returns>
        public override IGH_GeometricGoo DuplicateGeometry()
        {
            return new Section2DGoo(this);
        }


        /// <summary>
        /// Trivial override of the ToString method to display data specific to this Goo wrapper. 
        /// In practice this will be overridden the the ToString() method of the wrapped data.
        /// </summary>
        public override string ToString()
        {
            // Referenced geometry reports its block id, whatever the state of Value.
            if (IsReferencedGeometry) { return "Section2D: " + blockID; }

            if (this.Value != null)
            {
                // The label reads the active document, not the document the value came from. If no
                // definition is found, the label ends after the prefix.
                return "Section2D: " + Rhino.RhinoDoc.ActiveDoc.InstanceDefinitions.FindId(Value.Id)?.ToString();
            }
            // Only a null Value gives this text. This method does not consult CheckValidity.
            return "Invalid";
        }

        /// <summary>
        /// IGH_GeometricGoo standard implementation.
        /// </summary>
        /// <param name="xform">The transformation to be applied to the value.</param>
        public override IGH_GeometricGoo Transform(Transform xform)
        {
            // Only the placement plane moves. The wrapped Profile2D is shared with the new wrapper
            // and is not changed.
            Plane oldPlane = this.elementPlane;
            //Transform as a plane
            oldPlane.Transform(xform);
            return new Section2DGoo(this.m_value, oldPlane, this.runRestricted);
        }

        public List<Curve> GetSectionCurves() 
        {
            // Each curve is duplicated before it is transformed, so the profile's stored curves
            // stay in its local plane. A null Value is not checked here.
            List<Curve> curves = Value.AllCurves().Select(x => x.DuplicateCurve()).ToList();
            // The wrapper's transform places the copies where the section sits in the model.
            curves.ForEach(x => x.Transform(xForm));
            return curves; 
        }

        /// <summary>
        /// Checks for a null value and a valid Profile2D
        /// </summary>
        /// <returns>True if internal data is considered valid, false if otherwise</returns>
        protected override bool CheckValidity()
        {
            //Check to make sure value is set
            if (this.Value == null)
            {
                whyNotValid = "Value is null";
                return false;
            }

            //Check to make sure the Profile2D value is valid
            if (!this.Value.IsValid)
            {
                whyNotValid = "Section2D is Invalid";
                return false;
            }

            whyNotValid = "";
            return true;
        }
    }

}
