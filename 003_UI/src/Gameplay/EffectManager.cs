/*
 * Pools tap effect instances. Each spawn reuses an inactive instance from the queue, or
 * instantiates the prefab under this object, then places it. A coroutine hides the instance and
 * returns it to the queue after half a second. This code never destroys instances, so the pool
 * grows to the largest number alive at one time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Gameplay
{
	public class EffectManager : MonoBehaviour 
	{	
		public GameObject tapEffectPrefab;
		Queue<GameObject> m_InactiveTapEffectQueue = new Queue<GameObject>();
		
		public void SpawnTapEffect(Vector3 pos)
		{
			GameObject effectInstance = null;
			if(m_InactiveTapEffectQueue.Count > 0)
			{
				effectInstance = m_InactiveTapEffectQueue.Dequeue();
				effectInstance.SetActive(true);
			}
			else
			{
				effectInstance = Instantiate(tapEffectPrefab);
				effectInstance.name = "EffectsGameobject";
				effectInstance.transform.SetParent(this.transform);
			}
			
			effectInstance.transform.position = pos;
			StartCoroutine(UpdateEffect(effectInstance));
		}
		
		public void OnEffectFinished(GameObject effect)
		{
			effect.SetActive(false);
			m_InactiveTapEffectQueue.Enqueue(effect);
		}
		
		private IEnumerator UpdateEffect(GameObject effect)
		{
			float timer = 0.5f;
			while( timer > 0 )
			{
				timer -= Time.deltaTime;
				yield return null;
			}
			
			OnEffectFinished(effect);
			yield break;
		}
	}
}
