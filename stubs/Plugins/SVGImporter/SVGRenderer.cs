// Stand-in for the "SVG Importer" plug-in's SVGRenderer component: holds what the game sets on it.
using System;
using UnityEngine;

namespace SVGImporter
{
    /// <summary>
    /// Draws an SVG asset. Here it keeps the asset, colour and material set on it; each change of asset
    /// rebuilds its mesh, handing it to <see cref="OnPrepareForRendering"/> when that is set.
    /// </summary>
    public class SVGRenderer : MonoBehaviour
    {
        [SerializeField] private SVGAsset m_VectorGraphics;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Material m_OpaqueMaterial;

        private Mesh m_Mesh;

        public Action<Mesh, bool> OnPrepareForRendering { get; set; }

        public SVGAsset vectorGraphics
        {
            get { return m_VectorGraphics; }
            set { m_VectorGraphics = value; UpdateRenderer(); }
        }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }

        public Material opaqueMaterial
        {
            get { return m_OpaqueMaterial; }
            set { m_OpaqueMaterial = value; }
        }

        public void UpdateRenderer()
        {
            if (m_Mesh == null)
            {
                m_Mesh = new Mesh();
            }
            if (OnPrepareForRendering != null)
            {
                OnPrepareForRendering(m_Mesh, true);
            }
        }
    }
}
