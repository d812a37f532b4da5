/*
 * Read-only data for OnScaleChange: the instance's definition index and block id, and whether its
 * scale is now wrong.
 */
using System;

namespace ApeCommon.Data
{
	public class ApeDocObjectScaleChangeEventArgs
	{
		public int DefinitionIndex { get; private set; }
		public Guid BlockId { get; private set; }
		public bool WrongScale { get; private set; }

		public ApeDocObjectScaleChangeEventArgs(int defIndex, Guid blockID, bool wrongScale)
		{
			DefinitionIndex = defIndex;
			BlockId = blockID;
			WrongScale = wrongScale;
		}
	}
}
