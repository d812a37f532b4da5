/*
 * Eto panel that offers colour choice as a drop-down of swatch images. The entries are six fixed
 * colours, then the input colour, then an entry that opens a ColorDialog; each colour confirmed in
 * that dialog is appended after it. SelectedColor follows the selection by mapping the item index
 * back onto the default list or the added list.
 */
using Eto.Forms;
using System.Collections.Generic;
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Eto.Drawing;
using Rhino;
using Color = System.Drawing.Color;
using Graphics = System.Drawing.Graphics;
using SolidBrush = System.Drawing.SolidBrush;
using Image = Eto.Drawing.Image;
using Bitmap = Eto.Drawing.Bitmap;
using ImageFormat = System.Drawing.Imaging.ImageFormat;

namespace Soltavex.Ape.UI.Widgets
{
    public class ColorDropDown : Panel
    {
        private ListItemCollection items { get; set; } = new ListItemCollection();



        public Color SelectedColor { get; set; }

        public ColorDialog PopupDialog { get; set; }

        /// <summary>
        /// Side length, in pixels, of every swatch image.
        /// </summary>
        private static int bitmapSize { get; } = 32;

        public ColorDropDown(Color inputColor)
        {
            PopupDialog = new ColorDialog();
            PopupDialog.Color = Eto.Drawing.Color.FromRgb(inputColor.ToArgb());

            DropDown dropDown = new DropDown();
            List<Color> defaultColors = new List<Color>() { Color.Red, Color.Green, Color.Blue, Color.Orange, Color.Yellow, Color.Violet };
            // The input colour goes last among the defaults, at index defaultColors.Count − 1, and
            // that index is selected at start.
            defaultColors.Add(inputColor);
            SelectedColor = inputColor;
            List<Color> addedColors = new List<Color>();

            for (int i = 0; i < defaultColors.Count; i++)
            {
                CustomDropdownOption option = GetDropDownImageOption(defaultColors[i], defaultColors[i].Name);
                items.Add(option);

            }

            // The dialog entry sits at index defaultColors.Count, which is 7; colours added later
            // start at index 8.
            items.Add(new CustomDropdownOption(true));

            dropDown.DataStore = items;
            dropDown.SelectedIndex = defaultColors.Count - 1;

            dropDown.ItemTextBinding = Binding.Property((CustomDropdownOption item) => item.DropText);
            dropDown.ItemImageBinding = Binding.Property((CustomDropdownOption item) => item.DropImage);

            // Any change to the item list selects the last item, so a colour just added from the
            // dialog becomes the selection and runs the handler below again.
            dropDown.Items.CollectionChanged += (o, e) =>
            {
                dropDown.SelectedIndex = dropDown.Items.Count - 1;
            };

            dropDown.SelectedIndexChanged += (o, e) =>
            {
                RhinoApp.WriteLine("hello");
                if (dropDown.SelectedIndex >= 0 && dropDown.SelectedIndex < defaultColors.Count)
                {
                    SelectedColor = defaultColors[dropDown.SelectedIndex];
                }
                else if (dropDown.SelectedIndex > defaultColors.Count && dropDown.SelectedIndex - defaultColors.Count - 1 < addedColors.Count)
                {
                    // An index past the dialog entry maps to addedColors by subtracting
                    // defaultColors.Count + 1; for example, index 9 gives addedColors[1].
                    SelectedColor = addedColors[dropDown.SelectedIndex - defaultColors.Count - 1];
                }
                // Choosing the dialog entry leaves SelectedColor unchanged unless the dialog
                // returns Ok; on cancel, nothing is added.
                if (dropDown.SelectedIndex == defaultColors.Count)
                {
                    var result = PopupDialog.ShowDialog(this);
                    if (result == DialogResult.Ok)
                    {
                        // Eto colour channels are floats from 0 to 1; they are scaled to 0–255 and
                        // truncated to int for System.Drawing.
                        SelectedColor = Color.FromArgb((int)(PopupDialog.Color.A * 255f), (int)(PopupDialog.Color.R * 255f), (int)(PopupDialog.Color.G * 255f), (int)(PopupDialog.Color.B * 255f));
                        dropDown.SuspendLayout();
                        addedColors.Add(SelectedColor);
                        dropDown.Items.Add(new CustomDropdownOption(GetEtoSolidColorImage(SelectedColor), SelectedColor.Name));
                        dropDown.ResumeLayout();
                    }
                    else
                    {
                        return;
                    }
                }

            };



            Padding = new Padding(EtoUIProperties.RowCellHorizontalPadding, EtoUIProperties.MinPadding, 0, EtoUIProperties.MinPadding);
            Content = dropDown;
        }

        public CustomDropdownOption GetDropDownImageOption(Color imageColor, string optionText)
        {
            return new CustomDropdownOption(GetEtoSolidColorImage(imageColor), optionText);
        }

        /// <summary>
        /// Fills a square System.Drawing bitmap with the colour, then saves it as PNG into a memory
        /// stream and loads that stream as an Eto bitmap, which bridges the two libraries' image
        /// types.
        /// </summary>
        public static Image GetEtoSolidColorImage(Color imageColor)
        {
            System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(bitmapSize, bitmapSize);
            Image etoImage;
            using (Graphics g = Graphics.FromImage(bitmap))
            {
                SolidBrush brush = new SolidBrush(imageColor);
                g.Clear(imageColor);
            }

            using (MemoryStream memory = new MemoryStream())
            {
                bitmap.Save(memory, ImageFormat.Png);
                etoImage = new Bitmap(memory);
            }

            return etoImage;
        }
    }
}
