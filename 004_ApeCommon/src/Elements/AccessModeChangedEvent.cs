/*
 * Event arguments that copy an element's Id at construction, so handlers receive only that
 * identifier.
 */
using System;

namespace ApeCommon.Elements
{
    public class AccessModeChangedEvent : EventArgs
    {
        public Guid ElementId { get; set; }

        public AccessModeChangedEvent(ElementBase elementBase)
        {
            ElementId = elementBase.Id;
        }
    }
}
