/*
 * Wraps an Eto Expander whose header is the caller's control, and keeps its Expanded state and the
 * inherited bool Value in step in both directions. Binding to Value therefore opens or closes the
 * section.
 */
using Eto.Drawing;
using Eto.Forms;
using System.Diagnostics.CodeAnalysis;

namespace Soltavex.Ape.UI;
public class ApeEtoCustomExpander : ApeEtoCustomBase<bool>
{
    public Expander EtoExpander { get; set; }

    public ApeEtoCustomExpander(Control headerControl, bool isExpanded)
    {

        // Styles the Label controls under this panel, including a Label passed as the header, with
        // a transparent background, grey text and the expander font.
        Styles.Add<Label>(null, label => {
            label.BackgroundColor = Colors.Transparent;
            label.TextColor = Color.FromArgb(100, 100, 100, 255);
            label.Font = EtoUIProperties.ExpanderFont;
        });

        EtoExpander = new Expander {
            Header = headerControl,
        };
        EtoExpander.Header.Width = 1200;
        EtoExpander.Expanded = isExpanded;
        EtoExpander.ExpandedChanged += (o, _) => {
            if ( EtoExpander.Expanded ) { Value                                 = true; }
            else if ( !EtoExpander.Expanded ) { Value                           = false; }
        };
        // Value changes from code or bindings are pushed back into the expander; the name check
        // ignores other properties.
        PropertyChanged += (o, e) => {
            if ( e.PropertyName == "Value" )
            {
                if ( Value )
                {
                    EtoExpander.Expanded  = true;
                }
                else if ( !Value )
                {
                    EtoExpander.Expanded  = false;
                }
            }
        };
            
        Padding = new Padding(0, TopPadding, 0, 0);
        Content = EtoExpander;
    }
}
