// Stand-in for the "SVG Importer" plug-in's small types that the repo's fragment interfaces name.
namespace SVGImporter
{
    /// <summary>A mesh modifier attached to an SVG renderer.</summary>
    public interface ISVGModify
    {
    }

    /// <summary>An outline of an SVG shape.</summary>
    public struct SVGPath
    {
    }
}

namespace SVGImporter.Rendering
{
    /// <summary>The stack of transforms applied while drawing.</summary>
    public class SVGTransformList
    {
    }
}

namespace SVGImporter.LibTessDotNet
{
    /// <summary>A tessellator vertex position.</summary>
    public struct Vec3
    {
    }
}
