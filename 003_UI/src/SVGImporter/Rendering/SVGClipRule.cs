/*
 * The two clip rule values, nonzero and evenodd, named in lowercase.
 */
using UnityEngine;
using SVGImporter.Document;
using SVGImporter.Utils;

namespace SVGImporter.Rendering { 
	public enum SVGClipRule
	{
		nonzero,
		evenodd
	}
}
