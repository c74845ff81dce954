/*
 * Flashes a bandmate's view whenever a sidekick levels up. Each sidekick's onSidekickLeveledUp is
 * wired to TriggerFlash, and the index it passes selects the flash view. The caller's list is kept
 * as is, not copied, and must line up with those indices.
 */
using UI.Models;
using UI.Views;
using System.Collections.Generic;

namespace UI.Controllers
{
    public class HeroTintController
    {
        private List<CharacterFlashView> m_BandmateFlashes;

        public HeroTintController(DataContainer dataContainer, List<CharacterFlashView> flashViews)
        {
            m_BandmateFlashes = flashViews;

            var sidekickModelList = dataContainer.sidekickModelList;
            for (var i = 0; i != sidekickModelList.Count; ++i)
            {
                sidekickModelList[i].onSidekickLeveledUp += TriggerFlash;
            }
        }

        void TriggerFlash(int bandmateIndex)
        {
            m_BandmateFlashes[bandmateIndex].TriggerFlash();
        }
    }
}
