/*
 * Path closing choice: ALWAYS, NEVER or AUTO, valued 0 to 2.
 */
namespace SVGImporter.Utils {
	public enum ClosePathRule {
		ALWAYS,
		NEVER,
		AUTO
	}	
}
