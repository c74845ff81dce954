/*
 * Shows one leaderboard row: the rank as "N.", plus the name and level. All three are tinted with
 * playerColor for the local player or opponentColor otherwise, and one of three trend icons is
 * chosen by the sign of levelChange.
 */
using GameClient.Localization.UI;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    public class TournamentStatusItemView : MonoBehaviour
    {
        public Color playerColor;
        public Color opponentColor;

        public LocalizedText rankText;
        public LocalizedText nameText;
        public LocalizedText levelText;
        public Image noChangeIcon;
        public Image risingIcon;
        public Image fallingIcon;

        public void SetItem(int rank, string name, string level, bool isPlayer, int levelChange)
        {
            // The same colour choice is repeated for each of the three text fields.
            rankText.color = (true == isPlayer ? playerColor : opponentColor);
            rankText.SetTemplateText(string.Format("{0}.", rank));
            nameText.color = (true == isPlayer ? playerColor : opponentColor);
            nameText.SetTemplateText(name);
            levelText.color = (true == isPlayer ? playerColor : opponentColor);
            levelText.SetTemplateText(level);

            // Only the sign of levelChange counts, not its size, and exactly one icon stays
            // active. A negative value shows falling, positive shows rising, and zero shows no
            // change; for example, -2 shows falling.
            if (levelChange < 0)
            {
                risingIcon.gameObject.SetActive(false);
                noChangeIcon.gameObject.SetActive(false);
                fallingIcon.gameObject.SetActive(true);
            }
            else if (levelChange > 0)
            {
                risingIcon.gameObject.SetActive(true);
                noChangeIcon.gameObject.SetActive(false);
                fallingIcon.gameObject.SetActive(false);
            }
            else
            {
                risingIcon.gameObject.SetActive(false);
                noChangeIcon.gameObject.SetActive(true);
                fallingIcon.gameObject.SetActive(false);
            }
        }
    }
}
