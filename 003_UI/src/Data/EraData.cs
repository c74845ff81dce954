/*
 * Asset for one era: crowd tint, ticket color, background, material and ground visuals, a golden
 * fleece enemy, five enemy lists and a boss list. It also offers two derived views: the final boss
 * and a combined list of every enemy.
 */
using System.Collections.Generic;
using Extensions;
using UnityEngine;

namespace Data
{
    public class EraData : ScriptableObject
    {
        [System.Serializable]
        public struct EraIcons
        {
            public Color ticketColor;
        }

        public Color crowdTintColor;
        /// <summary>
        /// Maps data serialized under the name m_Icons onto this field, so assets saved that way
        /// still load it.
        /// </summary>
        [UnityEngine.Serialization.FormerlySerializedAs("m_Icons")]
        public EraIcons icons;
        public EnemyData GoldenFleeceEnemy;
        public Sprite background;
        public Material bkgMaterial;
        public Sprite ground;
        public string costumeAndEnemyNameTags = string.Empty;
        public List<EnemyData> enemyDataList1 = new List<EnemyData>();
        public List<EnemyData> enemyDataList2 = new List<EnemyData>();
        public List<EnemyData> enemyDataList3 = new List<EnemyData>();
        public List<EnemyData> enemyDataList4 = new List<EnemyData>();
        public List<EnemyData> enemyDataList5 = new List<EnemyData>();
        public List<EnemyData> bossData = new List<EnemyData>();
        public string eraFullName = string.Empty;

        /// <summary>
        /// The last boss entry counts as the final boss; the result is null when the boss list is
        /// empty.
        /// </summary>
        public EnemyData finalBossData
        {
            get { return this.bossData.Count > 0 ? this.bossData[this.bossData.Count - 1] : null; }
        }

        public List<EnemyData> allEnemyDataList
        {
            // Builds a fresh list on every access. The set removes duplicates across the five
            // enemy lists and the boss list, and gives no fixed order. GoldenFleeceEnemy is
            // appended afterwards, outside the set, so it is added even when null or already
            // present.
            get
            {
                var hashSet = new HashSet<EnemyData>();
                hashSet.UnionWith(this.enemyDataList1);
                hashSet.UnionWith(this.enemyDataList2);
                hashSet.UnionWith(this.enemyDataList3);
                hashSet.UnionWith(this.enemyDataList4);
                hashSet.UnionWith(this.enemyDataList5);
                hashSet.UnionWith(this.bossData);
                var list = hashSet.ToList();
                list.Add(GoldenFleeceEnemy);
                return list;
            }
        }
    }
}
