/*
 * An empty EventArgs subclass, so a handler receives no data beyond the sender.
 */
using System;

namespace Soltavex.Ape.Core.Elements.Hopper.Events
{
    public class GHElementStateChangedEvent : EventArgs
    {

    }
}
