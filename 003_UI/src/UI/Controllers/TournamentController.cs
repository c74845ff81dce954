using System;
using UI.Models;
using UI.Views;

namespace UI.Controllers
{
    /// <summary>
    /// Wires the tournament button and popups to the tournament model and ranks the player among
    /// opponents for display and reward claiming.
    /// </summary>
    public class TournamentController
    {
        DataContainer m_DataContainer;
        TournamentView m_View;
        /// <summary>
        /// Rank last computed when a leaderboard popup was built; the claim button pays out on this
        /// value, so it must be filled before claiming.
        /// </summary>
        int m_PlayerRank;

        public TournamentController(DataContainer dataContainer, TournamentView view)
        {
            m_DataContainer = dataContainer;
            m_View = view;

            m_View.tournamentButton.onClick.AddListener(OnTournamentButtonClicked);
            m_View.startPopup.confirmButton.onClick.AddListener(StartTournament);
            m_View.startPopup.confirmButton.onClick.AddListener(m_View.startPopup.ClosePopup);
            m_View.finishPopup.claimButton.onClick.AddListener(() => {
                m_TournamentModel.ClaimReward(m_PlayerRank);
            });
            m_View.finishPopup.claimButton.onClick.AddListener(m_View.finishPopup.ClosePopup);
            // Re-evaluated on every model update so the button and countdown track tournament
            // state without polling here.
            m_DataContainer.onModelUpdate += CheckTournamentAvailability;
        }

        UI.Models.TournamentModel m_TournamentModel { get { return m_DataContainer.tournamentModel; } }
        UI.Models.StatTrackingModel m_StatTrackingModel { get { return m_DataContainer.statTrackingModel; } }
        UI.Models.RewindMenuModel m_RewindMenuModel { get { return m_DataContainer.rewindMenuModel; } }
        UI.Models.ProgressionModel m_ProgressionModel { get { return m_DataContainer.progressionModel; } }
        Data.TournamentData m_TournamentData { get { return m_DataContainer.tournamentData; } }
        UI.Models.LeaderboardModel m_LeaderboardModel { get { return m_DataContainer.leaderboardModel; } }

        public void CheckTournamentAvailability()
        {
            // The button stays visible after a tournament ends until the reward is claimed, so a
            // finished but unclaimed prize can still be reached.
            m_View.tournamentButton.gameObject.SetActive(
                m_TournamentModel.newTournamentAvailable || 
                m_TournamentModel.tournamentActive ||
                (m_TournamentModel.tournamentComplete && !m_TournamentModel.rewardClaimed));

            m_View.timerText.gameObject.SetActive(m_TournamentModel.tournamentActive);
            if (m_TournamentModel.tournamentActive)
            {
                m_View.SetTimeRemaining(m_TournamentModel.tournamentEndTime - DateTime.UtcNow);
            }
        }

        private void StartTournament()
        {
            // Difficulty is fixed from the highest gig reached at start time; later progress does
            // not change it for this tournament.
            m_TournamentModel.tournamentDifficultyLevel = (int)m_StatTrackingModel[Data.StatTrackingData.EStatType.HighestGigReached];

            int numPlayers = m_TournamentData.numberOfOpponents;
            var players = new TournamentModel.TournamentOpponent[numPlayers];

            // Returns how many slots were filled with real opponents; the array is expected to
            // hold those from index 0 upward.
            int realPlayers = m_LeaderboardModel.GetOpponents(numPlayers, ref players);

            // Only the remaining slots from realPlayers onward are generated, so real opponents
            // are never overwritten.
            if ((numPlayers - realPlayers) > 0)
            {
                // If we are short on players, fill in the rest with artificial players
                m_TournamentModel.GenerateArtificialOpponents(realPlayers, (int)m_StatTrackingModel[Data.StatTrackingData.EStatType.HighestGigReached], ref players);
            }

            // Starts with a full array of numberOfOpponents entries, real and generated combined.
            m_TournamentModel.StartTournament(players);
        }


