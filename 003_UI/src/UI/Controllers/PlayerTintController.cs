/*
 * Flashes every view in the given list each time the hero model raises onLevelChangedEvent; the
 * list is the caller's own object, so later changes to it show up here.
 */
using UI.Models;
using UI.Views;
using System.Collections.Generic;

namespace UI.Controllers
{
    public class PlayerTintController
    {
        private List<CharacterFlashView> m_Flashes;

        public PlayerTintController(DataContainer dataContainer, List<CharacterFlashView> views)
        {
            m_Flashes = views;
            dataContainer.heroModel.onLevelChangedEvent += TriggerFlash;
        }

        void TriggerFlash()
        {
            for (int i = 0; i < m_Flashes.Count; ++i)
                m_Flashes[i].TriggerFlash();
        }
    }
}
