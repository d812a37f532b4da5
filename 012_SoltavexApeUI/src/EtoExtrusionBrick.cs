using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System;
using Rhino;
using Rhino.Geometry;
using Rhino.FileIO;
using Rhino.UI;
using Rhino.DocObjects;
using Rhino.Display;
using Eto.Forms;
using Eto.Drawing;
using Soltavex.Ape.RhinoUtils;

namespace Soltavex.Ape.UI
{
    /// <summary>
    /// Property panel for a single extrusion. Only the first item of the value list is read or
    /// written, and a new value list replaces the document object under one undo record.
    /// </summary>
    public class EtoExtrusionBrick : EtoBrickBase<List<Extrusion>>
    {
        protected string _isClosed;
        protected double _extrusionHeight;
        public string IsClosed
        { 
            get { return _isClosed; }
            set
            {
                _isClosed = value;
                OnPropertyChanged(nameof(IsClosed));
            } 
        }
        public double ExtrusionHeight
        {
            get { return _extrusionHeight; }
            set
            {
                // Equal values are ignored, so setting the same height again neither raises a
                // change nor rebuilds the extrusion.
                if (value != _extrusionHeight)
                {
                    _extrusionHeight = value;
                    OnPropertyChanged(nameof(ExtrusionHeight));
                    // While the flag is set, the height only updates the bound field and the
                    // geometry is not rebuilt.
                    if (!suspendPropertyUpdate)
                    {
                        UpdateExtHeight(_extrusionHeight);
                    }
                }
            }
        }
        private bool suspendPropertyUpdate { get; set; } // Use this so changes to one of the parameter updates the others


        public EtoExtrusionBrick(List<Extrusion>extrusions, Guid ID)
        {
            currentValue = extrusions;
            RhinoObjID = ID;
            RhinoObj = RhinoDoc.ActiveDoc.Objects.FindId(ID);
            // Both fields are set directly rather than through their properties, so building the
            // panel raises no change and does not rebuild the geometry.
            _isClosed = Value[0].IsSolid.ToString();
            // The height shown is the length of the extrusion path line, for example 250 for a
            // path from z=0 to z=250.
            _extrusionHeight = Value[0].PathLineCurve().GetLength();

            Content = GetLayout();

            PropertyChanged += (o, e) =>
            {
                if (e.PropertyName == nameof(Value))
                {
                    // An invalid extrusion is reported on the command line and the document is
                    // left unchanged.
                    if (Value[0].IsValid)
                    {
                        uint uiSerialNumber = RhinoDoc.ActiveDoc.BeginUndoRecord("Updating Extrusion Object");
                        try
                        {
                            //we need to preserve the objectid before updating the extrusion
                            //        because once it has been updated it no longer refers to the
                            //        original extrusion object, but rather to the updated copy.                    
                            var oldObjectAttributes = RhinoDoc.ActiveDoc.Objects.FindId(RhinoObjID).Attributes.Duplicate();
                            // The attributes are copied before the delete because the old object
                            // cannot be looked up by its id afterwards. The new object gets a new
                            // id, which is then stored in RhinoObjID.
                            RhinoDoc.ActiveDoc.Objects.Delete(RhinoObjID, true);
                            Guid obGuid = RhinoDoc.ActiveDoc.Objects.AddExtrusion(Value[0], oldObjectAttributes);
                            RhinoObjID = obGuid;
                            RhinoDoc.ActiveDoc.Objects.Select(obGuid);
                        }
                        catch
                        {

                        }
                        finally
                        {
                            // This runs whether or not the replace fails, so the undo record is
                            // always closed and the view always redraws.
                            RhinoDoc.ActiveDoc.EndUndoRecord(uiSerialNumber);
                            RhinoApp.SetFocusToMainWindow();
                            RhinoDoc.ActiveDoc.Views.Redraw();
                        }
                    }
                    else RhinoApp.WriteLine("Entered invalid value.");
                }
            };
            ApplyBrickStyles(this);
        }

