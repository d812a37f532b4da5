/*
 * Wraps a hole-placement pick in an Eto dialog so that the pick runs while the dialog is open. The
 * constructor stores the profile, picked face, transform, drill type, preview generator and shared
 * feature parameters, and fills the window with the common features body. When the window is
 * shown, SemiModalOperation passes those stored values to CommandHelper.AddHolesUsingGetPoint,
 * sets the result to Ok only when that call returns true, and closes the dialog either way.
 * Subclasses swap in a different pick by overriding SemiModalOperation.
 */
using System;
using System.Collections.Generic;
using Eto.Drawing;
using Eto.Forms;
using Profiles.Core.Profile;
using System.Runtime.InteropServices;
using Rhino.Display;
using Soltavex.Ape.RhinoUtils;
using AdaptiveProfiles.Commands;
using Rhino;
using Rhino.Input.Custom;
using ApeCommon.Elements.Features;
using Rhino.Geometry;
namespace AdaptiveProfiles.UI
{
    [Guid("A4025B6D-6AA0-40E4-9786-4CED1FE20691")]
    public class ApeFeaturesCommandDialog_AddHole : Dialog<DialogResult>
    {
        /*
         * 
         *      member variables
         *      
         * 
         */

        private Rhino.Input.Custom.GetPoint gPoint { get; set; }
        protected List<string> dropItems { get; }
        protected Profile3D Profile { get; set; }
        protected BrepFace PickedFace { get; set; }
        protected Transform XForm { get; set; }
        protected AdaptiveProfiles.Commands.SharedFeatureParams SharedFeatureParams { get; set; }
        protected int type { get; set; }
        protected ProfilePreviewGenerator PreviewGenerator { get; set; }
        public TableLayout masterLayout { get; set; }
        public Label typeLabel { get; }
        public Label diameterLabel { get; }
        public Label diameterHeadLabel { get; }
        public Label depthLabel { get; }
        public Label sinkAngleLabel { get; }
        public Label boreDepthLabel { get; }
        public Label throughAllLabel { get; }
        public DropDown typeDrop { get; set; }
        public NumericMaskedTextBox<double> diameterTB { get; }
        public NumericMaskedTextBox<double> diameterHeadTB { get; }
        public NumericMaskedTextBox<double> depthTB { get; }
        public NumericMaskedTextBox<double> sinkAngleTB { get; }
        public NumericMaskedTextBox<double> boreDepthTB { get; } 
        public CheckBox throughCheck { get; }
        public Button okButton { get; }
        public Button cancelButton { get; }
        
        private apePTPersistentSettings persistentSettings { get; set; }

        /// <summary>
        /// Keeps what the point pick and the preview use; the hole options are shown by the
        /// features dialog body, whose changes reach the preview through sharedFeatureParams.
        /// </summary>
        public ApeFeaturesCommandDialog_AddHole(apePTPersistentSettings settings, ProfilePreviewGenerator previewGenerator, DrillType drillType, SharedFeatureParams sharedFeatureParams, GetPoint gPoint, Profile3D profile, BrepFace pickedFace, Transform xForm)
        {
            persistentSettings = settings;
            PreviewGenerator = previewGenerator;
            DrillType = drillType;
            SharedFeatureParams = sharedFeatureParams;
            // This may be null: the row dialog passes null here and overrides SemiModalOperation,
            // so this value is read only by this class's own pick.
            this.gPoint = gPoint;
            Profile = profile;
            PickedFace = pickedFace;
            XForm = xForm;
            Title = Soltavex.Ape.UI.PromptMessages.profileTool_Popup_Title;
            // The body and the later pick get the same SharedFeatureParams instance, so values
            // edited in the body are the values the pick reads.
            Content = new EtoFeaturesCommandDialog(settings, new Soltavex.Ape.UI.ApeEtoCustomButton(Soltavex.Ape.UI.PromptMessages.OK), new Soltavex.Ape.UI.ApeEtoCustomButton(Soltavex.Ape.UI.PromptMessages.Cancel), sharedFeatureParams);
        }

        /*
         * 
         *      properties
         *      
         * 
         */
        public virtual DrillType DrillType
        {
            get; set;
        }

         /// <summary>
         /// Calling base.OnShown first lets the Shown event reach its handlers before the pick
         /// starts, so the pick begins only after the dialog appears.
         /// </summary>
         protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            SemiModalOperation();
        }

        protected virtual void SemiModalOperation()
        {
           if (CommandHelper.AddHolesUsingGetPoint(gPoint, Profile, PickedFace, DrillType, XForm, SharedFeatureParams, PreviewGenerator))
            {
                    Result = DialogResult.Ok;
            }
            
            // Close runs on both paths, so a cancelled or failed pick still ends the dialog, just
            // without setting Ok.
            Close();
        }
    }
}
