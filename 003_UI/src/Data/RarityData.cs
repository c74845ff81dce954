/*
 * Maps each consumable rarity to an inspector-set description string.
 */
using UnityEngine;

namespace Data
{
	public class RarityData : ScriptableObject {
	
		public string commonRarityDescription;
		public string uncommonRarityDescription;
		public string rareRarityDescription;
		public string ultraRareRarityDescription;

		/// <summary>
		/// Returns an empty string for any value outside the four rarities, such as a cast integer.
		/// </summary>
		public string GetRarityString(EConsumableRarity rarity)
		{
			switch (rarity)
			{
				case EConsumableRarity.Common:
					return this.commonRarityDescription;
				case EConsumableRarity.Uncommon:
					return this.uncommonRarityDescription;
				case EConsumableRarity.Rare:
					return this.rareRarityDescription;
				case EConsumableRarity.UltraRare:
					return this.ultraRareRarityDescription;
				default:
					return string.Empty;
			}
		}
	}
}