        private void UpdateExtHeight(double height)
        {
            try
            {
                // The extrusion is rebuilt from its profiles at the new height instead of being
                // scaled along its path.
                Extrusion ext = Value[0];
                Curve profile = ext.Profile3d(0, 0);
                Extrusion newExt = new Extrusion();

                //Extract inner profiles
                Curve[] inProfiles = new Curve[ext.ProfileCount];
                if (ext.ProfileCount > 1)
                {
                    for (int i = 1; i < ext.ProfileCount; i++)
                    {
                        inProfiles[i] = ext.Profile3d(i, 0);
                    }
                }

                //Create new extrusion
                if (!ext.IsCappedAtBottom && !ext.IsCappedAtTop)
                {
                    //Create uncpped
                    newExt = Extrusion.Create(profile, height, cap: false);
                }
                else CreateExtrusion(profile, inProfiles, height, out newExt);

                Value = new List<Extrusion> { newExt };
            }
            catch
            {

            }
        }

        private Control GetLayout()
        {
            StackLayout mainSl = new StackLayout() { Orientation = Orientation.Vertical, HorizontalContentAlignment = HorizontalAlignment.Stretch };

            // Add Fields and places
            #region

            TableLayout tl1 = new TableLayout(2, 6);
            tl1.SetColumnScale(0, true); tl1.SetColumnScale(1, true);
            GetBrickLayoutDisplayComponentLists(this, new List<string> { PromptMessages.etoPropBrepIsClosed }, new List<string> { this.IsClosed }, new List<string> { nameof(this.IsClosed) }, out var labels1, out var comboTextBoxes1);
            

            // The height box is bound through reflection by property name, so renaming
            // ExtrusionHeight needs no change here.
            AddNumericTextBoxes(
                labels1, comboTextBoxes1, this,
                new List<string> { nameof(this.ExtrusionHeight) },
                new List<PropertyInfo> { this.GetType().GetProperty(nameof(this.ExtrusionHeight)) },
                readOnly: false);

            ExpandLayout(tl1, labels1, comboTextBoxes1);
            #endregion

            TableLayout tl2 = new TableLayout(2, 12);
            tl2.SetColumnScale(0, true); tl2.SetColumnScale(1, true);
            #region extrustion quick edit menu
            List<Control> qe_labels1 = new List<Control>();
            List<Control> qe_tb1 = new List<Control>();

            // Get profile
            var getProfileButton1 = new ApeEtoCustomButton("Get Profile Curve");
            // The click is taken from the button's first child control, so the button must have at
            // least one child.
            getProfileButton1.Children.ToList()[0].MouseDown += (o, e) => 
            { 
                WrapInUndo(RhinoDoc.ActiveDoc, "Get Profile Curve", () => GetProfile()); // GetProfile
            };

            // Add axis
            var addAxisButton1 = new ApeEtoCustomButton("Add Axis");
            addAxisButton1.Children.ToList()[0].MouseDown += (o, e) =>
            {
                WrapInUndo(RhinoDoc.ActiveDoc, "Add Axis", () => AddAxis()); // GetAxis
            };

            // Add to respecting lists
            qe_labels1.AddRange(new List<Control> { getProfileButton1 });
            qe_tb1.AddRange(new List<Control> { addAxisButton1 });

            // Add rows to layout
            ExpandLayout(tl2, qe_labels1, qe_tb1);

            #endregion

            // Add components to main
            mainSl.Items.Add(GetTitledBrickBorderLayout(tl1, "Properties"));
            mainSl.Items.Add(GetTitledBrickBorderLayout(tl2, "Functions"));
            // The transform group gets the object id and object captured at construction, not the
            // id created by a later replace.
            mainSl.Items.Add(GetTitledBrickBorderLayout(new EtoCreateArrayGroup(RhinoObjID, RhinoObj), "Transform"));

            return mainSl;
        }

        // Quick edit items
        /// <summary>
        /// Adds the extrusion path line to the document.
        /// </summary>
        protected void AddAxis()
        {
            try
            {
                var line = Value[0].PathLineCurve();
                RhinoDoc.ActiveDoc.Objects.AddCurve(line);
                RhinoDoc.ActiveDoc.Views.Redraw();
            }
            catch
            {

            }
        }

