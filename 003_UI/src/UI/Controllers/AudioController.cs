/*
 * Serves the audio view in two ways. It answers the view's request for a loop index with the index
 * of the highest purchased sidekick, and it strums on each damage event the player causes.
 */
namespace  UI.Controllers
{
    public sealed class AudioController
    {
        private DataContainer _dataContainer;
        private AudioView _audioView;

        public AudioController(DataContainer dataContainer, AudioView view)
        {
            _dataContainer = dataContainer;
            _audioView = view;

            view.onNextLoopIndex += SelectLoopIndex;
            view.enabled = true;
            _dataContainer.enemyModel.takeDamageEvent += TapEffect;
        }

        /// <summary>
        /// Scans from the end of the list. With sidekicks 0 and 2 of 4 purchased it returns 2, and
        /// with none purchased it returns -1.
        /// </summary>
        private int SelectLoopIndex()
        {
            var sidekickModelList = _dataContainer.sidekickModelList;
            for (int i = sidekickModelList.Count - 1; i >= 0; i--)
            {
                if (!sidekickModelList[i].isPurchased)
                    continue;
                return i;
            }
            return -1;
        }

        private void TapEffect(double dmg, bool isCrit, bool isPlayer)
        {
            if (isPlayer) _audioView.Strum();
        }
    }
}
