/*
 * Contract for an SVG renderer: it exposes its MeshFilter and MeshRenderer, a modifier list with
 * add and remove, and the frame it last changed.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace SVGImporter {

	public interface ISVGRenderer {
		Action<Mesh,bool> OnPrepareForRendering { get; set; }

		void UpdateRenderer();

		MeshFilter meshFilter{ get; }

		MeshRenderer meshRenderer{ get; }

		int lastFrameChanged { get; }

		void AddModifier( ISVGModify modifier);

		void RemoveModifier( ISVGModify modifier );

		List<ISVGModify> modifiers { get; }
	}
}
