/*
 * Four registration states, visible only inside this assembly, numbered 0–3.
 */
namespace Soltavex.Ape.Data
{
    enum ApeRegistrationState
    {
        UnregisteredDaysLeft,
        UnregisteredRemindRegister,
        UnregisteredNoDaysLeft,
        Registered,
    }
}
