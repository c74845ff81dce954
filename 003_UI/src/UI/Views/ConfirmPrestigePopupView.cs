/*
 * Prestige confirmation popup that formats its body from a template and forwards cancel and
 * confirm presses to optional Action callbacks. Confirm also sets the Animator's ticket-rip
 * trigger. Update polls the base layer until it reaches a state tagged "Complete", then raises
 * ticketRipComplete once per enable.
 */
using System;

using UnityEngine;

using GameClient.Localization.UI;
using HfxLocalization.UI;

namespace UI.Views
{
    [RequireComponent(typeof(Animator))]
	public class ConfirmPrestigePopupView : PopupBaseView
	{
		public LocalizedText bodyText;

		public Action canceledPressed;
		public Action confirmPressed;
		public Action ticketRipComplete;

		[MultilineAttribute]
		public string prestigeMessage;

		[NonSerialized]
		private Animator m_TicketAnimator;
		[NonSerialized]
		private bool m_TicketRipComplete;

		protected void OnEnable()
		{
			m_TicketAnimator = GetComponent<Animator>();
			// Cleared on each enable so the rip-complete callback can fire again after the popup
			// is reopened.
			m_TicketRipComplete = false;
		}

		protected void OnDisable()
		{
			m_TicketAnimator = null;
		}

		public void SetPrestigeReward(string reward, string presitgePointPower)
		{
			bodyText.SetTemplateText( string.Format (TextLocalizationHelper.ExpandLocPlaceholders (prestigeMessage), reward, presitgePointPower) );
		}

		public void ConfirmedPressed()
		{
			m_TicketAnimator.SetTrigger("StartTicketRip");
			if(confirmPressed != null)
			{
				confirmPressed.Invoke();
			}
		}

		public void CanceledPressed()
		{
			if (canceledPressed != null)
			{
				canceledPressed.Invoke();
			}
		}

		protected void Update()
		{
			// Only layer 0 is checked; the flag keeps the callback from repeating while the
			// Animator stays in the tagged state.
			if (!m_TicketRipComplete)
			{
				if (m_TicketAnimator.GetCurrentAnimatorStateInfo(0).IsTag("Complete"))
				{
					if(ticketRipComplete != null)
					{
						ticketRipComplete.Invoke();
					}
					m_TicketRipComplete = true;
				}
			}
		}
	}

}
