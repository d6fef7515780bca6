/*
 * Contract for objects that report a count of grid cells.
 */
namespace ellerix
{
	interface IMass
	{
		// マス目の数
		int GetMass();
	}
}
