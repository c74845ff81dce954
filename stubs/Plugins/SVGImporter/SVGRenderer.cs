// Stand-in for the "SVG Importer" plug-in's SVGRenderer component: holds what the game sets on it.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SVGImporter
{
    /// <summary>
    /// Draws an SVG asset. Here it keeps the asset, colour and material set on it; each change of asset
    /// rebuilds its mesh, handing it to <see cref="OnPrepareForRendering"/> when that is set.
    /// </summary>
    public class SVGRenderer : MonoBehaviour, ISVGRenderer
    {
        [SerializeField] private SVGAsset m_VectorGraphics;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private Material m_OpaqueMaterial;

        private Mesh m_Mesh;
        private int m_LastFrameChanged;
        private List<ISVGModify> m_Modifiers = new List<ISVGModify>();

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

        public MeshFilter meshFilter { get { return GetComponent<MeshFilter>(); } }

        public MeshRenderer meshRenderer { get { return GetComponent<MeshRenderer>(); } }

        public int lastFrameChanged { get { return m_LastFrameChanged; } }

        public List<ISVGModify> modifiers { get { return m_Modifiers; } }

        public void UpdateRenderer()
        {
            if (m_Mesh == null)
            {
                m_Mesh = new Mesh();
            }
            m_LastFrameChanged = Time.frameCount;
            if (OnPrepareForRendering != null)
            {
                OnPrepareForRendering(m_Mesh, true);
            }
        }

        public void AddModifier(ISVGModify modifier)
        {
            if (!m_Modifiers.Contains(modifier))
            {
                m_Modifiers.Add(modifier);
            }
        }

        public void RemoveModifier(ISVGModify modifier)
        {
            m_Modifiers.Remove(modifier);
        }
    }
}
