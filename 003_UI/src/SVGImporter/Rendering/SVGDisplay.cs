/*
 * Values of the CSS display property; None comes last, so it has the highest value.
 */
namespace SVGImporter.Rendering { 
	/// <summary>
	/// Enumeration class SVGDisplay :
	/// </summary>
	public enum SVGDisplay
	{
		Inline,
		Block,
		Flex,
		InlineBlock,
		InlineFlex,
		InlineTable,
		ListItem,
		RunIn,
		Table,
		TableCaption,
		TableColumnGroup,
		TableHeaderGroup,
		TableFooterGroup,
		TableRowGroup,
		TableCell,
		TableColumn,
		TableRow,
		None
	}
}
