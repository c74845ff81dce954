/*
 * Bool-returning handler that can replace the collection point and completion callback through
 * ref.
 */
using UnityEngine;

namespace Gameplay.Views
{
    public delegate bool OnCollectConsumableStart(ref Vector3 collectionPoint, ref OnCollectConsumableEnd cbOnComplete);
}
