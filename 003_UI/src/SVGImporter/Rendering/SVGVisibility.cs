namespace SVGImporter.Rendering { 

	/// <summary>
	/// Enumeration class SVGVisibility :
	/// </summary>
	public enum SVGVisibility
	{
		/// <summary>
		/// Visible is 0, so an unset field reads as visible.
		/// </summary>
		Visible,
		Hidden,
		Collapse
	}
}
