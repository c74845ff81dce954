/*
 * Assign-if-changed helpers: each writes the new value through the ref only when it differs from
 * the current one and returns whether it wrote.
 */
using UnityEngine;
using System;

namespace SVGImporter.Utils
{
    public static class SVGPropertyUtility
    {
        public static bool SetColor(ref Color currentValue, Color newValue)
        {
            // Compares the four channels exactly, not with Unity's approximate Color equality, so
            // even a tiny change counts.
            if (currentValue.r == newValue.r && currentValue.g == newValue.g && currentValue.b == newValue.b && currentValue.a == newValue.a)
                return false;

            currentValue = newValue;
            return true;
        }

        public static bool SetStruct<T>(ref T currentValue, T newValue) where T : struct
        {
            if (currentValue.Equals(newValue))
                return false;

            currentValue = newValue;
            return true;
        }

        public static bool SetClass<T>(ref T currentValue, T newValue) where T : class
        {
            // Null to null is no change; a null current with a non-null new value is written, and
            // otherwise the current value's Equals decides.
            if ((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals(newValue)))
                return false;

            currentValue = newValue;
            return true;
        }
    }
}
