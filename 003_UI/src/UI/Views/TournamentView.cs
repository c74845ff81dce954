/*
 * Holds the tournament button and its three popups. It mirrors the remaining time into both the
 * on-screen timer text and the status popup.
 */
using GameClient.Localization.UI;
using HfxLocalization.UI;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Views
{
    public class TournamentView : MonoBehaviour
    {
        public Button tournamentButton;
        public TournamentStatusPopupView statusPopupView;
        public TournamentStartPopup startPopup;
        public TournamentFinishPopup finishPopup;

        public Text timerText;

        public void SetTimeRemaining(TimeSpan timeLeft)
        {
            // This uses the same HH:MM:SS format as the status popup, so days are left out here
            // too.
            timerText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds);
            statusPopupView.SetTimeRemaining(timeLeft);
        }
    }
}
