/*
 * Option enums for the Clipper polygon library: the boolean clip operation, fill rules, subject or
 * clip role, and offset join and end styles. Direction and EdgeSide are internal, so they cannot
 * be used outside this assembly.
 */
namespace SVGImporter.ClipperLib
{
    public enum ClipType { ctIntersection, ctUnion, ctDifference, ctXor };
    internal enum Direction { dRightToLeft, dLeftToRight };
    public enum EndType { etClosedPolygon, etClosedLine, etOpenButt, etOpenSquare, etOpenRound };
    internal enum EdgeSide { esLeft, esRight };
    public enum JoinType { jtSquare, jtRound, jtMiter };
    public enum PolyFillType { pftEvenOdd, pftNonZero, pftPositive, pftNegative };
    public enum PolyType { ptSubject, ptClip };
}
