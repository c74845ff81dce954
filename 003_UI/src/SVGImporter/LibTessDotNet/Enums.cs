/*
 * Tessellation options: how output contours are oriented, which kind of output is produced (fixed
 * at 0 to 2), and which winding rule decides what is inside.
 */
namespace SVGImporter.LibTessDotNet
{
    public enum ContourOrientation
    {
        Original,
        Clockwise,
        CounterClockwise,
    }

    public enum ElementType
    {
        Polygons = 0,
        ConnectedPolygons = 1,
        BoundaryContours = 2,
    }

    public enum WindingRule
    {
        EvenOdd,
        NonZero,
        Positive,
        Negative,
        AbsGeqTwo,
    }
}
