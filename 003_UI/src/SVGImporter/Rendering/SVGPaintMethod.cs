/*
 * Paint methods: solid or gradient fills, path drawing, or NoDraw.
 */
namespace SVGImporter.Rendering { 
	
	public enum SVGPaintMethod {
		SolidGradientFill,
		LinearGradientFill,
		RadialGradientFill,
		ConicalGradientFill,
		PathDraw,
		NoDraw
	}
}
