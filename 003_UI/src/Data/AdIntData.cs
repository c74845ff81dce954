/*
 * Asset holding two unsigned thresholds: one for the first showing and one for each later showing.
 */
using UnityEngine;

namespace Data
{
    public class AdIntData : ScriptableObject
    {
        public uint showFirstTimeAfter;
        public uint showNextTimeAfter;
    }
}
