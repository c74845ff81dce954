/*
 * Shows era text for a fixed time: each enable starts a coroutine that waits secondsToShow and
 * then calls the callback stored by Init.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using GameClient.Localization.UI;

namespace UI.Views
{
	
	public class EraTransistionView : MonoBehaviour
	{
		public LocalizedText eraText;
		public UnityEngine.UI.Image transportationImage;


		public List<Data.PerkData> transportationChangingPerks;
		public List<Sprite> transportationSprites;
		
		public float secondsToShow = 10f;
		
		private Callback m_OnTransistionDone;
		
		public void Init(Callback OnTransistionDone)
		{
			bool somethingIsMissing = false;
			
			if (null == eraText)
			{
				somethingIsMissing = true;
			}
			
			// If eraText is unassigned, Init returns without storing the callback, so the wait
			// ends without any call.
			if (somethingIsMissing)
			{
				return;
			}
			m_OnTransistionDone = OnTransistionDone;
		}
		
		
		IEnumerator ShowTransistion()
		{
			yield return new WaitForSeconds (secondsToShow);
			
			// The callback is read after the wait, so Init can still be called while the coroutine
			// is waiting.
			if (m_OnTransistionDone != null)
				m_OnTransistionDone();
		}
		
		public void UpdateEraText(string eraTextToDisplay)
		{
			eraText.SetTemplateText (eraTextToDisplay);
		}
		
		void OnEnable()
		{
			StartCoroutine(ShowTransistion ());
		}
		
		void OnDisable()
		{
		} 
		public delegate void Callback();
	}
}
