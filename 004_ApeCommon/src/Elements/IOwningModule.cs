/*
 * Two small contracts: verifying an ElementBase and resetting an element.
 */
namespace ApeCommon.Elements
{
    public interface IElementVerifier
    {
        bool Verify(ElementBase element);
    }

    public interface IResetable
    {
        void ResetElement();
    }
}
