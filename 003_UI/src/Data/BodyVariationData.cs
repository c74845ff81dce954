/*
 * Hero variation that, when applied, sets the view's body to its single SVG asset.
 */
using Gameplay.Views;
using UnityEngine;

namespace Data
{
    public class BodyVariationData : HeroVariationData
    {
        [SerializeField]
        private SVGImporter.SVGAsset m_BodyAsset;

        public override void ApplyVariation(HeroView view)
        {
            view.SetBodyAsset(this.m_BodyAsset);
        }
    }
}
