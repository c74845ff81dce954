/*
 * Sets the vector art shown by the hero's body, guitar, bandana, strum and blur renderers. The
 * bandana call sets the bandana, strum and blur renderers together.
 */
using SVGImporter;
using UnityEngine;

namespace Gameplay.Views
{
    public class HeroView : MonoBehaviour
    {
        public delegate void DebugVariantChangeCallback(int index);

        [SerializeField]
        private SVGRenderer m_BodyRenderer;
        [SerializeField]
        private SVGRenderer m_GuitarRenderer;
        [SerializeField]
        private SVGRenderer m_BandanaRenderer;
        [SerializeField]
        private SVGRenderer m_BlurRenderer;
        [SerializeField]
        private SVGRenderer m_StrumRenderer;

        public DebugVariantChangeCallback debugVariantChange;

        public void SetBodyAsset(SVGAsset bodyAsset)
        {
            m_BodyRenderer.vectorGraphics = bodyAsset;
        }

        public void SetGuitarAsset(SVGAsset guitarAsset)
        {
            m_GuitarRenderer.vectorGraphics = guitarAsset;
        }

        /// <summary>
        /// Callers must pass the strum asset before the blur asset. Each is written to the renderer
        /// of the same name, whatever the order of the assignments.
        /// </summary>
        public void SetBandanaAsset(SVGAsset bandanaAsset, SVGAsset strumAsset, SVGAsset blurAsset)
        {
            m_BandanaRenderer.vectorGraphics = bandanaAsset;
            m_BlurRenderer.vectorGraphics = blurAsset;
            m_StrumRenderer.vectorGraphics = strumAsset;
        }
    }
}
