/*
 * Runs one coin through its life. InitSpawn launches it with physics; UpdateTimer marks it
 * collected once it is tapped or its auto-collect time runs out; UpdateDestination then moves it
 * in a straight line toward a target. UpdateTimer must mark it collected before UpdateDestination
 * is used, because the flight's start point is only captured then. DeinitSpawn restores physics
 * and hides the object for reuse.
 */
using UnityEngine;

namespace Gameplay
{
	[RequireComponent(typeof (TouchTrigger), typeof(Collider2D), typeof(Rigidbody2D))]
	public class CurrencyCollectable : MonoBehaviour 
	{
		[System.NonSerialized] public double value;
		[System.NonSerialized] public ECurrencyType ctype;
		private bool m_Touched;
		private bool m_Collected;
		private float m_Timer;
		private float m_TravelProgress;
		private Collider2D m_Collider;
		private Rigidbody2D m_Rigidbody;
		private Vector2 m_StartPoint;

		public bool isCollected
		{
			get { return m_Collected; }
		}
		
		public bool isDoneTravel
		{
			get { return m_TravelProgress >= 1f; }
		}
		
		private void Awake()
		{
			this.GetComponent<TouchTrigger>().Init(Touched);
			m_Collider = this.GetComponent<Collider2D>();
			m_Rigidbody = this.GetComponent<Rigidbody2D>();
		}
		
		public void InitSpawn(float autoCollectTime, Vector2 launchVelocity)
		{
			this.gameObject.SetActive(true);
			m_Timer = autoCollectTime;
			m_Touched = false;
			m_Collected = false;
			m_Rigidbody.WakeUp();
			m_Rigidbody.velocity = launchVelocity;
			m_TravelProgress = 0f;
		}
		
		public void DeinitSpawn()
		{
			m_Collider.enabled = true;
			m_Rigidbody.isKinematic = false;
			this.gameObject.SetActive(false);
		}
		
		public void UpdateTimer(float deltaTime)
		{
			if(!m_Collected)
			{
				m_Timer -= deltaTime;
				if(m_Touched || m_Timer <= 0)
				{
					// Turning off the collider and making the body kinematic stops further touches
					// and physics forces, so the scripted flight is not disturbed.
					m_Collider.enabled = false;
					m_Rigidbody.isKinematic = true;
					m_StartPoint = this.transform.position;
					m_Collected = true;
				}
			}
		}
		
		public void UpdateDestination(float progress, Vector2 destination)
		{
			// progress is an increment added to the running total, not an absolute value. Lerp
			// clamps at 1, and isDoneTravel becomes true once the total reaches 1, for example
			// after four steps of 0.25.
			m_TravelProgress += progress;

			this.transform.position = Vector2.Lerp(m_StartPoint, destination, m_TravelProgress);
		}
		
		private void Touched()
		{
			m_Touched = true;
		}
	}
}
