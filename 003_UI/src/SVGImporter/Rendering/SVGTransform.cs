namespace SVGImporter.Rendering { 
}
