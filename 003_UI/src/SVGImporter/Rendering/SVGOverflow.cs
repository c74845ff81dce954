/*
 * Overflow modes, named in lowercase like CSS keywords: visible, hidden, scroll and auto.
 */
namespace SVGImporter.Rendering {
	public enum SVGOverflow {
		visible,
		hidden,
		scroll,
		auto
	}
}