        private void OnTournamentButtonClicked()
        {
            if (m_TournamentModel.tournamentActive)
            {
                m_DataContainer.telemetryModel.TournamentLeaderboard();
                m_View.statusPopupView.SetTimeRemaining(m_TournamentModel.tournamentEndTime.Subtract(DateTime.UtcNow));

                // Ranking below relies on opponents being ordered by level, highest first, so this
                // sort must run before the loop.
                m_TournamentModel.SortOppoenentList();

                m_View.statusPopupView.ClearItems();

                int numTiedPlayers = 0; //number of tied players 
                int currentTieIndex = 0; // Represents the index of the "ranking value" for which the current number of players have tied
                int currentCheckedRank = 0;

                bool foundPlayer = false;

                int playerMaxLevel = m_TournamentModel.playerMaxLevel;

                // Starts above any level so the first entry always counts as a new score and gets
                // rank 1.
                int previousLevel = int.MaxValue;

                int playerTournamentRankChange = 0; // 0 = N/A, positive = improved rank, negative = gone down in rank

                // Competition ranking: tied scores share a rank and the next distinct score skips
                // ahead. Levels 10, 8, 8, 5 give ranks 1, 2, 2, 4.
                for (int i = 0; i < m_TournamentModel.opponents.Length; i++)
                {
                    // Opponent levels are derived from elapsed tournament seconds, so the same
                    // opponent can score differently on each opening.
                    int elapsedSeconds = (int)m_TournamentModel.elapsedTournamentTime.TotalSeconds;
                    int opponentLevel = m_TournamentModel.opponents[i].GetLevel(elapsedSeconds);


                    // The player is inserted just before the first opponent they match or beat, so
                    // on a tie the player is listed above that opponent.
                    if (!foundPlayer && playerMaxLevel >= opponentLevel)
                    {
                        // **** Player ****
                        //if previous value was different

                        // SKIPPED THIS USER - SETTING CurrentTieIndex FORCES A SKIP OF A NUMBER EQUAL TO THE CURRENT NUMBER OF TIED PLAYERS
                        if (playerMaxLevel < previousLevel)
                        {
                            // A new lower score advances the rank by one plus the ties held so
                            // far; after two tied entries the next rank jumps by 3... by 1 +
                            // numTiedPlayers.
                            currentTieIndex += 1 + numTiedPlayers;
                            numTiedPlayers = 0; // Always set to zero after a skip
                        }
                        // TIED USER - SETTING numTiedPlayers FORCES A SKIP WHEN SCORE VALUES DIFFER
                        else
                        {
                            numTiedPlayers++;
                        }

                        currentCheckedRank = currentTieIndex;

                        m_PlayerRank = currentCheckedRank;

                        // Calculate tournament rank change
                        playerTournamentRankChange = m_TournamentModel.playersPreviousTournamentRank == 0 ? 0 : m_TournamentModel.playersPreviousTournamentRank - m_PlayerRank;
                        // Saving the rank here means opening the popup twice in a row shows a
                        // change of 0 the second time.
                        m_TournamentModel.playersPreviousTournamentRank = m_PlayerRank;

                        previousLevel = playerMaxLevel;

                        //add player for display
                        m_View.statusPopupView.AddNewItemView(
                            currentCheckedRank,
                            GetPlayerName(),
                            playerMaxLevel.ToString(),
                            true,
                            playerTournamentRankChange);

                        foundPlayer = true;
                    }

                    // SKIPPED THIS USER - SETTING CURRENTRANK FORCES A SKIP OF A NUMBER EQUAL TO THE CURRENT NUMBER OF TIED PLAYERS
                    if (opponentLevel < previousLevel)
                    {
                        currentTieIndex += 1 + numTiedPlayers;
                        numTiedPlayers = 0; // Always set to zero after a skip
                    }
                    // TIED USER - SETTING numTiedPlayers FORCES A SKIP WHEN SCORE VALUES DIFFER
                    else
                    {
                        numTiedPlayers++;
                    }

                    currentCheckedRank = currentTieIndex;

                    previousLevel = opponentLevel;

                    // Calculate tournament rank change
                    playerTournamentRankChange = m_TournamentModel.opponents[i].previousRank != 0 ? m_TournamentModel.opponents[i].previousRank - currentCheckedRank : 0;
                    // Each opponent's rank is written back so the next opening can show its
                    // movement.
                    m_TournamentModel.opponents[i].previousRank = currentCheckedRank;


                    m_View.statusPopupView.AddNewItemView(
                        currentCheckedRank,
                        m_TournamentModel.opponents[i].opponentName,
                        opponentLevel.ToString(),
                        false,
                        playerTournamentRankChange);
                }

                //this means that they have the same score as the lowest player and
                //will show up on the bottom of the leaderboard
                if (!foundPlayer)
                {
                    // **** Player ****
                    //if previous value was different
                    if (playerMaxLevel < previousLevel)
                    {
                        currentTieIndex += 1 + numTiedPlayers;
                        numTiedPlayers = 0; // Always set to zero after a skip
                    }
                    else
                    {
                        numTiedPlayers++;
                    }

                    currentCheckedRank = currentTieIndex;

                    m_PlayerRank = currentCheckedRank;

                    // Calculate tournament rank change
                    playerTournamentRankChange = m_TournamentModel.playersPreviousTournamentRank == 0 ? 0 : m_TournamentModel.playersPreviousTournamentRank - m_PlayerRank;
                    m_TournamentModel.playersPreviousTournamentRank = m_PlayerRank;

                    previousLevel = playerMaxLevel;

                    //add player for display
                    m_View.statusPopupView.AddNewItemView(
                        currentCheckedRank,
                        GetPlayerName(),
                        playerMaxLevel.ToString(),
                        true,
                        playerTournamentRankChange);
                }

                m_View.statusPopupView.OpenPopup();
            }

            else if (m_TournamentModel.newTournamentAvailable)
            {
                // Prizes shown before start come from static tournament data, not from the model.
                m_View.startPopup.SetPrizes(
                    m_TournamentData.firstPrize,
                    m_TournamentData.secondPrize,
                    m_TournamentData.thirdPrize);
                
                m_View.startPopup.OpenPopup();
            }

            else if (m_TournamentModel.tournamentComplete && !m_TournamentModel.rewardClaimed)
            {
                // Repeats the active-tournament ranking into the finish popup; both blocks must
                // stay in step so the rank shown matches the rank claimed.
                m_TournamentModel.SortOppoenentList();

                m_View.finishPopup.ClearItems();

                int numTiedPlayers = 0; //number of tied players 
                int currentTieIndex = 0; // Represents the index of the "ranking value" for which the current number of players have tied
                int currentCheckedRank = 0;

                bool foundPlayer = false;

                int playerMaxLevel = m_TournamentModel.playerMaxLevel;

                int previousLevel = int.MaxValue;

                int playerTournamentRankChange = 0; // 0 = N/A, positive = improved rank, negative = gone down in rank

                for (int i = 0; i < m_TournamentModel.opponents.Length; i++)
                {
                    int elapsedSeconds = (int)m_TournamentModel.elapsedTournamentTime.TotalSeconds;
                    int opponentLevel = m_TournamentModel.opponents[i].GetLevel(elapsedSeconds);


                    if (!foundPlayer && playerMaxLevel >= opponentLevel)
                    {
                        // **** Player ****
                        //if previous value was different

                        // SKIPPED THIS USER - SETTING CurrentTieIndex FORCES A SKIP OF A NUMBER EQUAL TO THE CURRENT NUMBER OF TIED PLAYERS
                        if (playerMaxLevel < previousLevel)
                        {
                            currentTieIndex += 1 + numTiedPlayers;
                            numTiedPlayers = 0; // Always set to zero after a skip
                        }
                        // TIED USER - SETTING numTiedPlayers FORCES A SKIP WHEN SCORE VALUES DIFFER
                        else
                        {
                            numTiedPlayers++;
                        }

                        currentCheckedRank = currentTieIndex;

                        m_PlayerRank = currentCheckedRank;

                        // Calculate tournament rank change
                        playerTournamentRankChange = m_TournamentModel.playersPreviousTournamentRank == 0 ? 0 : m_TournamentModel.playersPreviousTournamentRank - m_PlayerRank;
                        m_TournamentModel.playersPreviousTournamentRank = m_PlayerRank;

                        previousLevel = playerMaxLevel;

                        //add player for display
                        m_View.finishPopup.AddNewItemView(
                            currentCheckedRank,
                            GetPlayerName(),
                            playerMaxLevel.ToString(),
                            true,
                            playerTournamentRankChange);

                        foundPlayer = true;
                    }

                    // SKIPPED THIS USER - SETTING CURRENTRANK FORCES A SKIP OF A NUMBER EQUAL TO THE CURRENT NUMBER OF TIED PLAYERS
                    if (opponentLevel < previousLevel)
                    {
                        currentTieIndex += 1 + numTiedPlayers;
                        numTiedPlayers = 0; // Always set to zero after a skip
                    }
                    // TIED USER - SETTING numTiedPlayers FORCES A SKIP WHEN SCORE VALUES DIFFER
                    else
                    {
                        numTiedPlayers++;
                    }

                    currentCheckedRank = currentTieIndex;

                    previousLevel = opponentLevel;

                    // Calculate tournament rank change
                    playerTournamentRankChange = m_TournamentModel.opponents[i].previousRank != 0 ? m_TournamentModel.opponents[i].previousRank - currentCheckedRank : 0;
                    m_TournamentModel.opponents[i].previousRank = currentCheckedRank;


                    m_View.finishPopup.AddNewItemView(
                        currentCheckedRank,
                        m_TournamentModel.opponents[i].opponentName,
                        opponentLevel.ToString(),
                        false,
                        playerTournamentRankChange);
                }

                //this means that they have the same score as the lowest player and
                //will show up on the bottom of the leaderboard
                if (!foundPlayer)
                {
                    // **** Player ****
                    //if previous value was different
                    if (playerMaxLevel < previousLevel)
                    {
                        currentTieIndex += 1 + numTiedPlayers;
                        numTiedPlayers = 0; // Always set to zero after a skip
                    }
                    else
                    {
                        numTiedPlayers++;
                    }

                    currentCheckedRank = currentTieIndex;

                    m_PlayerRank = currentCheckedRank;

                    // Calculate tournament rank change
                    playerTournamentRankChange = m_TournamentModel.playersPreviousTournamentRank == 0 ? 0 : m_TournamentModel.playersPreviousTournamentRank - m_PlayerRank;
                    m_TournamentModel.playersPreviousTournamentRank = m_PlayerRank;

                    previousLevel = playerMaxLevel;

                    //add player for display
                    m_View.finishPopup.AddNewItemView(
                        currentCheckedRank,
                        GetPlayerName(),
                        playerMaxLevel.ToString(),
                        true,
                        playerTournamentRankChange);
                }

                // Prize and threshold use the rank just computed, which is also the rank the claim
                // button later sends.
                m_View.finishPopup.SetPrize(
                    m_TournamentModel.GetPrize(m_PlayerRank),
                    m_TournamentModel.GetThreshold(m_PlayerRank));

                m_View.finishPopup.OpenPopup();
            }
        }

        /// <summary>
        /// Prefers the social network name, then the platform user name, and otherwise a localized
        /// placeholder.
        /// </summary>
        string GetPlayerName()
        {
            MSDK.msdk_NetworkId connection = MSDK.msdk_NetworkId.MN_SOCIAL;

            if (MSDK.SocialConnection_IsConnected(connection) == MSDK.MSDK_TRUE)
            {
                return MSDK.SocialConnection_GetInfo(connection).username;
            }
            else if (UnityEngine.Social.localUser.authenticated)
            {
                return UnityEngine.Social.localUser.userName;
            }

            return HfxLocalization.UI.TextLocalizationHelper.ExpandLocPlaceholders("$[461]");
        }
    }
}
