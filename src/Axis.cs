/*
 * Defines an enumeration naming the three coordinate axes, X, Y and Z.
 */
namespace BraleLor
{
	public enum Axis { X, Y, Z };
}
