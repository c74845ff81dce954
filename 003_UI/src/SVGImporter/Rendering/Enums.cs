/*
 * Fill blend modes (fixed at 0 to 3), fill sources and gradient shapes.
 */
using UnityEngine;

namespace SVGImporter.Rendering {
	public enum FILL_BLEND{
		OPAQUE =0,
		ALPHA_BLENDED=1,
		ADDITIVE=2,
		MULTIPLY=3
	}
	
	public enum FILL_TYPE{
		SOLID,
		GRADIENT,
		TEXTURE
	}

	public enum GRADIENT_TYPE {
		LINEAR,
		RADIAL,
		CONICAL
	}
}
