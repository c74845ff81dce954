/*
 * Sets enemy animator triggers from the mouse: a left press sets the hit reaction once, and
 * holding the right button sets death every frame.
 */
using UnityEngine;

public class AnimationTest : MonoBehaviour
{
    public Animator enemyAnimator;
    public Animator playerAnimator;

    private void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            enemyAnimator.SetTrigger("OnHitReact");
        }
        
        if (Input.GetMouseButton(1))
        {
            enemyAnimator.SetTrigger("OnDeath");
        }
    }
}
