/*
 * Carries a user's name, contact details, organisation and id as a value type. ActivateUserPlugin
 * sends each of these fields to the license server.
 */
namespace Soltavex.Ape.CommonUtils
{
    public struct UserInfo
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }

        public string Email { get; set; }
        public string Organisation { get; set; }
        public string Address { get; set; }
        public string Country { get; set; }
        public string Industry { get; set; }

        public string UserId { get; set; }
    }
}
