/*
 * Lets a component report, through HasLicense, whether a license is present.
 */
using Grasshopper.Kernel;
using System.Windows.Forms;

namespace Soltavex.Ape.Grasshopper.Components
{
    public interface IProVersionComponent
    {
        bool HasLicense();
    }
}
