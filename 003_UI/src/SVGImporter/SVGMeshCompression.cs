namespace SVGImporter {

	/// <summary>
	/// SVG mesh compression levels.
	/// </summary>
	public enum SVGMeshCompression {
		/// <summary>
		/// Levels rise in value from Off at 0 to High at 3.
		/// </summary>
		Off,
		Low,
		Medium,
		High,
	}
}
