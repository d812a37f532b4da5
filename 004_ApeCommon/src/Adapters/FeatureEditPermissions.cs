/*
 * Grants editing unconditionally: EditAllowed and Unauthorized both always read true, assignments
 * through IEditPermissions are discarded, and GetErrorMessages returns a new empty list on each
 * call.
 */
using System.Collections.Generic;
using ApeCommon.Permission;

namespace ApeCommon.Adapters 
{ 
    public class FeatureEditPermissions : IEditPermissions
    {
        public bool EditAllowed
        {
            get => true;
        }
        public bool Unauthorized
        {
            get => true;
        }
        bool IEditPermissions.EditAllowed { get => EditAllowed; set { } }
        bool IEditPermissions.Unauthorized { get => Unauthorized; set { } }

        public List<string> GetErrorMessages()
        {
            return new List<string>();
        }
    }
}
