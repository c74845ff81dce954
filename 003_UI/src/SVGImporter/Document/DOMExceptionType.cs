/*
 * Kinds of DOM error used by the SVG document model; values start at zero, so IndexSizeErr is 0.
 */
namespace SVGImporter.Document { 

    public enum DOMExceptionType {
		IndexSizeErr,
		DomstringSizeErr,
		HierarchyRequestErr,
		WrongDocumentErr,
		InvalidCharacterErr,
		NoDataAllowedErr,
		NoModificationAllowedErr,
		NotFoundErr,
		NotSupportedErr,
		InuseAttributeErr,
		InvalidStateErr,
		SyntaxErr,
		InvalidModificationErr,
		NamespaceErr,
		InvalidAccessErr
	}
}
