/*
 * Stores the id of the last sidekick bought through quick-buy in PersistentData, and queues init
 * and button-click notifications on ViewUpdateEvents for any attached listeners. Rewind resets the
 * stored id.
 */
using UnityEngine;
using UI.Controllers;
using BelroLix.Domain;

namespace UI.Models
{
	public class QuickBuySidekickModel
	{
		private PersistentData m_PersistentData;
		private Scripts.ViewUpdateEvents m_UpdateEvents;

		private string m_LastPurchasedSidekickKey = "last_purchased_sidekick_key";

		public QuickBuySidekickModel(Scripts.ViewUpdateEvents updateEvents, PersistentData persistentData)
		{
			m_UpdateEvents = updateEvents;
			m_PersistentData = persistentData;
		}

		public delegate void OnInit();
		public OnInit onInit;

		public delegate void OnQuickBuyButtonClicked();
		public OnQuickBuyButtonClicked onQuickBuyButtonClicked;

		public int lastPurchasedSidekickId
		{
			// Reads 0 when no purchase has been stored; Rewind also sets it back to 0.
			get{ return m_PersistentData.GetValue(m_LastPurchasedSidekickKey, 0); }
			set{ m_PersistentData.SetValue(m_LastPurchasedSidekickKey, value); }
		}

		public void Rewind()
		{
			lastPurchasedSidekickId = 0;
		}

		/// <summary>
		/// Queues onInit so the view can refresh; nothing is queued if no listener is attached.
		/// </summary>
		public void Init()
		{
			if (onInit != null)
			{
				m_UpdateEvents.AddEvent(() =>
				{
					onInit();
				});
			}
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
	}
}
