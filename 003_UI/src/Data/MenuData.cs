/*
 * Asset with three layout numbers: a maximum height of 0.8, a minimum height of 0.52 and a
 * gameplay object offset, as defaults.
 */
using UnityEngine;

namespace Data
{
	public class MenuData : ScriptableObject {
	
		public float maxHeight = 0.8f;
		public float minHeight = 0.52f;
		public float gameplayObjectsOffset = 1.13f;
	}
}
