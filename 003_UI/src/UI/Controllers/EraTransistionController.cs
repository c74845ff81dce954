/*
 * Shows the era transition overlay with the new era's name whenever the era transition model
 * fires, and hides it when the view reports that it is done. It also keeps the transportation
 * image in step with the perks the view lists, refreshing it whenever one of them unlocks. With a
 * null view, nothing is wired.
 */
namespace UI.Controllers {
    using UnityEngine;
    using UI.Models;
    using UI.Views;
	using System.Collections.Generic;

	public class EraTransistionController {
		private DataContainer m_DataContainer;

		private EraTransistionView m_EraTransistionView;

		private List<PerkModel> m_TransportationModelList;

		public EraTransistionController(DataContainer dataContainer, EraTransistionView eraTransView) {
			m_DataContainer = dataContainer;

		    if (null != eraTransView) {
				m_EraTransistionView = eraTransView;
		        eraTransView.Init (OnEraTransistionDone);

				m_EraTransitionModel.onTriggerEraTransition += SetNewEra;

				m_TransportationModelList = new List<PerkModel>();

				for (int i = 0; i < m_EraTransistionView.transportationChangingPerks.Count; i++)
				{
					// Matches each perk the view lists to its model by perkData. Find yields null
					// when no model matches.
					m_TransportationModelList.Add(m_PerkModelList.Find(x => x.perkData == m_EraTransistionView.transportationChangingPerks[i]));
				}

				// Every listed perk redraws the image when it unlocks.
				m_TransportationModelList.ForEach(x => x.onPerkUnlocked += (int id) =>
				{
					SetTransportation();
				});
		    }
		}

		private List<PerkModel> m_PerkModelList {
			get {
				return m_DataContainer.perkModelList;
			}
		}

		private ProgressionModel m_ProgressionModel {
			get {
				return m_DataContainer.progressionModel;
			}
		}

		private EraTransitionModel m_EraTransitionModel {
			get {
				return m_DataContainer.eraTransitionModel;
			}
		}

		/// <summary>
		/// The first listed perk still at level 0 or below picks the sprite at its own index, for
		/// example levels 1, 0, 0 give sprite 1. Once all are unlocked, the last sprite is used.
		/// </summary>
		private void SetTransportation()
		{
			for (int i = 0; i < m_TransportationModelList.Count; i++)
			{
				if (m_TransportationModelList[i].level <= 0)
				{
					m_EraTransistionView.transportationImage.overrideSprite = m_EraTransistionView.transportationSprites[i];
					return;
				}
			}

			m_EraTransistionView.transportationImage.overrideSprite = m_EraTransistionView.transportationSprites[m_EraTransistionView.transportationSprites.Count - 1];
		}

		private void SetNewEra(string eraName) {

		    m_EraTransistionView.UpdateEraText(eraName);

			// Turns the view and text off before turning them on, so both go through reactivation
			// even if the overlay is already showing.
			m_EraTransistionView.gameObject.SetActive(false);
	        m_EraTransistionView.eraText.gameObject.SetActive(false);

			m_EraTransistionView.gameObject.SetActive(true);
			m_EraTransistionView.eraText.gameObject.SetActive(true);
		}

		private void OnEraTransistionDone() {
			m_EraTransistionView.gameObject.SetActive(false);
			m_EraTransistionView.eraText.gameObject.SetActive(false);
		}
	}
}
