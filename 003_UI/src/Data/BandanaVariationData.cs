/*
 * Hero variation that, when applied, hands its bandana, strum and blur SVG assets to the view in
 * that argument order, which differs from the field order.
 */
using Gameplay.Views;
using UnityEngine;

namespace Data
{
    public class BandanaVariationData : HeroVariationData
    {
        [SerializeField]
        private SVGImporter.SVGAsset m_BandanaAsset;

        [SerializeField]
        private SVGImporter.SVGAsset m_BlurAsset;
        
        [SerializeField]
        private SVGImporter.SVGAsset m_StrumAsset;

        public override void ApplyVariation(HeroView view)
        {
            view.SetBandanaAsset(this.m_BandanaAsset, this.m_StrumAsset, this.m_BlurAsset);
        }
    }
}
