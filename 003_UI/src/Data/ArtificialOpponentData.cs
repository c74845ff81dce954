/*
 * Inspector-set tuning for simulated opponents: a level floor and a curve for their maximum level,
 * and a growth constant defaulting to 0.62. It also holds min and max pairs for bursts per day,
 * burst length and seconds per level, plus a text asset of screen names.
 */
using UnityEngine;

namespace Data
{
	public class ArtificialOpponentData : UnityEngine.ScriptableObject {
	
		public int					lowestMaximumLevel;
		public AnimationCurve		opponentMaxLevelDistribution;
		public float				growthConstant = 0.62f;
		
		public int					minNumberOfBurstsPerDay;
		public int					maxNumberOfBurstsPerDay;
		public int					levelsPerBonusBurst;
		public int					minBurstDurationInSeconds;
		public int					maxBurstDurationInSeconds;
		public float				minSecondsPerLevel;
		public float				maxSecondsPerLevel;
		public TextAsset			screenNames;
	}
}
