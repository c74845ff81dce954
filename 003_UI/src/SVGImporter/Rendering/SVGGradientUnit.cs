/*
 * Gradient coordinate system stored as a ushort: user space or bounding box.
 */
namespace SVGImporter.Rendering {
	public enum SVGGradientUnit : ushort
	{
		UserSpaceOnUse,
		ObjectBoundingBox
	}
}
