/*
 * Passes quick-buy hero button clicks to a subscribed listener by queuing the callback on
 * ViewUpdateEvents; nothing is queued when no listener is attached.
 */
using UnityEngine;
using UI.Controllers;

namespace UI.Models
{
	public class QuickBuyHeroModel
	{
		private Scripts.ViewUpdateEvents m_UpdateEvents;

		public QuickBuyHeroModel(Scripts.ViewUpdateEvents updateEvents)
		{
			m_UpdateEvents = updateEvents;
		}

		public void SendButtonClickedEvent()
		{
			if (onQuickBuyButtonClicked != null)
			{
				m_UpdateEvents.AddEvent(() =>
				{
					onQuickBuyButtonClicked();
				});
			}
		}

		public delegate void OnQuickBuyButtonClicked();
		public OnQuickBuyButtonClicked onQuickBuyButtonClicked;
	}
}
