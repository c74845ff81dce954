namespace SVGImporter.Utils {

	/// <summary>
	/// CSS selector kind.
	/// </summary>
	public enum CSSSelector
	{
		/// <summary>
		/// None is 0, so an unset selector kind matches no element, id or class.
		/// </summary>
		None,
		Element,
		Id,
		Class
	}
}
