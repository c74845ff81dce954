namespace SVGImporter.Utils { 
	
	/// <summary>
	/// Stroke line join.
	/// </summary>
	public enum StrokeLineJoin {
		/// <summary>
		/// There is no Unknown member, so miter is 0 and the default.
		/// </summary>
		miter,
		miterClip,
		round,
		bevel
	}
}
