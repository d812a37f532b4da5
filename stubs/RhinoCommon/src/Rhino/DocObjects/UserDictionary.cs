// Stand-in for RhinoCommon's Rhino.DocObjects.Custom.UserDictionary: user data that carries an
// ArchivableDictionary, copied with the object it is attached to.
using Rhino.Collections;

namespace Rhino.DocObjects.Custom
{
  public abstract partial class UserDictionary : UserData
  {
    ArchivableDictionary m_dictionary = new ArchivableDictionary();

    public ArchivableDictionary Dictionary => m_dictionary;
    public override bool ShouldWrite => m_dictionary.Count > 0;

    protected override void OnDuplicate(UserData source)
    {
      if (source is UserDictionary dictionary)
        m_dictionary = dictionary.m_dictionary.Clone();
    }
  }
}
