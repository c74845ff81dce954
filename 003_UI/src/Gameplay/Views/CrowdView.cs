/*
 * Manages a fixed list of crowd members. On enable it gives each a random idle animation and
 * random hair for its gender. Each frame a member may switch idles, with a chance that grows with
 * the time since its last switch. SetColor tints the whole list and ShowCrowd sets how many
 * members are active.
 */
using SVGImporter;
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Gameplay.Views
{
    public class CrowdView : MonoBehaviour
    {
        [SerializeField] private List<SVGAsset> m_MaleHairList;
        [SerializeField] private List<SVGAsset> m_FemaleHairList;
        
        [SerializeField] private List<CrowdMemberView> m_CrowdMemberList;

        [SerializeField] private float m_MinIdleTime;
        [SerializeField] private float m_MaxIdleTime;
        [SerializeField] private List<string> m_IdleAnimationNames;

        private void OnEnable()
        {
            Init();
        }

        public void Init()
        {
            ScrambleIdles();
            ScrambleHair();
        }

        public void ScrambleIdles()
        {
            // The int Random.Range excludes its upper bound, so any index into the name list can
            // be drawn. The list needs at least one name.
            m_CrowdMemberList.ForEach(x=>x.ChangeIdle(m_IdleAnimationNames[UnityEngine.Random.Range(0, m_IdleAnimationNames.Count)]));
        }

        public void ScrambleHair()
        {
            // Gender picks the hair list, and each list in use needs at least one entry.
            m_CrowdMemberList.ForEach(x => x.SetHair(x.gender == CrowdMemberView.ECrowdMemberGender.Male ?
                                                        m_MaleHairList[UnityEngine.Random.Range(0, m_MaleHairList.Count)] :
                                                        m_FemaleHairList[UnityEngine.Random.Range(0, m_FemaleHairList.Count)]));
        }

        public void SetColor(Color color)
        {
            m_CrowdMemberList.ForEach(x => x.SetTint(color));
        }

        public void ShowCrowd(int numToShow)
        {
            for(int i=0; i < m_CrowdMemberList.Count; ++i)
            {
                // The comparison is inclusive, so numToShow 3 keeps indexes 0 to 3 active, and 0
                // keeps the first member shown.
                m_CrowdMemberList[i].gameObject.SetActive(i <= numToShow);
            }
        }

        private void Update()
        {
            foreach(var m in m_CrowdMemberList)
            {
                float r = UnityEngine.Random.Range(0.0f, 1.0f);
                // Elapsed time is clamped to the idle range and mapped onto 0 to 1 as the chance
                // for this frame. With min 2, max 10 and 6 seconds elapsed, the chance is 0.5. At
                // or past the max, the member always switches.
                float clampedTime = Mathf.Clamp((float)(DateTime.UtcNow - m.lastTimeIdleChanged).TotalSeconds, m_MinIdleTime, m_MaxIdleTime);
                float normalizedTime = (clampedTime - m_MinIdleTime) / (m_MaxIdleTime - m_MinIdleTime);
                if (r <= normalizedTime)
                {
                    m.ChangeIdle(m_IdleAnimationNames[UnityEngine.Random.Range(0, m_IdleAnimationNames.Count)]);
                }
            }
        }
    }
}
