using ApeCommon.Grasshopper.Goo;
using Grasshopper.Kernel.Types;
using Rhino.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using Rhino.DocObjects;
using Grasshopper.Kernel;
using Profiles.Core.Profile;

namespace Profiles.Core.Grasshopper
{
    /// <summary>
    /// A Grasshopper Goo wrapper to hold a Profile3D or StableProfile3D
    /// </summary>
    [Serializable]
    public class Profile3DGoo : ApeGeometricGoo<Profile.Profile3D>, IGH_BakeAwareData, IGH_PreviewData
    {
        //Properties

        /// <summary>
        /// Standard TpeName property
        /// </summary>
        public override string TypeName
        {
            // This is the type name shown in the visual scripting user interface.
            get { return "A.p.e. Profile3D"; }
        }

        /// <summary>
        /// Standard typeDescription property
        /// </summary>
        public override string TypeDescription
        {
            get { return "A custom profile Section in 3D"; }
        }

        //Constructors

        /// <summary>
        /// Default constructor
        /// </summary>
        public Profile3DGoo() : base()
        {
        }

        /// <summary>
        /// Constructor that accepts a Profile3D and a Plane 
        /// </summary>
        /// <param name="profile3d">The profile this class is meant to contain.</param>
        /// <param name="profilePlane">The plane that defines the Profile3D's placement.</param>
        /// <param name="runRestricted">Denotes whether or not full preview is possible on this element based on the AP element count limit</param>
        public Profile3DGoo(Profile.Profile3D profile3d, Plane profilePlane, bool runRestricted) : base(profile3d, profilePlane, runRestricted)
        {
        }


        /// <summary>
        /// Method to handle more complex Blocks which are typically translated forms of block objects
        /// </summary>
        /// <param name="block"> An instance object that represents block data to be used to create a profile section. </param>
        /// <param name="runRestricted">Denotes whether or not full preview is possible on this element based on the AP element count limit</param>
        public Profile3DGoo(InstanceObject block, bool runRestricted) : base(block, runRestricted)
        {
        }

        /// <summary>
        /// Copy constructor
        /// </summary>
        public Profile3DGoo(Profile3DGoo other) : base(other)
        {
        }

        /// <summary>
        /// IGH_GeometricGoo standard implementation. Used as a copy constructor and must not be null
        /// </summary>
        /// <returns>A duplicate of the internal value as a Profile3DGoo</returns>
        public override IGH_Goo Duplicate()
        {
            return new Profile3DGoo(this);
        }

        /// <summary>
        /// IGH_GeometricGoo standard implementation
        /// </summary>
        /// <returns>A duplicate of the internal value as a IGH_GeometricGoo</returns>
        public override IGH_GeometricGoo DuplicateGeometry()
        {
            return new Profile3DGoo(this);
        }


        /// <summary>
        /// Trivial override of the ToString method to display data specific to this Goo wrapper. 
        /// In practice this will be overridden the the ToString() method of the wrapped data.
        /// </summary>
        public override string ToString()
        {
            // Referenced geometry reports its block id even when the value is not valid.
            if (IsReferencedGeometry) { return "Profile3D: " + blockID; }

            if (IsValid) { return "Profile3D"; }
            // This returns the reason for invalidity set by CheckValidity.
            return whyNotValid;
        }

        /// <summary>
        /// If the cased object is not a Profile3DGoo then attempt to cast as a Brep since Profile3Ds may display as Breps.
        /// </summary>
        public override bool CastTo<Q>(out Q target)
        {
            Type type = typeof(Q);
            // The target type is matched by its full-name text, not by a type reference. The
            // target type must have a constructor that takes a single Brep.
            if (type.FullName.Contains("Soltavex.Ape.Core.Elements.Hopper.CustomData.ApeGeometryObjectGoo"))
            {
                if (Value != null)
                {
                    if (Value.FinalGeometry == null)
                    {
                        // The features are computed lazily, only when no final geometry exists
                        // yet, so casting can trigger that computation.
                        Value.ComputeFeatures();
                    }
                    // The geometry is duplicated before it is transformed, so the stored final
                    // geometry stays in its own placement. If the features still give no geometry,
                    // a null Brep is passed on and the cast still reports success.
                    Brep geo = Value.FinalGeometry?.DuplicateBrep();
                    geo?.Transform(xForm);
                    target = (Q)Activator.CreateInstance(type, geo);
                    return true;
                }
            }
            else if (type == typeof(GeometryBase))
            {
                if (Value != null)
                {
                    if (Value.FinalGeometry == null)
                    {
                        Value.ComputeFeatures();
                    }
                    Brep geo = Value.FinalGeometry?.DuplicateBrep();
                    geo?.Transform(xForm);
                    // A null Brep can be returned here while the cast reports success.
                    target = (Q)(object)geo;
                    return true;
                }
            }
            // Any other target type, or a null Value, makes the cast fail.
            target = default;
            return false;
        }

        /// <summary>
        /// IGH_GeometricGoo standard implementation.
        /// </summary>
        /// <param name="xform">The transformation to be applied to the value.</param>
        public override IGH_GeometricGoo Transform(Transform xform)
        {
            // Only the placement plane moves. The wrapped profile is shared with the new wrapper
            // and is not changed.
            Plane oldPlane = this.elementPlane;
            //Transform as a plane
            oldPlane.Transform(xform);
            return new Profile3DGoo(this.m_value, oldPlane, this.runRestricted);
        }


        /// <summary>
        /// Standard implementation of ApeSolidGoo checking for a null value, a valid Element3D, and runs a check up to full depth on features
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

            //Check to make sure Element3D value is valid
            if (!this.Value.IsValid)
            {
                whyNotValid = "Profile3D is Invalid";
                return false;
            }
            //Check Features
            if (this.Value.Features.Any(x => x.IsValid == false))
            {
                whyNotValid = "This profile3D has invalid features";
                return false;
            }
            whyNotValid = "";
            return true;
        }

        /// <summary>
        /// Gets the internal Finalized Profile before adding any features and returns as a Brep.
        /// </summary>
        public List<Brep> GetProfileBreps()
        {
            // The features are computed on first use. A null Value is not checked here.
            if (Value.FinalGeometry == null)
            {
                Value.ComputeFeatures();
            }

            List<Brep> outputBreps = new List<Brep>();

            // When no geometry can be computed, an empty list is returned.
            if (Value.FinalGeometry != null)
            {
                outputBreps.Add(Value.FinalGeometry.DuplicateBrep());
            }
            // Copies are moved by the wrapper's transform, so the stored geometry keeps its own
            // placement.
            outputBreps.ForEach(x => x.Transform(xForm));
            return outputBreps;
        }
    }
}
