/*
 * Drop-down entry holding the swatch image and text that ColorDropDown binds to, with DropKey set
 * to the same text.
 */
using Eto.Drawing;
using Eto.Forms;

namespace Soltavex.Ape.UI.Widgets
{
    public class CustomDropdownOption : ImageListItem
    {
        public Image DropImage { get; set; }
        public string DropText { get; set; }

        public string DropKey { get; set; }

        public CustomDropdownOption(Image dropImage, string dropText)
        {
            DropImage = dropImage;
            DropText = dropText;
            DropKey = dropText;
        }


        /// <summary>
        /// Builds the dialog entry: a transparent swatch labelled with the shared prompt text for
        /// picking another colour.
        /// </summary>
        public CustomDropdownOption(bool ColorDialog)
        {
            DropImage = ColorDropDown.GetEtoSolidColorImage(System.Drawing.Color.Transparent);
            DropText = PromptMessages.profileTool_General_ColorOther;
            DropKey = PromptMessages.profileTool_General_ColorOther;
        }
    }
}
