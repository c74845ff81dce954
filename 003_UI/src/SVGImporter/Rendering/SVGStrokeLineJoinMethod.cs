/*
 * Stroke join shapes, with Unknown as 0 ahead of the four join styles.
 */
using UnityEngine;

namespace SVGImporter.Rendering { 
	public enum SVGStrokeLineJoinMethod {
		Unknown,
		Miter,
		MiterClip,
		Round,
		Bevel
	}
}
