/*
 * Applies hero appearance changes. When the hero model reports a new bandana, guitar or body
 * variation index, the entry at that position in the matching variation data list from the
 * container applies itself to the hero view.
 */
using System.Collections.Generic;
using UI.Models;
using Data;

namespace Gameplay.Controllers
{
	public class HeroController
	{
		private DataContainer m_DataContainer;
		private Gameplay.Views.HeroView m_MainView;

		public HeroController(DataContainer dc, Gameplay.Views.HeroView hv) 
		{
			this.m_DataContainer = dc;
			this.m_MainView = hv;
			
			m_HeroModel.onBandanaVariationChange += OnBandanaVariationChanged;
			m_HeroModel.onGuitarVariationChange += OnGuitarVariationChanged;
			m_HeroModel.onBodyVariationChange += OnBodyVariationChanged;
		}
		
		/// <summary>
		/// Gets the hero model.
		/// </summary>
		/// <value>The hero model.</value>
		private HeroModel m_HeroModel 
		{
			get { return m_DataContainer.heroModel; }
		}
		
		private List<GuitarVariationData> m_GuitarVariationDataList
		{
			get { return m_DataContainer.guitarVariationData; }
		}
		
		private List<BodyVariationData> m_BodyVariationDataList
		{
			get { return m_DataContainer.bodyVariationData; }
		}
		
		private List<BandanaVariationData> m_BandanaVariationDataList
		{
			get { return m_DataContainer.bandanaVariationData; }
		}
		
		/// <summary>
		/// Gives all three parts the same variation index, so bandana, body and guitar stay
		/// matched.
		/// </summary>
		private void SetVariant(int index)
		{
			m_HeroModel.currentBandanaVariationID = index;
			m_HeroModel.currentBodyVariationID = index;
			m_HeroModel.currentGuitarVariationID = index;
		}
		
		/// <summary>
		/// The index from the model event is used directly as a list position. An index outside the
		/// bandana list throws ArgumentOutOfRangeException, and the same holds for the guitar and
		/// body handlers.
		/// </summary>
		public void OnBandanaVariationChanged(int index)
		{
			m_BandanaVariationDataList[index].ApplyVariation(m_MainView);
		}
		
		public void OnGuitarVariationChanged(int index)
		{
			m_GuitarVariationDataList[index].ApplyVariation(m_MainView);
		}
		
		public void OnBodyVariationChanged(int index)
		{
			m_BodyVariationDataList[index].ApplyVariation(m_MainView);
		}
	}
}
