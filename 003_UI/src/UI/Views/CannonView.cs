/*
 * Fires a cannon by turning emission on or off for its particle systems, and it can tint a
 * background sprite while they fire. Each Update switches the cannon off unless something kept it
 * alive during that frame: either a countdown from SetTimer, or a call to CannonIsFiring since the
 * last Update. To keep the blast going, a caller must call CannonIsFiring every frame or set a
 * timer. A bare SetCannon(true) is undone on the next Update.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace UI.Views
{
    public class CannonView : MonoBehaviour {

        public bool stageDim;
        public SpriteRenderer background;
        public Color stageDimColor;
        public int stagePartNeeded;
        public bool isInstant;
        public float instantFireDuration;

        /// <summary>
        /// Start fills this from this object and its children. SetCannon loops over it, so
        /// SetCannon must not be called before Start has run.
        /// </summary>
        List<ParticleSystem> m_BlastSet;
        float m_Timer;

        // Use this for initialization
        void Start () {
            m_BlastSet = new List<ParticleSystem>();
            GetComponentsInChildren(m_BlastSet);
        }
        void OnDestroy()
        {
            m_BlastSet = null;
        }

        // Update is called once per frame
        void Update () {
            // While the countdown runs, the flag is forced on so the blast survives this frame. On
            // the frame the countdown reaches zero, the flag is cleared so this same Update
            // switches the cannon off.
            if (m_Timer > 0)
            {
                dontHideYet = true;
                m_Timer -= Time.deltaTime;
                if (m_Timer <= 0)
                {
                    dontHideYet = false;
                }
            }

            if (!dontHideYet)
            { 
                SetCannon(false);
            }
            // The flag is cleared so the next frame hides the cannon unless CannonIsFiring or the
            // timer sets it again.
            dontHideYet = false;

        }

        //True = ON FIRE!!!!!
        //False = fire go out
        public void SetCannon(bool blasting)
        {
            if (blasting)
            {
                for (int i = 0; i < m_BlastSet.Count; ++i)
                {
                    Blast(m_BlastSet[i]);
                }
            }
            else
            {
                for (int i = 0; i < m_BlastSet.Count; ++i)
                {
                    Unblast(m_BlastSet[i]);
                }
            }
        }

        void Blast(ParticleSystem target)
        {
            // The tint is reapplied once per particle system, so its result does not depend on how
            // many systems there are.
            if (stageDim)
            {
                background.color = stageDimColor;
            }
            var e = target.emission;
            e.enabled = true;
        }

        void Unblast(ParticleSystem target)
        {
            if (stageDim)
            {
                background.color = Color.white;
            }
            var e = target.emission;
            e.enabled = false;
        }

        public void SetTimer(float timer)
        {
            m_Timer = timer;
        }

        /// <summary>
        /// This starts true, so the very first Update does not switch the cannon off.
        /// </summary>
        bool dontHideYet = true;
        public void CannonIsFiring()
        {
            dontHideYet = true;
        }
    }
}
