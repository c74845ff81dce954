/*
 * Forwards perk model events to the stage view. Each perk's flash event makes the view flash the
 * numbered part, and its unlock event makes the view show that part for good. The subscriptions
 * are made once, in the constructor, for every perk model in the container.
 */
using System.Collections.Generic;
using UnityEngine;
using UI.Models;
using UI.Views;

namespace UI.Controllers
{
	public class StageController 
	{
        private DataContainer m_DataContainer;
        private StageView m_View;

        private List<PerkModel> m_PerkModelList { get { return m_DataContainer.perkModelList; } }

		public StageController (DataContainer dc, StageView view)
		{
            m_DataContainer = dc;
            m_View = view;

            // Part numbers come from the perk events themselves, not from the loop index.
            for ( int i = 0 ; i < m_PerkModelList.Count ; ++i )
            {
                PerkModel model = m_PerkModelList[ i ];
                model.onPerkFlash += OnPerkVisible;
                model.onPerkUnlocked += OnPartUnlocked;
            }
		}

        void OnPerkVisible ( int partNumber )
        {
            m_View.FlashPart ( partNumber );
        }

        void OnPartUnlocked ( int partNumber )
        {
            m_View.ShowPart ( partNumber );
        }
	}
}
