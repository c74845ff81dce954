/*
 * Animates a dropped consumable. Init shows the icon and throws it with a random velocity, and
 * then either a touch or the end of collectionDelay starts collection. Collection freezes physics,
 * turns off its colliders and asks the start callback where the item should go. If the callback
 * reports success, the item flies there at collectionVelocity units per second; otherwise it is
 * collected on the spot. Collecting destroys the object and runs the end callback that the start
 * callback handed back.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections;

namespace Gameplay.Views
{
	[RequireComponent(typeof(Rigidbody2D), typeof(TouchTrigger))]
	public class ConsumableCollectable : MonoBehaviour 
	{
		/// <summary>
		/// FormerlySerializedAs keeps values saved under the old field name m_Timer when scenes and
		/// prefabs load.
		/// </summary>
		[SerializeField, FormerlySerializedAs("m_Timer")] public float collectionDelay = 5f;
		public float collectionVelocity = 7.5f;
		public SpriteRenderer iconRenderer;
		public Vector2 minForces = Vector2.one;
		public Vector2 maxForces = Vector2.one;
		private Rigidbody2D m_RigidBody;
		private IEnumerator m_Countdown;
		private IEnumerator m_MoveToCollect;
		private OnCollectConsumableStart m_OnCollectionStart;
		private OnCollectConsumableEnd m_OnCollectionEnd;
		
		private void Awake()
		{
			this.m_RigidBody = base.GetComponent<Rigidbody2D>();
		}
		
		public void Init(OnCollectConsumableStart onCollectStart, Sprite icon)
		{
			this.iconRenderer.sprite = icon;
			
			// Keeps only the Z rotation and clears any X or Y tilt.
			base.transform.rotation = Quaternion.Euler(0f, 0f, base.transform.rotation.eulerAngles.z);
			
			base.gameObject.SetActive(true);
			this.m_RigidBody.isKinematic = false;
			
			// Each axis of the launch velocity is drawn separately between minForces and
			// maxForces. Random.Range with float arguments can return either end of the range.
			float xForce = UnityEngine.Random.Range(this.minForces.x, this.maxForces.x);
			float yForce = UnityEngine.Random.Range(this.minForces.y, this.maxForces.y);
			this.m_RigidBody.velocity = new Vector2(xForce, yForce);
			
			this.m_OnCollectionStart = onCollectStart;
			this.m_MoveToCollect = null;
			base.GetComponent<TouchTrigger>().Init(this.OnTouch);
			
			this.m_Countdown = this.Countdown(this.collectionDelay);
			base.StartCoroutine(this.m_Countdown);
		}
		
		private IEnumerator Countdown(float time)
		{
			while (time > 0f)
			{
				time -= Time.deltaTime;
				yield return null;
			}
			
			this.OnTouch();
			
			yield break;
		}
		
		private void OnTouch()
		{
			// Stopping the countdown keeps a touch from triggering collection a second time when
			// the timer later runs out.
			base.StopCoroutine(this.m_Countdown);
			this.m_RigidBody.isKinematic = true;
			
			// Turning off every child collider stops further touches from calling OnTouch again.
			Collider2D[] components = base.gameObject.GetComponentsInChildren<Collider2D>();
			for (int i = 0; i < components.Length; i++)
			{
				components[i].enabled = false;
			}
			
			Vector3 pos = Vector3.zero;
			// With no start callback, hasConsumable stays true and the item flies to the world
			// origin.
			bool hasConsumable = true;
			if (this.m_OnCollectionStart != null)
			{
				hasConsumable = this.m_OnCollectionStart(ref pos, ref this.m_OnCollectionEnd);
			}
			
			if (hasConsumable)
			{
				this.m_MoveToCollect = this.MoveToCollect(pos);
				base.StartCoroutine(this.m_MoveToCollect);
			}
			else
			{
				this.Collect(false);
			}
		}
		
		private IEnumerator MoveToCollect(Vector3 collectPos)
		{
			Vector2 startPos = base.transform.position;
			float distance = Vector2.Distance(collectPos, startPos);
			// deltaProg turns speed into progress per second. For example, 7.5 units per second
			// over 15 units gives 0.5, so the flight takes two seconds.
			float deltaProg = collectionVelocity / distance;
			
			float progress = 0f;
			while (progress < 1f)
			{
				progress += Time.deltaTime * deltaProg;
				base.transform.position = Vector2.Lerp(startPos, collectPos, progress);
				yield return null;
			}
			
			this.Collect(true);
			yield break;
		}
		
		/// <summary>
		/// stopCoroutine is false on the failed-start path, where m_MoveToCollect was never
		/// started.
		/// </summary>
		private void Collect(bool stopCoroutine)
		{
			if (stopCoroutine)
			{
				base.StopCoroutine(this.m_MoveToCollect);
			}
			
			// Destroy is deferred to frame end, so the callback below still runs;
			// m_OnCollectionEnd is set only by a start callback.
			UnityEngine.Object.Destroy(base.gameObject);
			if (this.m_OnCollectionEnd != null)
			{
				this.m_OnCollectionEnd();
			}
		}
	}
}
