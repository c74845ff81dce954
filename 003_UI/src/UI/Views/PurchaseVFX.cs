using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    /// <summary>
    /// Pools a fixed set of UI image particles under this transform and emits them one at a time
    /// after Activate, each rising, spinning, fading and falling back under gravity.
    /// </summary>
    public class PurchaseVFX : MonoBehaviour
    {
        #region Public properties
        public Sprite[] particleImages;
        public Gradient colorOverLifetime;

        /// <summary>
        /// Fixed pool size read once in Start; changing it afterwards does not resize the arrays.
        /// </summary>
        public int maxParticles;
        public float particleLifetime;
        public float minTimeBetweenParticles;
        public float maxTimeBetweenParticles;
        /// <summary>
        /// Per-frame offsets: velocities, torque and gravity are added once per Update without
        /// Time.deltaTime, so motion speed follows the frame rate.
        /// </summary>
        public float horizontalVariation;
        public float minStartSpeed;
        public float maxStartSpeed;
        public float torqueVariation;
        public float particleSize;
        public float gravity;
        #endregion

        #region Private Properties
        private GameObject[]    m_particles;
        private Image[]         m_particleImageComponents;
        private float[]         m_particleLifetimes;     // How long the particle has been alive
        private float[]         m_particleHorizontalVelocities; // Horizontal Velocity for particle along a lifetime
        private float[]         m_particleVerticalVelocities;   // Vertical Velocity for particle along a lifetime
        private float[]         m_particleTorques;       // Torque direction for particles along a lifetime

        /// <summary>
        /// Starts equal to particleLifetime so nothing runs until Activate sets it to zero.
        /// </summary>
        private float           m_Timer;      // Time since the last spawn; the sequence stops once it reaches the particle lifetime
        private int             m_CurrentParticle; // Index of the next particle to spawn
        private float           m_ParticleDelayTimer; // Representing the time since last particle spawn
        private float           m_NextDelay;  // Representing the delay per particle spawn
        #endregion

        #region Targets
        public HeroMenuView heroMenu;
        public SidekickMenuView sidekickMenu;
        public QuickBuyMainHeroView heroQuickBuy;
        public QuickBuySidekickView sidekickQuickBuy;
        #endregion

        // - Monobehaviour Lifecycle

        /// <summary>
        /// START
        /// 
        /// Gets the object and image components to be manipulated by these particles
        /// Initailzes all the properties of a particle to the default timers or values needed
        /// Sets all values for the whole group of particle effects spawning
        /// </summary>
        private void Start()
        {
            m_particles                 = new GameObject[maxParticles];
            m_particleImageComponents   = new Image[maxParticles];
            m_particleLifetimes         = new float[maxParticles];
            m_particleHorizontalVelocities = new float[maxParticles];
            m_particleVerticalVelocities   = new float[maxParticles];
            m_particleTorques              = new float[maxParticles];

            // Equal to the lifetime means the sequence is idle; Update does nothing until Activate
            // resets it.
            m_Timer = particleLifetime;
            m_ParticleDelayTimer = 0;
            m_CurrentParticle = 0;
            m_NextDelay = 0;

            // Instantiate all particles deactivated
            for (int i = 0; i < maxParticles; i++)
            {
                // create a new particle with an image
                GameObject particle = new GameObject();
                // Parenting to this transform makes particles draw on the same canvas as the
                // effect.
                particle.transform.parent = this.transform;
                particle.transform.localScale = Vector3.one * particleSize;
                m_particleImageComponents[i] = particle.AddComponent<Image>();
                // Particles must not block clicks on the buttons beneath them.
                m_particleImageComponents[i].raycastTarget = false;

                // store it into the list and deactivate it
                particle.SetActive(false);
                m_particles[i] = particle;
            }
        }

        /// <summary>
        /// UPDATE
        /// 
        /// This updates the sequence timer running in the background for a new bunch of particles. 
        /// This will also update every particles lifetime, increasing it until the lifetime is out then disables it
        /// </summary>
        private void Update()
        {
            // update particles if not overflowing
            // get the value of the timer - to control spawning limitations -
            if(m_Timer < particleLifetime)
            {
                // Reset to zero on every spawn, so the sequence only ends one full lifetime after
                // the last particle, giving it time to fade out.
                m_Timer += Time.deltaTime;
                // Waits a random delay between spawns; the first delay is zero so one particle
                // appears on the first frame.
                if(m_ParticleDelayTimer < m_NextDelay)
                {
                    m_ParticleDelayTimer += Time.deltaTime;
                }
                else if (m_CurrentParticle < maxParticles)
                {
                    // update that data set of particle data and enable it
                    m_particleImageComponents[m_CurrentParticle].sprite            = particleImages[UnityEngine.Random.Range(0, particleImages.Length)];
                    m_particleLifetimes[m_CurrentParticle]                         = 0;
                    m_particleHorizontalVelocities[m_CurrentParticle]              = UnityEngine.Random.Range(horizontalVariation * (-1), horizontalVariation);
                    m_particleVerticalVelocities[m_CurrentParticle]                = UnityEngine.Random.Range(minStartSpeed, maxStartSpeed);
                    m_particleTorques[m_CurrentParticle]                           = UnityEngine.Random.Range(torqueVariation * (-1), torqueVariation);
                    m_particles[m_CurrentParticle].SetActive(true);

                    m_CurrentParticle++;
                    m_ParticleDelayTimer = 0;
                    m_NextDelay = UnityEngine.Random.Range(minTimeBetweenParticles, maxTimeBetweenParticles);
                    m_Timer = 0;
                }
                // Runs only while the sequence is active, so particles still alive when it ends
                // freeze in place; with the timer reset at each spawn this should not happen.
                UpdateParticles();
            }
            // only available while sequence is on.. will need to restart to update particles
        }
            
        // - Public API

        /// <summary>
        /// Restarts the spawn sequence and places all particles at the button of the chosen target,
        /// so that the particles rise from the upgrade item that was purchased.
        /// 
        /// This way -- you can use any available target types to have the purchase vfx show a visual on user confirmed purchase complete!
        /// </summary>
        /// <param name="type"></param>
        public void Activate(PurchaseVFXTarget type, int index = 0)
        {
            // Restarting mid-sequence reuses the pool from index zero, cutting short any particles
            // still moving.
            m_Timer = 0;
            m_ParticleDelayTimer = 0;
            m_CurrentParticle = 0;
            m_NextDelay = 0;

            // determine what kinds of particles across data set types and activate them
            // to update their proper image location and size
            GameObject target = null;
            // An enum value with no case leaves target null and UpdatePosition then leaves the
            // particles where they were.
            switch(type)
            {
                case PurchaseVFXTarget.HeroQuickbuy:
                    target = heroQuickBuy.levelUpButton.gameObject; // get target location;
                    break;
                case PurchaseVFXTarget.SidekickQuickbuy:
                    target = sidekickQuickBuy.levelUpButton.gameObject; // get target location;
                    break;
                case PurchaseVFXTarget.HeroUpgrade:
                    target = heroMenu.upgradeButton.gameObject; // get target location;
                    break;
                case PurchaseVFXTarget.HeroAbility:
                    // index selects the list entry and must be in range for that list; the other
                    // cases ignore it.
                    target = heroMenu.heroSkillItemList[index].upgradeButton.gameObject; // get target location;
                    break;
                case PurchaseVFXTarget.SidekickUpgrade:
                    target = sidekickMenu.sidekickViewList[index].lvlUpBtn.gameObject; // get target location;
                    break;
            }
            UpdatePosition(target);
        }

        // - Private 

        /// <summary>
        /// UPDATE PARTICLES
        /// 
        /// Updates every active particle during the sequence.
        /// It updates the particle's lifetime, its color over its lifetime, its position
        /// by its horizontal and vertical velocity, its rotation by its torque, and applies
        /// gravity to its vertical velocity. Particles past their lifetime are disabled.
        /// </summary>
        private void UpdateParticles()
        {
            // iterate thru particles and update them
            for (int i = 0; i < m_particles.Length; i++)
            {
                // Inactive particles are skipped, so only emitted ones age and move.
                if (m_particles[i].activeSelf)
                {
                    // update lifetime
                    m_particleLifetimes[i] += Time.deltaTime;
                    // A lifetime of exactly particleLifetime, as set by UpdatePosition, kills a
                    // particle on its first update unless it is respawned first.
                    if (m_particleLifetimes[i] >= particleLifetime)
                    {
                        // kill the particle and stop the update
                        m_particles[i].SetActive(false);
                        continue;
                    }

                    // update image
                    m_particleImageComponents[i].color = colorOverLifetime.Evaluate(m_particleLifetimes[i] / particleLifetime);

                    // update position
                    m_particles[i].transform.position += new Vector3(m_particleHorizontalVelocities[i], m_particleVerticalVelocities[i], 0);

                    // update rotation
                    m_particles[i].transform.eulerAngles += new Vector3(0, 0, m_particleTorques[i]);

                    // apply gravity to the vertical speed
                    m_particleVerticalVelocities[i] -= gravity;
                }
            }
        }


        /// <summary>
        /// Shared buffer reused by every instance to avoid allocating on each Activate.
        /// </summary>
        static Vector3[] s_FourCorners = new Vector3[4];
        /// <summary>
        /// UPDATE POSITION
        /// 
        /// This is a helper function to determine where to spawn the particles. If the target has a RectTransform,
        /// the particles are placed at the center of its world corners. Otherwise they are placed at the target's
        /// world position.
        /// </summary>
        void UpdatePosition(GameObject target)
        {
            if (null != target)
            {
                RectTransform rectTransform = target.GetComponent<RectTransform>();
                if (rectTransform != null)
                {
                    // Averaging the four world corners gives the rectangle's centre, e.g. corners
                    // at x 0 and 100 give x 50, independent of pivot.
                    rectTransform.GetWorldCorners(s_FourCorners);
                    float sY = 0f;
                    float sX = 0f;
                    for (int i = 0; i < s_FourCorners.Length; i++)
                    {
                        sY += s_FourCorners[i].y;
                        sX += s_FourCorners[i].x;
                    }
                    // Only y is divided here; x is divided in the assignment below, so both end up
                    // averaged.
                    sY /= s_FourCorners.Length;


                    for (int i = 0; i < m_particles.Length; i++)
                    {
                        // z is left at zero, not the button's z.
                        m_particles[i].transform.position = new Vector3(sX / s_FourCorners.Length, sY);
                        // Marks every particle as expired so leftovers from an earlier burst do
                        // not keep drawing at the old spot.
                        m_particleLifetimes[i] = particleLifetime;
                    }
                }
                else
                {
                    for (int i = 0; i < m_particles.Length; i++)
                    {
                        m_particles[i].transform.position = target.transform.position;
                        m_particleLifetimes[i] = particleLifetime;
                    }
                }
            }
        }
    }
}
