/*
 * Maps four named camera positions to inspector-set sizes through GetCameraSize; the sizes default
 * to 2.5, 3.5, 4.2 and 5.0.
 */
using UnityEngine;

namespace Data
{
    public class CameraData : ScriptableObject
    {
        public enum ECameraPosition
        {
            one,
            two,
            three,
            four
        }
        
        public float positionOne = 2.5f;
        public float positionTwo = 3.5f;
        public float positionThree = 4.2f;
        public float positionFour = 5.0f;

        public float GetCameraSize(ECameraPosition pos)
        {
            // Starts at positionOne, so an enum value outside the four cases, such as a cast
            // integer, still returns a size.
            var size = positionOne;
            switch (pos)
            {
                case ECameraPosition.one :
                    size = positionOne;
                    break;
                case ECameraPosition.two:
                    size = positionTwo;
                    break;
                case ECameraPosition.three:
                    size = positionThree;
                    break;
                case ECameraPosition.four:
                    size = positionFour;
                    break;
            }

            return size;
        }
    }
}
