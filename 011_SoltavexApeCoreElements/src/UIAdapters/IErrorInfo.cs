/*
 * Contract for an object that carries a settable error message.
 */
namespace Soltavex.Ape.Core.Elements.UIAdapters
{
    public interface IErrorInfo
    {
        string ErrorMessage { get; set; }
    }
}
