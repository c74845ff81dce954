/*
 * Animation settings for a mob: lists of animation names split by facing, front or back, and by
 * cause, which is action, tap, frenzy or idle. It also holds a walk list and min and max times for
 * idles and actions, defaulting to 2 to 10 and 2 to 6.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Data
{
	public class MobData : ScriptableObject {

		public List<string> frontFacingActionList = new List<string>();
		public List<string> frontFacingTapActionList = new List<string>();
		public List<string> frontFacingFrenzyActionList = new List<string>();
		public List<string> frontFacingIdleList = new List<string>();
		public List<string> backFacingActionList = new List<string>();
		public List<string> backFacingTapActionList = new List<string>();
		public List<string> backFacingFrenzyActionList = new List<string>();
		public List<string> backFacingIdleList = new List<string>();
		public List<string> walkAnimList = new List<string>();
		public float minIdleTime = 2.0f;
		public float maxIdleTime = 10.0f;
		public float minActionTime = 2.0f;
		public float maxActionTime = 6.0f;
	}
}
