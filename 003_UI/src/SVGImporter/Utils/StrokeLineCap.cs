using UnityEngine;

namespace SVGImporter.Utils { 
	
	/// <summary>
	/// Stroke line cap.
	/// </summary>
	public enum StrokeLineCap {
		/// <summary>
		/// There is no Unknown member, so butt is 0 and the default.
		/// </summary>
		butt,
		round,
		square
	}
}
