/*
 * Fill rule choice, NonZero or EvenOdd, with NonZero as 0.
 */
namespace SVGImporter.Rendering {

	public enum SVGFillRule {
		NonZero,
		EvenOdd
	}
}
