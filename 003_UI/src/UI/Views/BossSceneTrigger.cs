/*
 * Forwards calls to BossSceneView and picks an action based on the direction of the sequence. In a
 * reversed sequence, SwapFullScene shows the full scene again and HideBossScene ends the sequence
 * as a boss leave. In a forward sequence, SwapFullScene hides the full scene and HideBossScene
 * does nothing.
 */
using UnityEngine;

namespace UI.Views
{
    public class BossSceneTrigger : MonoBehaviour
    {
        public BossSceneView m_MainView;

        public void TriggerAnimation( BossSceneView.EBossSceenSequence sequence )
        {
            // The reverse flag is not passed here, so a StageIntro started through this method
            // always runs forward.
            m_MainView.StartSequence( sequence );
        }

        public void SwapFullScene()
        {
            if( m_MainView.reverseSequence )
            {
                m_MainView.ShowFullSceneGameObjects();
            }
            else
            {
                m_MainView.HideFullSceneGameObjects();
            }
        }

        public void HideBossScene()
        {
            if( m_MainView.reverseSequence )
            {
                m_MainView.EndSequence( true );
            }
        }
    }
}
