/*
 * Drawable contract with a BeforeRender step that takes an SVGTransformList, and a Render step.
 */
using UnityEngine;

namespace SVGImporter.Rendering {

	public interface ISVGDrawable {
		void BeforeRender(SVGTransformList transformList);
		void Render();
	}
}
