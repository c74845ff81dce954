using UnityEngine;

namespace UI.Views
{
    /// <summary>
    /// Copies the colour from the sibling TintFlash onto the SpriteRenderer each frame, using its
    /// fade curve as alpha.
    /// </summary>
    public class SpriteTintFlashComponent : MonoBehaviour
    {
        private Material m_TintMaterial;
        public TintFlash tintValues
        {
            // Looks up the component on every access, three or four times per frame.
            get { return GetComponent<TintFlash>(); }
        }

        /// <summary>
        /// UPDATE
        /// 
        /// Every frame the flash effect is requested, update sprite tint strength and color accordingly
        /// </summary>
        void Update()
        {
            this.GetComponent<SpriteRenderer>().color = new Color(
                tintValues.tintColor.r,
                tintValues.tintColor.g,
                tintValues.tintColor.b,
                tintValues.GetTintStrength());
        }
    }
}
