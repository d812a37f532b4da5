/*
 * Eto dialog that stays open while holes are placed by point picking. Once shown, it hands its
 * stored profile, face, transform, drill type and shared parameters to
 * CommandHelper.AddHolesUsingGetPoint. It sets Ok if that reports success and closes either way.
 * The embedded features panel shares the same parameter object, so edits made in the dialog reach
 * the placement while it runs.
 */
using System.Linq;
using Eto.Drawing;
using Eto.Forms;
using Profile = Profiles.Core.Profile;
using Soltavex.Ape.UI;
using System.Runtime.InteropServices;
using Rhino.Input.Custom;
using Rhino;
using Rhino.Geometry;
using System;
using AdaptiveProfiles.Commands;

namespace AdaptiveProfiles.UI
{
    [Guid("7C6D3C1A-4745-4E78-964A-F10B9BBC834D")]
    public class EtoFeaturesCommandPanel : Dialog<DialogResult>
    {

        public virtual DrillType DrillType { get; set; }

        protected ApeEtoCustomButton buttonOK { get; } = new ApeEtoCustomButton(PromptMessages.OK);
        protected ApeEtoCustomButton buttonCancel { get; } = new ApeEtoCustomButton(PromptMessages.Cancel);
        private apePTPersistentSettings persistentSettings { get; set; }
        private GetPoint gPoint { get; set; }
        protected Profile.Profile3D Profile { get; set; }
        protected BrepFace PickedFace { get; set; }
        protected Transform XForm { get; set; }
        protected ProfilePreviewGenerator PreviewGenerator { get; set; }

        protected SharedFeatureParams SharedFeatureParams { get; set; }

        public EtoFeaturesCommandPanel(apePTPersistentSettings settings, ProfilePreviewGenerator previewGenerator, DrillType drillType, SharedFeatureParams sharedFeatureParams, GetPoint gPoint, Profile.Profile3D profile, BrepFace pickedface, Transform xForm)
        {

            this.gPoint = gPoint;
            PickedFace = pickedface;
            XForm = xForm;
            DrillType = drillType;
            Profile = profile;
            SharedFeatureParams = sharedFeatureParams;
            PreviewGenerator = previewGenerator;

            Title = PromptMessages.profileTool_Popup_Title;
            Width = 320;
            Height = 320;
            Resizable = true;
            Padding = new Padding(16);
            BackgroundColor = Colors.White;
            persistentSettings = settings;

            // OK sets the result before closing; Cancel closes with the result left unset. Both
            // react to MouseDown on the button's first child.
            buttonOK.Children.ToList()[0].MouseDown += (o, e) =>
            {
                Result = DialogResult.Ok;
                Close();
            };

            buttonCancel.Children.ToList()[0].MouseDown += (o, e) =>
            {
                Close();
            };

            Content = new EtoFeaturesCommandDialog(persistentSettings, buttonOK, buttonCancel, SharedFeatureParams);

            #region Events

            Closed += (o, e) =>
            {
                // "!" in a Rhino macro cancels the active command, so closing the dialog also ends
                // a pending point pick.
                RhinoApp.RunScript("!", false);
            };

            #endregion

            this.gPoint = gPoint;
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            // Picking starts only after the base handler has shown the dialog.
            SemiModalOperation();
        }

        /// <summary>
        /// Virtual so a derived dialog can replace the picking step.
        /// </summary>
        protected virtual void SemiModalOperation()
        {
            if (CommandHelper.AddHolesUsingGetPoint(gPoint, Profile, PickedFace, DrillType, XForm, SharedFeatureParams, PreviewGenerator))
                Result = DialogResult.Ok;

            Close();
        }
    }
}
