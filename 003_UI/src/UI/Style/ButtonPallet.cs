/*
 * Holds the colour sets for each button style as a ScriptableObject asset. Each EKey maps to one
 * named Entry field through the indexer, which returns a copy of the struct. Any other key value,
 * such as an out-of-range cast, throws.
 */
using System;
using UnityEngine;

namespace UI.Style {
    public class ButtonPallet : ScriptableObject {

        public enum EKey {
            Inactive,
            PositiveActive,
            NegativeActive,
            NeutralActive,
            Upgrade,
            Ascend
        }

        [Serializable]
        public struct Entry {
            public Color mainColor;
            public Color pressedColor;
            public Color borderColor;
        }

        public Entry inactive;
        public Entry positiveActive;
        public Entry negativeActive;
        public Entry neutralActive;
        public Entry upgrade;
        public Entry ascend;
        /// <summary>
        /// Used by ButtonColorizer as the colour block fade duration for press transitions.
        /// </summary>
        public float pressedTransitionTime = 0.1f;

        public Entry this[EKey key] {
            get {
                switch(key) {
                    case EKey.Inactive:
                        return inactive;
                    case EKey.PositiveActive:
                        return positiveActive;
                    case EKey.NegativeActive:
                        return negativeActive;
                    case EKey.NeutralActive:
                        return neutralActive;
                    case EKey.Upgrade:
                        return upgrade;
                    case EKey.Ascend:
                        return ascend;
                    default:
                        throw new Exception("Invalid button pallet key.");
                }
            }
        }
    }
}
