/*
 * Contract for edit permission flags plus a list of error messages.
 */
using System.Collections.Generic;

namespace ApeCommon.Permission
{
    public interface IEditPermissions
    {
        bool EditAllowed { get; set; }
        bool Unauthorized { get; set; }
        List<string> GetErrorMessages();
    }
}
