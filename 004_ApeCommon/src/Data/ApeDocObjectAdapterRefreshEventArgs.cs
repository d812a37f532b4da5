/*
 * Event data for AdapterRefresh, naming the refreshed ApeDocObject.
 */
using System;

namespace ApeCommon.Data
{
	public class ApeDocObjectAdapterRefreshEventArgs : EventArgs
	{
		public ApeDocObject DocObject { get; set; }
	}
}
