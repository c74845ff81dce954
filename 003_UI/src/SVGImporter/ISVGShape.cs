/*
 * Exposes a shape as an array of SVGPath.
 */
using UnityEngine;

namespace SVGImporter {
	public interface ISVGShape {
		SVGPath[] shape{ get; }

	}
}
