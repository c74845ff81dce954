/*
 * Maps prestige points to a crowd size index by scanning thresholds in ascending order. With
 * thresholds 0, 100 and 500, a value of 250 first falls below 500 at index 2 and returns 1. A
 * value of 500 or more returns 2, and anything below the first threshold returns -1.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Data
{
    public class CrowdData : ScriptableObject
    {
        public List<int> crowdThresholds;
        
        public int GetCrowdSize(int prestigePoints)
        {
            for (var i = 0; i < crowdThresholds.Count; i++)
            {
                if (prestigePoints < crowdThresholds[i])
                    return i - 1;
            }
            
            return crowdThresholds.Count - 1;
        }
    }
}
