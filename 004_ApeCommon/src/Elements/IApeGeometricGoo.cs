/*
 * Contract exposing one settable RunRestricted flag.
 */
namespace ApeCommon.Elements
{
	public interface IApeGeometricGoo
	{
		bool RunRestricted { get; set; }
	}
}
