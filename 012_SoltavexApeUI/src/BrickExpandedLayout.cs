/*
 * Supplies a Panel whose Content starts as an empty TableLayout, so derived layouts can fetch that
 * table from Content and add their rows to it.
 */
using Eto.Drawing;
using Eto.Forms;
using Soltavex.Ape.Core;
using static Soltavex.Ape.UI.UIGeneralAssemblyMethods;
using static Soltavex.Ape.UI.UIStyles;

namespace Soltavex.Ape.UI
{
   public class BrickExpandedLayout : Panel
   {
      public BrickExpandedLayout(EtoPolylineBrick brick)
      {
         var parent = new TableLayout();


         Content = parent;
      }
   }
}
