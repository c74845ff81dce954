/*
 * Lets a crowd member's hair art, tint and idle animation be changed, and records in UTC when the
 * idle last changed so a caller can time the next switch.
 */
using System;
using System.Collections.Generic;
using SVGImporter;
using UnityEngine;

namespace Gameplay.Views
{
    public class CrowdMemberView : MonoBehaviour
    {
        public enum ECrowdMemberGender
        {
            Male,
            Female
        }

        [SerializeField] private SVGRenderer m_Hair;

        [SerializeField] private float m_TintAmount;

        [NonSerialized] public DateTime lastTimeIdleChanged;

        public ECrowdMemberGender gender;

        /// <summary>
        /// The Animator is fetched with GetComponent on every access, not cached.
        /// </summary>
        private Animator m_Animator { get { return GetComponent<Animator>(); } }

        public void SetHair(SVGAsset newHair)
        {
            m_Hair.vectorGraphics = newHair;
        }

        public void SetTint(Color color)
        {
            var svgRenderers = new List<SVGRenderer>( GetComponentsInChildren<SVGRenderer>(true) );
            // Tint amount 0 keeps white, 1 applies the full color, and 0.5 lands halfway. Inactive
            // child renderers are tinted too.
            svgRenderers.ForEach(x => x.color = Color.Lerp(Color.white, color, m_TintAmount));
        }

        public void ChangeIdle(string idleName)
        {
            // Each idle starts at a random normalized time on layer 0, so members playing the same
            // idle do not move in step.
            m_Animator.Play( idleName, 0, UnityEngine.Random.Range( 0.0f, 1.0f ) );
            lastTimeIdleChanged = DateTime.UtcNow;
        }
    }
}
