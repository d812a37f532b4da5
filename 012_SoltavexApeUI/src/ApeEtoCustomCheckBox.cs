using Eto.Drawing;
using Eto.Forms;

namespace Soltavex.Ape.UI
{
    /// <summary>
    /// Wraps an Eto CheckBox so its checked state is exposed as Value; callers listen to
    /// PropertyChanged on Value rather than to the inner control.
    /// </summary>
    public class ApeEtoCustomCheckBox : ApeEtoCustomBase<bool>
    {
        public ApeEtoCustomCheckBox(bool isChecked)
        {
            CheckBox newCheck = new CheckBox();

            newCheck.Checked = isChecked;
            // Value is set first, as the binding starts by writing Value into the box.
            Value = isChecked;
            newCheck.Bind<bool>("Checked", this, "Value", DualBindingMode.TwoWay);

            // Value is written from the event as well as through the binding, so a click always
            // ends with Value matching the box.
            newCheck.CheckedChanged += (o, e) =>
            {
                // For some reason when clicking on the checkbox the value is false or true so these coditional statements need to be here.
                // Its a documented issue: https://github.com/picoe/Eto/issues/394
                if (newCheck.Checked == true)
                {
                    Value = true;
                }
                else if (newCheck.Checked == false)
                {
                    Value = false;
                }
            };


            Padding = new Padding(HorizontalPadding, TopPadding, 0, MinPadding);
            Content = newCheck;
        }
    }
}