        /// <summary>
        /// Adds the start and end curves to Rhino.
        /// </summary>
        protected void GetProfile()
        {
            try
            {
                // Each profile adds two curves, one at the start of the path and one at the end.
                // Three profiles add six curves.
                for (int i = 0; i < Value[0].ProfileCount; i++)
                {
                    var start = Value[0].Profile3d(i, 0);
                    var end = Value[0].Profile3d(i, 1);
                    RhinoDoc.ActiveDoc.Objects.AddCurve(start);
                    RhinoDoc.ActiveDoc.Objects.AddCurve(end);
                }
                RhinoDoc.ActiveDoc.Views.Redraw();
            }
            catch
            {

            }
        }

        private void UpdateBrickValue(Guid id)
        {
            var extrusion = RhinoDoc.ActiveDoc.Objects.FindId(id).Geometry as Extrusion;
            Value = new List<Extrusion> { extrusion };
        }

        /// <summary>
        /// Create an extrusion given a profile and extrusion height.
        /// </summary>
        /// <param name="outerProfile">(in) Outer profile curve.</param>
        /// <param name="innerProfiles">(in) Inner profile curves.</param>
        /// <param name="height">(in) Height to extrude.</param>
        /// <returns>New extrusion.</returns>
        public static Extrusion CreateExtrusion(Curve outerProfile, Curve[] innerProfiles, double height, out Extrusion extrusion)
        {
            extrusion = new Extrusion();
            // Any early return here gives null, while the out parameter keeps its freshly made
            // empty extrusion. Heights of 1e-12 or less, including zero and negative values, are
            // refused.
            if (outerProfile == null || height <= 1e-12)
                return null;

            // Get profile plane
            if (!outerProfile.TryGetPlane(out var profilePlane))
                return null;

            // the extrusion path must be perpendicular to the plane of the outer profile:
            Line path = new Line
            {
                From = profilePlane.PointAt(0, 0, 0),
                To = profilePlane.PointAt(0, 0, height)
            };
            if (!path.IsValid || path.Length <= 1e-12)
                return null;

            // The Y axis of the profile plane is used as the extrusion's up direction, and it must
            // be a unit vector at right angles to the path.
            Vector3d v = profilePlane.YAxis;
            Vector3d w = path.To - path.From; w.Unitize();
            if ((!v.IsValid || !v.IsUnitVector) || Math.Abs(v * w) > Rhino.RhinoMath.SqrtEpsilon)
                return null;

            // Make a transformation to get the profile ready for the extrusion
            Transform matrix = Transform.ChangeBasis(Plane.WorldXY, profilePlane);

            Curve profile = outerProfile.DuplicateCurve();
            profile.Transform(matrix);
            profile.ChangeDimension(2);
            // The true argument turns capping on for the closed outer profile.
            extrusion.SetOuterProfile(profile, true);


            // Create profiles and make sure they are planar
            if (innerProfiles.Length > 0)
            {
                foreach (var innP in innerProfiles)
                {
                    // Inner profiles that are null or not planar are skipped without error.
                    if (innP != null && innP.TryGetPlane(out var innPlane))
                    {
                        //The inner profiles can be in the same plane as the outer profiles so there is no need to return if they are coplanar
                        //We only return if the outer profile plane does not match the plane of the first iteration or flipped inner profile.
                        if (!profilePlane.IsCoplanar(innPlane, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance))
                        {
                            // A plane that does not match is checked once more after reversing the
                            // curve. It is rejected only if the reversed plane is found and still
                            // does not match. If reversing fails, the profile is kept.
                            if (innP.Reverse())
                            {
                                //We need to revalidate the value of innerplane first.
                                if (innP.TryGetPlane(out innPlane) && !profilePlane.IsCoplanar(innPlane, RhinoDoc.ActiveDoc.ModelAbsoluteTolerance))
                                {
                                    return null;
                                }
                            }
                        }

                        Curve inP = innP.DuplicateCurve();
                        inP.Transform(matrix);
                        inP.ChangeDimension(2);
                        extrusion.AddInnerProfile(inP);
                    }
                }
            }

            // Set the path
            extrusion.SetPathAndUp(path.From, path.To, v);

            return extrusion;
        }
    }

}
