/*
 * Stroke cap shapes, with Unknown as 0 before Butt, Round and Square.
 */
using UnityEngine;

namespace SVGImporter.Rendering { 
	public enum SVGStrokeLineCapMethod {
		Unknown,
		Butt,
		Round,
		Square
	}
}
