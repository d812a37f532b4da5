/*
 * Label for dialogs, with either fixed text or text bound one-way to a string property of another
 * object. Both constructors register the same style: transparent background, dark text, and a bold
 * or regular dialog font picked by the flag.
 */
using Eto.Drawing;
using Eto.Forms;
using System.Reflection;

namespace Soltavex.Ape.UI
{
    public class ApeEtoDialogLabel : ApeEtoCustomBase<string>
    {
        public ApeEtoDialogLabel(string text, bool bold, TextAlignment textAlignment)
        {
            Label dialogLabel = new Label();
            dialogLabel.Text = text;

            Padding = new Padding(8, 2, 8, 2);
            Styles.Add<Label>(null, label =>
            {
                label.BackgroundColor = Colors.Transparent;
                label.TextColor = Color.FromArgb(30, 30, 30, 255);

                if (bold)
                    label.Font = EtoUIProperties.EtoDialogBoldFont;
                else
                    label.Font = EtoUIProperties.EtoDialogRegularFont;

                // The caller picks the alignment here; the bound constructor always centers.
                label.TextAlignment = textAlignment;
            });

            Content = dialogLabel;
        }

        public ApeEtoDialogLabel(object sourceObject, PropertyInfo property, bool bold)
        {
            Label dialogLabel = new Label();
            // One-way: the label reads the property, and the property is never written from here.
            dialogLabel.Bind<string>("Text", sourceObject, property.Name, DualBindingMode.OneWay);

            Padding = new Padding(8, 2, 8, 2);
            Styles.Add<Label>(null, label =>
            {
                label.BackgroundColor = Colors.Transparent;
                label.TextColor = Color.FromArgb(30, 30, 30, 255);

                if (bold)
                    label.Font = EtoUIProperties.EtoDialogBoldFont;
                else
                    label.Font = EtoUIProperties.EtoDialogRegularFont;

                label.TextAlignment = TextAlignment.Center;
            });

            Content = dialogLabel;
        }

    }
}
