/*
 * Per-enemy asset: the model prefab, a separate position and scale for regular, mini-boss and boss
 * appearances, a hue shift and a saturation shift, and a list of name and era pairs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Data
{
    public class EnemyData : ScriptableObject
    {
        public GameObject           model;
        public Vector3              enemyPosition;
        public Vector3              enemyScale;
        public Vector3              miniBossPosition;
        public Vector3              miniBossScale;
        public Vector3              bossPosition;
        public Vector3              bossScale;
        
		/// <summary>
		/// Range only limits the inspector slider; values set from code are not clamped.
		/// </summary>
		[Range(-180, 180)]
		public float                hueShift;
		[Range(-100, 100)]
		public float                saturationShift;
        
        public List<NameAndEra>     nameAndEraList = new List<NameAndEra>();

        [System.Serializable]
        public struct NameAndEra
        {
            public string enemyName;
            public string era;
        }
    }
}
