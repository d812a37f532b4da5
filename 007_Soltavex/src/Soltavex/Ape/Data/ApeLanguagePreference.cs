/*
 * Two interface languages; English is 0 and so is the default.
 */
namespace Soltavex.Ape.Data
{
    public enum ApeLanguagePreference
    {
        English,
        German
    }
}
