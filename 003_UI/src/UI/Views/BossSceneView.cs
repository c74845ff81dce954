/*
 * Drives a boss scene made of stage, boss, hero and flare animators. Going forward activates each
 * object; going in reverse plays each one's "Outtro" state. Only a StageIntro step sets
 * reverseSequence, so the later steps follow the direction chosen there. EndSequence turns all
 * four objects off, shows the full scene again, and for a boss leave invokes
 * gameplayView.triggerLeaveBoss. bossAnimator is not serialized, so code must assign it before
 * BossIntro or EndSequence.
 */
using UnityEngine;

namespace UI.Views
{
    public class BossSceneView : MonoBehaviour
    {
        public enum EBossSceenSequence
        {
            StageIntro = 0,
            BossIntro = 1,
            HeroIntro = 2,
            BurstFlare = 3,
        }

        public Animator stageAnimator;
        [System.NonSerialized]
        public Animator bossAnimator;
        public Animator heroAnimator;
        public Animator flareAnimator;
        public GameObject fullSceneGameObjects;
        public GameplayView gameplayView;
        [System.NonSerialized]
        public bool reverseSequence = false;

        public void StartSequence( EBossSceenSequence sequence, bool reverse = false)
        {
            switch( sequence )
            {
                case EBossSceenSequence.StageIntro:
                    // The reverse argument is read only here. For the other steps it is ignored
                    // and the stored flag decides.
                    reverseSequence = reverse;
                    if( reverseSequence )
                    {
                        stageAnimator.Play( "Outtro" );
                    }
                    else
                    {
                        stageAnimator.gameObject.SetActive( true );
                    }
                    break;

                case EBossSceenSequence.BossIntro:
                    if(reverseSequence)
                    {
                        bossAnimator.Play( "Outtro" );
                    }
                    else
                    {
                        bossAnimator.gameObject.SetActive( true );
                    }
                    break;

                case EBossSceenSequence.HeroIntro:
                    if( reverseSequence )
                    {
                        heroAnimator.Play( "Outtro" );
                    }
                    else
                    {
                        heroAnimator.gameObject.SetActive( true );
                    }
                    break;

                case EBossSceenSequence.BurstFlare:
                    // A reversed BurstFlare does nothing. The flare object is turned off only by
                    // EndSequence.
                    if( !reverseSequence )
                    {
                        flareAnimator.gameObject.SetActive( true );
                    }
                    break;
            }
        }

        public void ShowFullSceneGameObjects()
        {
            fullSceneGameObjects.SetActive( true );
        }

        public void HideFullSceneGameObjects()
        {
            fullSceneGameObjects.SetActive( false );
        }

        public void EndSequence( bool wasLeaveBoss = false)
        {
            stageAnimator.gameObject.SetActive( false );
            bossAnimator.gameObject.SetActive( false );
            heroAnimator.gameObject.SetActive( false );
            flareAnimator.gameObject.SetActive( false );
            // The full scene objects are turned back on whichever way the sequence ran.
            fullSceneGameObjects.SetActive( true );
            if(wasLeaveBoss && gameplayView.triggerLeaveBoss != null)
            {
                gameplayView.triggerLeaveBoss.Invoke();
            }
        }
    }
}
