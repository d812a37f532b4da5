/*
 * Wraps a single Button with a fixed text and 24-pixel height for dialogs; the style registered
 * below colors it and sets its font, along with any other Button in this container.
 */
using Eto.Drawing;
using Eto.Forms;

namespace Soltavex.Ape.UI
{
    public class ApeEtoDialogButton : ApeEtoCustomBase<bool>
    {
        public ApeEtoDialogButton(string buttonText)
        {
            Button newButton = new Button();
            newButton.Text = buttonText;
            newButton.Height = 24;
            

            Padding = new Padding(8, 2, 8, 2);
            Styles.Add<Button>(null, button =>
            {
                button.BackgroundColor = Color.FromArgb(236, 238, 242, 255);
                button.TextColor = Color.FromArgb(40, 40, 40, 255);
                button.Font = EtoUIProperties.EtoDialogRegularFont;
            });

            Content = newButton;
        }
    }
}
