/*
 * SVG element kinds; Rect is fixed at 0, so each later name counts up from it.
 */
using UnityEngine;

namespace SVGImporter.Document {
	public enum SVGNodeName
	{

		Rect = 0,
		Line,
		Circle,
		Ellipse,
		PolyLine,	
		Polygon,
		Path,
		SVG,
		G,
		LinearGradient,
		RadialGradient,
		ConicalGradient,
		Defs,
		Title,
		Desc,
		Stop,
		Symbol,
		ClipPath,
		Mask,
		Image,
		Use,
		Style
	}
}
