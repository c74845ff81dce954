namespace SVGImporter.Document { 

	/// <summary>
	/// Exceptions according to SVG 1.1 DOM
	/// </summary>
	public enum SVGExceptionType {
		/// <summary>
		/// The order gives WrongType 0, InvalidValue 1 and MatrixNotInvertable 2.
		/// </summary>
		WrongType,
		InvalidValue,
		MatrixNotInvertable
	}
}
