/*
 * Square toolbar button, ButtonSize on each side, centered in a horizontal StackLayout with
 * minimal padding. One constructor builds a plain Eto Button with an embedded option icon and sets
 * only EtoButton. The other builds an EtoDrawableIconButton from the given icon, hooks the click
 * handler to it and sets only drawableIcon, so the other property stays null.
 */
using Eto.Drawing;
using Eto.Forms;
using System;

namespace Soltavex.Ape.UI
{
    public class ApeEtoToolbarButton : ApeEtoCustomBase<bool>
    {
        public EtoDrawableIconButton drawableIcon { get; set; }
        public Button EtoButton { get; set; }

        public ApeEtoToolbarButton(string tooltip)
        {
            Button eToButton = new Button();
            eToButton.Image = UIGeneralAssemblyMethods.GetEmbeddedImageEto("etoIcons_Option.png");
            eToButton.BackgroundColor = EtoUIProperties.ButtonBackgroundColor;
            eToButton.ToolTip = tooltip;
            eToButton.Height = ButtonSize;
            eToButton.Width = ButtonSize;

            EtoButton = eToButton;

            StackLayout stack = new StackLayout();
            stack.HorizontalContentAlignment = HorizontalAlignment.Center;
            stack.Orientation = Orientation.Horizontal;
            stack.Items.Add(EtoButton);

            Padding = new Padding(MinPadding);
            Content = stack;
        }

        public ApeEtoToolbarButton(string tooltip, Icon icon, EventHandler handler)
        {
            // The local variable shares the property's name, so the property is reached through
            // this.
            EtoDrawableIconButton drawableIcon = new EtoDrawableIconButton(icon);
            drawableIcon.Width = ButtonSize;
            drawableIcon.Height = ButtonSize;

            drawableIcon.CornerRadius = 6;
            drawableIcon.ToolTip = tooltip;
            // The handler is attached here; the Button built by the first constructor gets none in
            // this class.
            drawableIcon.Click += handler;

            this.drawableIcon = drawableIcon;

            StackLayout stack = new StackLayout();
            stack.HorizontalContentAlignment = HorizontalAlignment.Center;
            stack.Orientation = Orientation.Horizontal;
            stack.Items.Add(this.drawableIcon);

            Padding = new Padding(MinPadding);
            Content = stack;
        }

    }
}
