/*
 * Creates an array of the given length with every slot set to one value; for a reference type all
 * slots hold the same object.
 */
using UnityEngine;
using System.Collections.Generic;       // HashSet

namespace SVGImporter.Utils
{
    public class SVGArrayUtils
    {
        public static T[] CreatePreinitializedArray<T>(T value, int length)
        {
            T[] array = new T[length];

            for (int i = 0; i < length; i++)
            {
                array[i] = value;
            }

            return array;
        }
    } //class
}
