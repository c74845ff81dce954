using System.Collections.Generic;

namespace PrivoDex.Support {
    internal static class ListExtensions {
        /// <summary>
        /// Ensures that the receiver has sufficient capacity to store -minCapacity- element,
        ///  expanding it if need be.
        /// </summary>
        /// <param name="list">Receiver</param>
        /// <param name="minCapacity">Minimum capacity to match or exceed.</param>
        public static void EnsureCapacity(this List<Substring> list, int minCapacity) {
            // Capacity is only raised. Assigning a value below Count would throw
            // ArgumentOutOfRangeException, and lowering it otherwise would reallocate for nothing.
            if (list.Capacity < minCapacity) {
                list.Capacity = minCapacity;
            }
        }
    }
}
