namespace SVGImporter {

	/// <summary>
	/// SVG rendering formats.
	/// </summary>
	public enum SVGAssetFormat {
		/// <summary>
		/// Opaque is 0, so an unset format means opaque fills only.
		/// </summary>
		Opaque,//only opaque fill paints
		Transparent,//includes transparency
		uGUI,//Canvas UI format
	}
}
