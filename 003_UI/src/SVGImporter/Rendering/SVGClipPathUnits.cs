/*
 * Coordinate system for clip paths: user space or the object's bounding box.
 */
namespace SVGImporter.Rendering { 

	public enum SVGClipPathUnits {
		UserSpaceOnUse,
		ObjectBoundingBox
	}
}
