// Stand-in for the "SVG Importer" plug-in's SVGAsset and its gradient type: holds the asset's gradients.
using System;
using UnityEngine;

namespace SVGImporter
{
    /// <summary>An imported SVG file; only its shared gradients are kept.</summary>
    public class SVGAsset : ScriptableObject
    {
        [SerializeField] private CCGradient[] m_SharedGradients = new CCGradient[0];

        public CCGradient[] sharedGradients { get { return m_SharedGradients; } }
    }

    /// <summary>A gradient of an SVG asset: colour keys and a hash of them.</summary>
    [Serializable]
    public class CCGradient
    {
        public CCGradientColorKey[] colorKeys = new CCGradientColorKey[0];
        public int hash;

        /// <summary>Recomputes <see cref="hash"/> from the colour keys.</summary>
        public void UpdateHash()
        {
            int h = 17;
            foreach (CCGradientColorKey key in colorKeys)
            {
                h = h * 31 + key.color.GetHashCode();
            }
            hash = h;
        }
    }

    /// <summary>A colour key of a gradient.</summary>
    [Serializable]
    public struct CCGradientColorKey
    {
        public Color color;
    }
}
