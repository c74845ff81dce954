// Stand-in for the "SVG Importer" plug-in's SVGAtlas: the shared gradient material.
using UnityEngine;

namespace SVGImporter
{
    /// <summary>The plug-in's shared atlas; made on first use, dropped by <see cref="ClearAll"/>.</summary>
    public class SVGAtlas
    {
        static SVGAtlas s_Instance;

        public Material opaqueGradient = new Material((Material)null) { name = "SVG Opaque Gradient" };

        public static SVGAtlas Instance
        {
            get
            {
                if (s_Instance == null)
                {
                    s_Instance = new SVGAtlas();
                }
                return s_Instance;
            }
        }

        public static void ClearAll()
        {
            s_Instance = null;
        }
    }
}
