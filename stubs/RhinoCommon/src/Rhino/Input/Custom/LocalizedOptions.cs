// Stand-in for RhinoCommon's OptionToggle constructor that takes localized value names (the English names are
// what the command line shows and accepts).
using Rhino.UI;

namespace Rhino.Input.Custom
{
  public partial class OptionToggle
  {
    public OptionToggle(bool initialValue, LocalizeStringPair offValue, LocalizeStringPair onValue) : this(initialValue, offValue.English, onValue.English) { }
  }
}
