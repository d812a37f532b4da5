/*
 * Renders one tree-grid cell for a library entry. OnCreateCell makes an empty StackLayout whose
 * mouse-down writes a line to the Rhino command window. OnConfigureCell reads the LibraryEntry
 * stored in column 0 of the row's TreeGridItem and rebuilds that layout as a horizontal thumbnail
 * and name. Rows whose value is null keep whatever the layout already holds.
 */
using System;
using Eto.Drawing;
using Eto.Forms;
using static Soltavex.Ape.UI.UIStyles;
using Rhino;

namespace Soltavex.Ape.UI
{
   public class LibraryCustomCell : CustomCell
   {
      private string partName { get; set; }
      private Guid partGuid { get; set; }
      /// <summary>
      /// This is static, so every cell shares one height of 24, which is used for both the width
      /// and height of the thumbnail.
      /// </summary>
      private static int cellHeight { get; set; } = 24;


      public LibraryCustomCell()
      {
      }

      public LibraryCustomCell(string Name, Guid ID)
      {
         partName = Name;
         partGuid = ID;
      }

      protected override Control OnCreateCell(CellEventArgs args)
      {
         var layout = new StackLayout();

         layout.MouseDown += (object o, MouseEventArgs e) =>
         {
            RhinoApp.WriteLine("You clicked on a cell");
         };

         return layout;
      }

      protected override void OnConfigureCell(CellEventArgs args, Control control)
      {

         if (args.Item is TreeGridItem item)
         {
            // The explicit cast throws if column 0 holds something other than a LibraryEntry. A
            // null value passes the cast and is skipped by the check below.
            LibraryEntry myCustomItem = (LibraryEntry)item.GetValue(0);

            if (myCustomItem != null)
            {
               var parentLayout = control as StackLayout;
               // Half the bottom padding of BRICKS_PADDING, using integer division. For example, a
               // bottom padding of 10 gives 5 on every side.
               parentLayout.Padding = UIStyles.BRICKS_PADDING.Bottom / 2;

               var image = new ImageView
               {
                  Height = cellHeight,
                  Image = myCustomItem.Thumbnail,
                  Width = cellHeight
               };
               var labelName = new Label
               {
                  TextAlignment = TextAlignment.Left,
                  Text = myCustomItem.Name,

               };
               // Clearing first means that configuring the same control again replaces its image
               // and label instead of appending a second pair.
               parentLayout.Items.Clear();
               parentLayout.Items.Add(image);
               parentLayout.Items.Add(labelName);

               parentLayout.Orientation = Orientation.Horizontal;
            }
         }
         base.OnConfigureCell(args, control);
      }
      /// <summary>
      /// Builds a vertical table of the logo above the centred name. The logo height is 24 - 24/4 =
      /// 18, three quarters of the cell height.
      /// </summary>
      private static Control CreateLayout(string name)
      {

         var layout = new TableLayout
         {
            Padding = (UIStyles.BRICKS_PADDING.Bottom) / 2
         };

         var image = new ImageView
         {
            Image = CommonComponents.apeLogoModals.Image,
            Height = cellHeight - (cellHeight / 4)
         };

         var innerLayout = new Label
         {
            TextAlignment = TextAlignment.Center,
            Text = name,
         };


         layout.Rows.Add(image);
         layout.Rows.Add(innerLayout);
         return layout;
      }
   }
}
