/*
 * Asset holding the shared list of event rewards for daily dungeons.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Data
{
	public class DailyDungeonCommonData : ScriptableObject {

		public List<EventReward> rewards;
	}
}
