using System.Collections.Generic;
using UnityEngine;

namespace Data
{
	public class DailyDungeonData : ScriptableObject 
	{
		public int minStartingDifficultyLevel;
		/// <summary>
		/// Example: with 0.66, a player at level 100 would start near level 66, no lower than
		/// minStartingDifficultyLevel.
		/// </summary>
		public double startingLevelFactor = 0.66; // The amount the user's current level is adjusted when selecting the starting level for a DailyDungeon
		public Color crowdTintColor;
        public List<EnemyData> enemyDataList = new List<EnemyData>();
		public EnemyData goldenFleeceEnemyData;
        public List<int> extraDifficultyLevels;
        public Sprite background;
        public Material bkgMaterial;
        public Sprite ground;
        public string eraFullName = string.Empty;
        public bool isMale;
	}
}
