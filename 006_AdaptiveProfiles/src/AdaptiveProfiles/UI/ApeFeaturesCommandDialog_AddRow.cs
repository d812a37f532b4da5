/*
 * Adds the row version of the feature dialog and a small debounce timer.
 * ApeFeaturesCommandDialog_AddRow reuses the base constructor with a null point getter and takes a
 * curve getter instead. It replaces the pick that runs when the dialog is shown with
 * CommandHelper.GetDrillRowCurve, and keeps the base pattern of setting Ok only on success and
 * then closing. TypeAssistant restarts a one-shot countdown on every TextChanged call and raises
 * Idled once the calls stop for WaitingMilliSeconds.
 */
using System;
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
    [Guid("000C5394-CF52-482A-99B1-60551E43D16B")]
    public class ApeFeaturesCommandDialog_AddRow : ApeFeaturesCommandDialog_AddHole
    {
        protected  bool includeStart { get; }
        protected  bool includeEnd { get; }
        protected  double rowSpacing { get; }

        public  NumericMaskedTextBox<double> rowSpacingTB { get; }
        public  CheckBox includeStartCheck { get; }
        public  CheckBox includeEndCheck { get; }
        public  Label rowSpacingLabel { get; }
        public  Label includeStartLabel { get; }
        public  Label includeEndLabel { get; }

        /// <summary>
        /// This is separate from the base class's private property of the same name, which this
        /// class cannot see; both are set to the same settings object.
        /// </summary>
        private apePTPersistentSettings persistentSettings { get; set; }

        private  Rhino.Input.Custom.GetObject GetObject { get; set; }
        private TypeAssistant RowSpacingTypeAssistant { get; set; }

        /// <summary>
        /// As the hole dialog, with the row curve picked through getObject; the row's spacing and
        /// ends come from sharedFeatureParams.
        /// </summary>
        public ApeFeaturesCommandDialog_AddRow(apePTPersistentSettings settings, ProfilePreviewGenerator previewGenerator, DrillType drillType, SharedFeatureParams sharedFeatureParams, Rhino.Input.Custom.GetObject getObject, Profile3D profile, BrepFace pickedFace, Transform xForm)
            : base(settings, previewGenerator, drillType, sharedFeatureParams, null, profile, pickedFace, xForm)
        {
            persistentSettings = settings;
            GetObject = getObject;
            Title = Soltavex.Ape.UI.PromptMessages.profileTool_Popup_TitleRow;
        }

        protected override void SemiModalOperation()
        {
            if (CommandHelper.GetDrillRowCurve(GetObject, Profile, PickedFace, XForm, SharedFeatureParams, PreviewGenerator))
            {
                Result = DialogResult.Ok;
            }

            Close();
        }
    }
    public class TypeAssistant
    {
        /// <summary>
        /// It is built with only a callback, so it does not fire until TextChanged first arms it.
        /// </summary>
        private System.Threading.Timer waitingTimer;

        /// <summary>
        /// It starts with an empty delegate, so Idled can be raised with no subscribers and no null
        /// check. Handlers run on a thread-pool thread, so code in them that touches Eto controls
        /// must marshal to the UI thread.
        /// </summary>
        public event EventHandler Idled = delegate { };

        public int WaitingMilliSeconds { get; set; }

        public TypeAssistant(int waitingMilliSeconds = 1000)
        {
            WaitingMilliSeconds = waitingMilliSeconds;
            waitingTimer = new System.Threading.Timer(p =>
            {
                Idled(this, EventArgs.Empty);
            });
        }

        public void TextChanged()
        {
            // Each call resets the due time and sets the period to Infinite, so the timer fires
            // once per burst: with 1000 ms, calls at 0, 400 and 900 ms raise Idled once, at about
            // 1900 ms.
            waitingTimer.Change(WaitingMilliSeconds, System.Threading.Timeout.Infinite);
        }
    }
}
