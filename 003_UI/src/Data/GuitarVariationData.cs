/*
 * Hero variation that, when applied, sets the view's guitar to its single SVG asset.
 */
using Gameplay.Views;
using UnityEngine;

namespace Data
{
    public class GuitarVariationData : HeroVariationData
    {
        [SerializeField]
        private SVGImporter.SVGAsset m_GuitarAsset;

        public override void ApplyVariation(HeroView view)
        {
            view.SetGuitarAsset(this.m_GuitarAsset);
        }
    }
}
