using System;
using UnityEngine;

namespace UI.Views
{
    /// <summary>
    /// Moves a note sprite from its anchor toward a destination, scaling it over one attack
    /// interval, and hides it when done.
    /// </summary>
    [RequireComponent(typeof(SpriteRenderer))]
    public class SidekickProjectile : MonoBehaviour
    {
        #region - Public properties

        /// <summary>
        /// Only x and y matter; z is overwritten to the anchor's depth on every reset.
        /// </summary>
        public Vector3 destination = new Vector3(0f, 1f, 0f);
        /// <summary>
        /// Fraction of the anchor-to-destination distance travelled at easing value 1, e.g. 0.75
        /// stops three quarters of the way.
        /// </summary>
        public float distancePercentage = 0.75f;
        /// <summary>
        /// Default runs 1 to 0, so with Lerp the projectile starts at the destination end and eases
        /// back toward the anchor.
        /// </summary>
        public AnimationCurve MotionEasing = AnimationCurve.EaseInOut(0f, 1f, 1f, 0f);
        public AnimationCurve scaling = AnimationCurve.Linear(0f, 2f, 1f, 0f);
        /// <summary>
        /// Multiplies every attack speed passed to ResetProjectile; zero makes the sequence end at
        /// once.
        /// </summary>
        public float attackSpeedFactor;
        public Sprite[] notes;

        #endregion

        #region - Private properties
        private Vector3 m_StartPoint;
        private Vector3 m_NeutralScale;
        private float m_Timer;
        private double m_AttackSpeed;
        #endregion


        // - Monobehaviour Lifecycle

        /// <summary>
        /// START
        /// 
        /// this will get the start poisition of where the projectile wants to be (anchored on its sidekick target)
        /// stores the initial scale of the transform as the neutral scale
        /// resets the projectile to the set attack speed (hardcoded at the modifier value of 1)
        /// disable the spriterenderer as the default, this will get enabled by the view as a trigger for when it wants to spawn the projectile
        /// </summary>
        private void Start()
        {
            // Anchor captured once in Start; moving the object later does not move the anchor.
            m_StartPoint = this.transform.position;
            m_NeutralScale = this.transform.localScale;
            // Sets the sprite and timer, but the renderer is then hidden until the view calls
            // ResetProjectile.
            ResetProjectile(1);     // at day 1 has no upgrade for attack speed
            GetComponent<SpriteRenderer>().enabled = false;
        }

        /// <summary>
        /// UPDATE
        /// 
        /// While the timer is below the attack speed, the projectile is in its sequence. The timer is used to
        /// update its position, which is a lerp from the anchor point to the destination w/ easing and 
        /// a percentage distance of how far point-to-point this instance can go. The scale is also evaluated
        /// over the same normalized time.
        /// 
        /// The sprite renderer is disabled once the sequence is completed. If not in sequence, nothing is calculated.
        /// </summary>
        void Update()
        {
            // Sequence length is m_AttackSpeed seconds; once the timer reaches it nothing is
            // recalculated.
            if(m_Timer < m_AttackSpeed)
            {
                m_Timer += Time.deltaTime;
                // Time is normalised, e.g. 0.3 s into a 0.6 s attack evaluates the curves at 0.5.
                this.transform.position = Vector3.Lerp(m_StartPoint, destination, MotionEasing.Evaluate(m_Timer/(float)m_AttackSpeed) * distancePercentage);
                this.transform.localScale = m_NeutralScale * scaling.Evaluate(m_Timer/(float)m_AttackSpeed);
                if(m_Timer >= m_AttackSpeed)
                {
                    GetComponent<SpriteRenderer>().enabled = false;
                }
            }
        }

        /// <summary>
        /// RESET PROJECTILE
        /// 
        /// Sets the attack speed to the given speed multiplied by the attack speed factor, moves the
        /// projectile back to its anchor and matches the destination's depth to it.
        /// Then picks a random sprite from the notes, enables the sprite renderer and resets the timer
        /// so a whole sequence is played.
        /// </summary>
        /// <param name="attackSpeed"></param>
        public void ResetProjectile(double attackSpeed)
        {
            m_AttackSpeed = attackSpeed * attackSpeedFactor;
            this.transform.position = m_StartPoint;
            // Keeps the motion in the anchor's plane so depth sorting does not change mid-flight.
            this.destination.z = this.transform.position.z;
            SpriteRenderer sprite = GetComponent<SpriteRenderer>();
            // notes must hold at least one sprite, as an empty array has no index for Random.Range
            // to pick.
            sprite.sprite = notes[UnityEngine.Random.Range(0, notes.Length)];
            sprite.enabled = true;
            m_Timer = 0f;
        }
    }
}
