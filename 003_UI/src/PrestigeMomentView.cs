/*
 * Plays a prestige summary popup driven by an Animator. Activate enables it, OnEnable resets the
 * state, and Update polls animator layer 1 for tagged states. When the ready tag appears, Update
 * pulls numbers through prestigeScreenActive, or fills sample values if no handler is set. It then
 * pushes them into the count-up and bonus texts and fires the populate trigger. When the complete
 * tag appears the view disables itself, so the next Activate starts again from GettingReady.
 */
using System;
using GameClient.Localization.UI;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class PrestigeMomentView : MonoBehaviour
{ 
  /// <summary>
  /// The prestigeScreenActive handler fills this in place, and the same instance is reused on every
  /// showing.
  /// </summary>
  public class ViewData
  {
    public int prestigePointsGained;
    public int totalPrestigePoints;
    public double newGoldBonus;
  }

  public CountUpView fansEarnedText;
  public CountUpView totalFansText;
  public LocalizedText newGoldBonusText;

  [NonSerialized] private Animator m_Animator;
  private ViewData m_ViewData = new ViewData();
  public Action<ViewData> prestigeScreenActive;

  private enum EViewState
  {
    GettingReady,
    PrestigeExecuting,
    PrestigeComplete
  }

  [NonSerialized] private EViewState m_ViewState;

  private void OnEnable()
  {
    // The Animator is looked up on each enable and dropped on disable, so it is set whenever
    // Update runs.
    m_Animator = GetComponent<Animator>();
    m_ViewState = EViewState.GettingReady;
  }

  private void OnDisable()
  {
    m_Animator = null;
  }

  private void Update()
  {
    switch (m_ViewState)
    {
      case EViewState.GettingReady:
        AnimatorStateInfo animationState = m_Animator.GetCurrentAnimatorStateInfo(1);
        if (animationState.IsTag("PrestigeReady"))
        {
          // With no handler the view falls back to fixed sample numbers, so the animation can
          // still play on its own.
          if (prestigeScreenActive != null)
          {
            prestigeScreenActive(m_ViewData);
          }
          else
          {
            //debug mode
            m_ViewData.prestigePointsGained = 1337;
            m_ViewData.totalPrestigePoints = 9999999;
            m_ViewData.newGoldBonus = 902.1;
          }
          fansEarnedText.endAmount = m_ViewData.prestigePointsGained;
          totalFansText.endAmount = m_ViewData.totalPrestigePoints;
          // P0 multiplies by 100 and rounds to a whole percent, so a bonus of 0.25 shows as +25
          // with the culture's percent sign.
          newGoldBonusText.SetTemplateText(string.Format("+{0:P0}", m_ViewData.newGoldBonus));
          m_Animator.SetTrigger("StartPrestigeMomentPopulate");
          // Leaving GettingReady here makes the data fetch and the trigger happen once per
          // showing.
          m_ViewState = EViewState.PrestigeExecuting;
        }
        break;
      case EViewState.PrestigeExecuting:
        animationState = m_Animator.GetCurrentAnimatorStateInfo(1);
        if (animationState.IsTag("PrestigeComplete"))
        {
          gameObject.SetActive(false);
          m_ViewState = EViewState.PrestigeComplete;
        }
        break;
      case EViewState.PrestigeComplete:
        // Do nothing
        break;
      default:
        throw new Exception("Invalid prestige moment view state.");
    }
  }

  internal void Activate()
  {
    gameObject.SetActive(true);
  }
}
