/*
 * Asset for one sidekick skill: an icon, a name, an info template with a {0} slot, and a buff type
 * with its amount.
 */
using UI.Models;
using UnityEngine;

namespace Data
{
    public class SidekickSkillData : ScriptableObject
    {
        /// <summary>
        /// Buff targets cover the damage sources, crit chance and damage, gold, and extra boss
        /// damage.
        /// </summary>
        public enum EHeroSkillBuffType
        {
            sidekickDamage,
            tapDamage,
            allDamage,
            critChance,
            critDamage,
            tapDamageFromDPS,
            goldDropped,
            portAPottyGold,
            extraBossDamage
                
        }

        public Sprite           skillGraphic;

        public string           skillName = string.Empty;
		public string           info = "Increase stuff by {0}%.";
        public EHeroSkillBuffType   buffType;
        public double           buffAmount;
    }
}
