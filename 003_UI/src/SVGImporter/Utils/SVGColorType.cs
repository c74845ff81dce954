namespace SVGImporter.Utils {

	/// <summary>
	/// Format of the Paint object cpor type.
	/// </summary>
	public enum SVGColorType : ushort {
		/// <summary>
		/// The ushort base keeps this at two bytes. Unknown is 0 and the default.
		/// </summary>
		Unknown,
		RGB,
		Current,
		None
	}
}
