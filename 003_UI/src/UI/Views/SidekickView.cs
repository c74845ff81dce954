/*
 * Drives a sidekick's on-screen attack loop. Update counts a timer down each frame; when it runs
 * out, it fires onSidekickAttackCB, restarts the projectile and the Attack animation, and refills
 * the timer from the current attack speed. A tap flag set from outside is consumed on the next
 * frame to replay the HeroAttackEffect on this object.
 */
using UnityEngine;

using Gameplay;

namespace UI.Views
{
    // Provides animated SIDEKICK graphic
    public class SidekickView : MonoBehaviour
    {
        #region Enums
        public delegate void Callback();
        public delegate void EmptyCB();
        #endregion Enums

        #region Structs
        public struct ViewData
        {
            public double attackSpeed;
        }
        #endregion Structs

        public Animator animator;
        public SidekickProjectile myProjectile;
        private double m_AttackSpeed;
        private double m_AttackTimer;
        public EmptyCB  onSidekickAttackCB;
        public TouchTrigger  onTriggerDelegate;
        public bool wasTapped = false;

        public void Init(TouchTrigger.Callback onClick)
        {
            onTriggerDelegate.Init(onClick);
        }

        // Update the view
        public void UpdateView(ViewData viewData)
        {
            m_AttackSpeed = viewData.attackSpeed;
            // The timer starts at the full period; before UpdateView it is 0, so the first Update
            // attacks at once.
            m_AttackTimer = m_AttackSpeed;
        }

        // Update the attack speed
        public void UpdateAttackSpeed(double speed)
        {
            // Only the period changes and the running timer is kept, so with 0.4 s left and a new
            // speed of 2, the next attack comes in 0.4 s and then every 2 s.
            m_AttackSpeed = speed;
        }

        void Update()
        {
            m_AttackTimer -= Time.deltaTime;
            if(m_AttackTimer <= 0)
            {
                // onSidekickAttackCB must be assigned before the timer first runs out.
                onSidekickAttackCB();
                m_AttackTimer = m_AttackSpeed;

                // Tell the projectile to attack
                if(myProjectile != null)
                {
                    myProjectile.ResetProjectile(m_AttackSpeed);
                }
                
                animator.Play("Attack", 0, 0.0f);
            }

            if (wasTapped)
            {
                this.GetComponent<HeroAttackEffect>().ResetAttackEffect();
                wasTapped = false;
            }

        }
    }
}
