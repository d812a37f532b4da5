/*
 * Wraps one Guid that identifies user data; it is set in the constructor and can't be changed
 * afterwards.
 */
using System;

namespace Soltavex.Ape.DynamicEdit
{
    public class ApeDynamicEditGeometryReplacedEventArgs
    {
        public Guid UserDataID { get; private set; }



        public ApeDynamicEditGeometryReplacedEventArgs(Guid userDataId) => UserDataID = userDataId;
    }
}
