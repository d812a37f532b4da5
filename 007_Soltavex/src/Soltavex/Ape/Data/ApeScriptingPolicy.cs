/*
 * Two scripting policies; AlwaysAsk is 0 and so is the default.
 */
namespace Soltavex.Ape.Data
{
    public enum ApeScriptingPolicy
    {
        AlwaysAsk,
        NeverAllow
    }
}
