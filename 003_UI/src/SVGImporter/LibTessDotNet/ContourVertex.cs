/*
 * Contour vertex that holds a position and caller data, plus a combine callback type that takes
 * weights.
 */
namespace SVGImporter.LibTessDotNet
{
    public delegate object CombineCallback(Vec3 position, object[] data, float[] weights);

    public struct ContourVertex
    {
        public Vec3 Position;
        public object Data;
    }
}
