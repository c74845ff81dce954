/*
 * The two banner placements, bottom center and top center.
 */
namespace MATSDK
{
	public enum MATBannerPosition
	{
		BOTTOM_CENTER,
		TOP_CENTER
	}
}
