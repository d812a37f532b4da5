/*
 * Contract for a component that runs an authentication check and reports success as a bool.
 */
namespace Soltavex.Ape.Core.Elements.Hopper.Authentication
{
    public interface IAuthenticatorComponent
    {
        bool Authenticate();
    }
}
