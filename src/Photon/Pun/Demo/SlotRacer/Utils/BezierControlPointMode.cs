/*
 * Three control-point modes, valued 0, 1 and 2 in declaration order.
 */
namespace Photon.Pun.Demo.SlotRacer.Utils
{
	public enum BezierControlPointMode
	{
		Free,
		Aligned,
		Mirrored
	}
}
