/*
 * Event data carrying the Id of the element whose free-access expiry changed.
 */
using System;

namespace ApeCommon.Elements; 

public class ExpiryDateChangedEvent
{
	public Guid ElementId { get; set; }
	
	public ExpiryDateChangedEvent(ElementBase elementBase)
	{
		ElementId = elementBase.Id;
	}
}
