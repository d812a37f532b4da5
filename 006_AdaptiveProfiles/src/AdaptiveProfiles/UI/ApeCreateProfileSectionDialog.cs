/*
 * Eto dialog that builds a 2D profile section from the curves the user selected in Rhino. When it
 * is shown, it splits the selected curves into an outer curve and inner curves, takes a default
 * section plane from the outer curve, and previews that plane with axes sized to the curve's
 * bounding box. The user can name the section, choose whether the inputs are deleted, and pick
 * another plane. OK maps the curves from the chosen plane onto world XY, builds a Profile2D there
 * and adds it to the document placed back on the plane. OK, Cancel, closing and disposing each
 * turn the preview off.
 */
using Eto.Drawing;
using Eto.Forms;
using Profiles.Core.Helpers;
using Profiles.Core.Profile;
using Profiles.Core.Profile.Commands;
using Soltavex.Ape.RhinoUtils.Extensions;
using Rhino;
using Rhino.DocObjects;
using Rhino.Geometry;
using Rhino.Input;
using Rhino.Input.Custom;
using Rhino.UI;
using Rhino.UI.Controls;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace AdaptiveProfiles.UI
{
    [Guid("ECA0B73F-DD1E-4AA7-882B-7AFCE384E99B")]
    public class ApeCreateProfileSectionDialog : Dialog<DialogResult>
    {
        /// <summary>
        /// Document given to the constructor; used for redrawing views, reading the model unit
        /// system, adding the profile and deleting the inputs.
        /// </summary>
        private RhinoDoc doc;

        #region Controls
        public TableLayout masterLayout
        {
            get; set;
        }
        Label labelName { get; }
        Label labelDeleteInput { get; }
        CheckBox checkDeleteInput { get; }
        TextBox textboxName { get; }
        Button buttonSelectPlane { get; }
        Button buttonOK { get; }
        Button buttonCancel { get; }

        #endregion
        #region Properties
        Plane plane
        {
            get; set;
        }
        /// <summary>
        /// Starts null and is set only by Tb_TextChanged; CreateProfile copies it to the profile
        /// name.
        /// </summary>
        string sectionName { get; set; }
        Regex checkSpaceChar { get; }
        ///<summary>
        ///The plane chosen to represent profile section
        ///</summary>
        public Plane ProfileSectionPlane { get; private set; }
        /// <summary>
        /// Preview of ProfileSectionPlane; when the plane changes, the old display is disabled
        /// before a new one replaces it, so only the current plane stays enabled.
        /// </summary>
        PlaneDisplay PlaneDisplay { get; set; }
        Curve OuterCurve
        {
            get; set;
        }
        List<Curve> InnerCurves { get; set; }
        /// <summary>
        /// Axis length for the preview, fixed once from the outer curve in SetInitialParameters and
        /// reused for every later plane.
        /// </summary>
        double DisplayAxisLength { get; 
            set; }
        /// <summary>
        /// Mirrors the check box; false until the user ticks it.
        /// </summary>
        bool DeleteInputCurves { get; set; }

        /// <summary>
        /// Objects passed to the constructor; with null, the foreach in GetObjects throws and
        /// OnShow closes the dialog and shows the exception message.
        /// </summary>
        List<RhinoObject> SelectedObjects
        {
            get; set;
        }
        /// <summary>
        /// Eto's windows have no maximum size; this dialog is not resizable, so the value is only
        /// kept.
        /// </summary>
        Size MaximumSize { get; set; }
        #endregion

        #region Events

        /// <summary>
        /// Runs from the Shown event; any exception from gathering curves or computing the plane
        /// closes the dialog first and then shows its message.
        /// </summary>
        void OnShow()
        {
            try
            {
                // GetObjects only returns true or throws, so failures reach this method through
                // the catch.
                if (!GetObjects())
                {
                    this.Close();
                    return;
                }
                SetInitialParameters();
                doc.Views.Redraw();
            }
            catch (Exception ex)
            {
                this.Close();
                Rhino.UI.Dialogs.ShowMessage(ex.Message, "Error");
            }
        }

        /// <summary>
        /// Keeps only curve geometry from the selection, lets Profile2DCreator split it into one
        /// outer curve and a list of inner curves, and rethrows any failure for OnShow to report.
        /// </summary>
        bool GetObjects()
        {
            try
            {
                List<Curve> curves = new List<Curve>();

                foreach (var selectedObject in SelectedObjects)
                {
                    if (selectedObject.Geometry is Curve curve)
                    {
                        curves.Add(curve);
                    }
                }
                Profile2DCreator.GetCurvesForProfiles(doc, curves, out Curve outerCurve, out List<Curve> innerCurves);
                OuterCurve = outerCurve;
                InnerCurves = innerCurves;

                return true;
            }
            catch (Exception)
            {
                throw;
            }
        }
        void SetInitialParameters()
        {
            // CreateProfile maps from this plane, so a default must exist before OK can be
            // pressed.
            ProfileSectionPlane = SectionCurveSet.GetOuterCurvePlaneForSection(OuterCurve);

            //Get plane and curve in it for displaying default plane.
            Box bbox;
            OuterCurve.GetBoundingBox(ProfileSectionPlane, out bbox);
            // The box is aligned with the section plane, and the diagonal of its world bounding
            // box sets the axis length; a 3 by 4 rectangle lying in world XY gives 5.
            DisplayAxisLength = bbox.BoundingBox.Diagonal.Length;

            PlaneDisplay = new PlaneDisplay(ProfileSectionPlane, DisplayAxisLength);
            PlaneDisplay.Enabled = true;
        }

        /// <summary>
        /// Repeats the plane prompt until a valid plane comes back, writing a message for each
        /// rejected one, then moves the preview to the new plane with the same axis length.
        /// </summary>
        void ChooseNewPlane()
        {
            while (true)
            {
                //get new plane
                var newPlane = Soltavex.Ape.RhinoUtils.Utilities.Get.GetPlane();
                if (!newPlane.HasValue || !newPlane.Value.IsValid)
                {
                    RhinoApp.WriteLine("Plane was invalid!!");
                    continue;
                }
                ProfileSectionPlane = newPlane.Value;
                break;
            }

            //disable previous plane display
            PlaneDisplay.Enabled = false;
            //instantiate and enable new plane display
            PlaneDisplay = new PlaneDisplay(ProfileSectionPlane, DisplayAxisLength);
            PlaneDisplay.Enabled = true;
            doc.Views.Redraw();
        }
        void DeleteInputs()
        {
            if (DeleteInputCurves)
            {
                // The true argument deletes quietly; every selected object is removed, including
                // non-curve ones that GetObjects skipped.
                SelectedObjects.ForEach(x=>doc.Objects.Delete(x.Id, true));
            }
        }

        bool CreateProfile()
        {
            try
            {
                // PlaneToPlane from world XY to the section plane places the finished profile; its
                // inverse first brings the curves down into world XY, where Profile2D is built.
                Transform toSectionPlane = Transform.PlaneToPlane(Plane.WorldXY, ProfileSectionPlane);
                Transform toWorldXY = toSectionPlane.GetInverse();
                // The curves are transformed in place, so the dialog's stored curves stay in world
                // XY after this call.
                OuterCurve.Transform(toWorldXY);
                foreach (var curve in InnerCurves)
                {
                    curve.Transform(toWorldXY);
                }
                // Only the outer curve is duplicated; the inner curve list is passed as it is.
                Profile2D profile2D = Profile2D.Create(OuterCurve.DuplicateCurve(), InnerCurves, Plane.WorldXY, ApeCommon.Elements.LevelOfDetail.Full);
                profile2D.ElementUnitSystem = doc.ModelUnitSystem;
                //Save block in the doc as a profile2d.
                if (!profile2D.CurrentMember.IsValid)
                {
                    // An invalid profile adds nothing and returns false, so OnOK keeps the input
                    // curves.
                    return false;
                }
                profile2D.Name = sectionName;
                // The section-plane transform carries the profile built on world XY back onto the
                // chosen plane; an empty Guid counts as failure.
                Guid guid = profile2D.AddToDocument(doc, toSectionPlane, new Rhino.DocObjects.ObjectAttributes());
                return guid != Guid.Empty;
            }
            catch (Exception ex)
            {
                Rhino.UI.Dialogs.ShowMessage(ex.Message, "Error");
                return false;
            }
        }
        void OnOK()
        {
            try
            {
                // Inputs are deleted only after the profile was added; the dialog closes either
                // way, and the finally block turns the preview off even if something throws.
                if(CreateProfile())
                    DeleteInputs();
                this.Close();
            }
            finally
            {
                if(PlaneDisplay != null)
                    PlaneDisplay.Enabled = false;
            }
        }

        void OnCancel()
        {
            if(PlaneDisplay != null)
                PlaneDisplay.Enabled = false;
            this.Close();
        }

        /// <summary>
        /// Dispose and OnClosed repeat the preview shutdown, so it is turned off however the dialog
        /// ends.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (PlaneDisplay != null)
                PlaneDisplay.Enabled = false;
        }
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);
            if (PlaneDisplay != null)
                PlaneDisplay.Enabled = false;
        }
        #endregion

        #region Constructor
        public ApeCreateProfileSectionDialog(RhinoDoc rhinoDoc, List<RhinoObject> selectedObjects)
        {

            // Set the Initial Properties
            this.Title = "Create Profile Section";
            this.doc = rhinoDoc;
            this.SelectedObjects = selectedObjects;
            masterLayout = new TableLayout();
            masterLayout.Padding = new Padding(5);
            masterLayout.Spacing = new Size(5, 5);
            // Row index passed to each Add; it is bumped after each row is filled.
            var py = 0;



            #region user input
            //Row: Profile Section Name
            //label
            labelName = new Label();
            labelName.Text = "Enter profile section name (optional)";
            masterLayout.Add(labelName, 0, py, 2, 1);
            //textbox
            textboxName = new TextBox(){ Text = sectionName ?? "profileSection" };
            // sectionName is still null here, so the box starts with profileSection, but
            // sectionName stays null until the text changes.
            textboxName.TextChanged += this.Tb_TextChanged;
            masterLayout.Add(textboxName,1,py,8,1);
            py++;

            //Row: delete checkbox
            labelDeleteInput =  new Label();
            labelDeleteInput.Text = "Delete input curve(s)";
            masterLayout.Add(labelDeleteInput, 0, py, 1, 1);

            checkDeleteInput = new CheckBox();
            // Starts unchecked because DeleteInputCurves defaults to false.
            checkDeleteInput.Checked = DeleteInputCurves;
            checkDeleteInput.CheckedChanged += CheckDeleteInput_CheckedChanged;
            masterLayout.Add(checkDeleteInput, 1, py, 1, 1);

            py++;
            //Row Select plane to define profile section.
            //button
            buttonSelectPlane = new Button();
            buttonSelectPlane.Text = "Choose a plane to define profile section";
            buttonSelectPlane.Click += this.SelectPlaneForProfileSection;
            masterLayout.Add(buttonSelectPlane, 0, py, 2, 1);
            
            py++;

            


            #endregion

            //Row: OK Cancel
            var tl = new Label();
            masterLayout.Add(tl, 0, py, 6, 1);
            buttonOK = new Button();
            buttonOK.Text = "OK";
            buttonOK.Click += this.ButtonOK_Clicked;
            masterLayout.Add(buttonOK, 7, py, 1, 1);
            buttonCancel = new Button();
            buttonCancel.Text = "Cancel";
            buttonCancel.Click += this.ButtonCancel_Clicked;
            masterLayout.Add(buttonCancel, 8, py, 1, 1);


            // Client size, minimum and the kept maximum are all 600 by 200 and resizing is off, so
            // the dialog keeps that size.
            this.ClientSize = new Size(600, 200);
            this.MinimumSize = new Size(600, 200);
            this.MaximumSize = new Size(600, 200);
            this.Resizable = false;

            this.Content = masterLayout;

            this.Closed += (object o, EventArgs e) =>
            {
                // Sends "!" to the Rhino command line, without echo, each time the dialog closes.
                Rhino.RhinoApp.RunScript("!", false);
            };
            this.Shown += new EventHandler<EventArgs>(Dialog_Shown);
        }
        #endregion

        #region Event Functions
        //Methods to listen to changes on Dialog.
        private void Tb_TextChanged(object o, EventArgs e)
        {
            sectionName = textboxName.Text;
        }

        private void CheckDeleteInput_CheckedChanged(object o, EventArgs e)
        {
            // Checked is a nullable bool and Value reads it directly, so a null state would throw.
            DeleteInputCurves = checkDeleteInput.Checked.Value;
        }

        private void SelectPlaneForProfileSection(object o, EventArgs e)
        {
            ChooseNewPlane();
        }

        private void ButtonOK_Clicked(object o, EventArgs e)
        {
            
            OnOK();
        }

        private void ButtonCancel_Clicked(object o, EventArgs e)
        {
            OnCancel();
        }
        private void Dialog_Shown(object o, EventArgs e)
        {
            OnShow();
        }
        #endregion

    }
}
