using UnityEngine;

namespace HfxCore
{
    /// <summary>
    /// A 3D vector of whole numbers that converts to a Vector3 wherever one is expected.
    /// </summary>
    public struct IntVector3
    {
        public int x;
        public int y;
        public int z;

        public static readonly IntVector3 one = new IntVector3(1, 1, 1);

        public IntVector3(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static implicit operator Vector3(IntVector3 v)
        {
            return new Vector3(v.x, v.y, v.z);
        }
    }
}
