using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    /// <summary>
    /// Drives only the alpha of a white-tinted Image from the shared TintFlash, leaving its colours
    /// unchanged.
    /// </summary>
    public class UITintFlashComponent : MonoBehaviour
    {
        public TintFlash tintValues;
        private Material m_TintMaterial;

        /// <summary>
        /// UPDATE
        /// 
        /// Every frame the flash effect is requested, update UI image tint strength and color accordingly
        /// </summary>
        void Update()
        {
            this.GetComponent<Image>().color = new Color(
                1,
                1,
                1,
                tintValues.GetTintStrength());
        }
    }
}
