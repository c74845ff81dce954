/*
 * Asset for one sidekick: base cost and damage values, a list of skills each unlocked at a level,
 * and attack and idle clips per costume. It also holds menu and shop sprites, a name and info
 * text, a model prefab and the camera position whose size CameraData resolves.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Data
{
    public class SidekickData : ScriptableObject
    {
        /// <summary>
        /// Pairs a skill asset with the sidekick level at which it unlocks.
        /// </summary>
        [System.Serializable]
        public struct HeroSkillAndLevel
        {
            public SidekickSkillData skillData;
            public int unlockLevel;
        }

        /// <summary>
        /// Links a costume id to the attack and idle clips used with that costume.
        /// </summary>
        [System.Serializable]
        public struct CostumeAndAttackAnim
        {
            public string costumeId;
            public AnimationClip attackAnim;
            public AnimationClip idleAnim;
        }
        
        public string           heroInfo;
        public string           instrumentName = "TYPE IN MY INSTRUMENT HERE";
        public double           baseCost;
        public double           startingDPS = 50d;
        public double           baseAttackSpeed;
        public List<HeroSkillAndLevel> skillDataList = new List<HeroSkillAndLevel>();
        public List<CostumeAndAttackAnim> costumeAndAnimList = new List<CostumeAndAttackAnim>();
        public Sprite           boughtGraphic;
        public Sprite           unboughtGraphic;
        public Sprite           quickBuyGraphic;
        public Sprite           infoGraphic;
        public string           heroName = string.Empty;
        public GameObject       heroModel;
        public CameraData.ECameraPosition cameraPosition;
    }
}
