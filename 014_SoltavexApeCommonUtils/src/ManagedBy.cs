/*
 * Names the three parties something can be managed by; the default value is UNKNOWN.
 */
namespace Soltavex.Ape.CommonUtils
{
    public enum ManagedBy
    {
        UNKNOWN,
        CLOUD_ZOO,
        SOLTAVEX_SERVER
    }
}
