/*
 * Gradient spread modes stored as a ushort; Unknown is 0 and comes before Pad.
 */
namespace SVGImporter.Rendering {
	public enum SVGSpreadMethod : ushort {
		Unknown,
		Pad,
		Reflect,
		Repeat
	};
}
