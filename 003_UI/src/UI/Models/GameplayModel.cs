/*
 * Holds the current gameplay state and, each time it changes, resets enemy or boss health for the
 * new state and notifies listeners. Main-game states take their level from
 * ProgressionModel.stageProgression and dungeon states from DailyDungeonModel.difficultyLevel.
 * Whether play resumes in Progression or Grind depends on whether the stage's battleProgression is
 * still below enemiesPerStage.
 */
namespace UI.Models
{
    using Gameplay.Models;
    using BelroLix.Domain;
    using Scripts;
    using UnityEngine;

    /// <summary>
    /// Gameplay model.
    /// </summary>
    public class GameplayModel
    {
        private DataContainer m_DataContainer;
        private PersistentData m_PersistentData;
        private ViewUpdateEvents m_UpdateEvents;

        public GameplayModel(DataContainer dataContainer, PersistentData persistentData, ViewUpdateEvents updateEvents)
        {
            m_DataContainer = dataContainer;
            m_PersistentData = persistentData;
            m_UpdateEvents = updateEvents;
        }

        #region Events

        public delegate void OnGameplayStateChangedEvent(EGameplayState newState);

        public OnGameplayStateChangedEvent onGameplayStateChanged;

        #endregion Events

        #region Properties

        public EGameplayState currentState { get; private set; }

        private string someKey = "someKey";

        private bool someBool { get { return m_PersistentData.GetValue(someKey, false); } }
        private ProgressionModel m_ProgressionModel { get { return m_DataContainer.progressionModel; } }
        private DailyDungeonModel m_DailDungeonModel { get { return m_DataContainer.dailyDungeonModel; } }
        private EnemyModel m_EnemyModel { get { return m_DataContainer.enemyModel; } }

        /// <summary>
        /// The two daily states count as in the dungeon; EnemyModel uses this to choose which level
        /// sizes gold drops.
        /// </summary>
        public bool inDungeon { get { return currentState == EGameplayState.DailyProgression || currentState == EGameplayState.DailyBoss; } }

        #endregion Properties

        public void Init()
        {
            SetGameplayState(m_ProgressionModel.battleProgression < m_ProgressionModel.enemiesPerStage ? EGameplayState.Progression : EGameplayState.Grind);
        }

        public void Rewind()
        {
            // Always returns to Progression, whatever the battle progression.
            SetGameplayState(EGameplayState.Progression);
        }

        public void SetGameplayState(EGameplayState state)
        {
            // The state is stored before health is set because EnemyModel reads currentState when
            // killOnSpawn makes it deal damage and pay out at once.
            currentState = state;
            switch (currentState)
            {
                case EGameplayState.Progression:
                case EGameplayState.Grind:
                    m_EnemyModel.SetEnemyHealth(m_ProgressionModel.stageProgression);
                    break;

                case EGameplayState.MiniBoss:
                case EGameplayState.MainBoss:
                    m_EnemyModel.SetBossHealth(m_ProgressionModel.stageProgression);
                    break;

                case EGameplayState.DailyProgression:
                    m_EnemyModel.SetEnemyHealth(m_DailDungeonModel.difficultyLevel);
                    break;

                case EGameplayState.DailyBoss:
                    m_EnemyModel.SetBossHealth(m_DailDungeonModel.difficultyLevel);
                    break;

                default:
                    // An unknown state is still stored and still reported to listeners; only the
                    // health reset is skipped.
                    Debug.LogError("Invalid Gameplay State");
                    break;
            }
            if (onGameplayStateChanged != null)
            {
                m_UpdateEvents.AddEvent(() => onGameplayStateChanged(state));
            }
        }

        public void OnFightBoss()
        {
            // Every fifth stage is a main boss. Example: stage 10 gives MainBoss, stage 7 gives
            // MiniBoss.
            SetGameplayState((m_ProgressionModel.stageProgression % 5) == 0 ? EGameplayState.MainBoss : EGameplayState.MiniBoss);
        }

        public void OnLeaveBoss()
        {
            m_DataContainer.telemetryModel.BossFightExited();
            // Leaving from either daily state goes through LeaveDungeon, which also restores the
            // era and crowd before picking the main-game state.
            if (currentState == EGameplayState.DailyBoss || currentState == EGameplayState.DailyProgression)
            {
                m_DailDungeonModel.LeaveDungeon();
            }
            else
            {
                SetGameplayState(m_ProgressionModel.battleProgression < m_ProgressionModel.enemiesPerStage ? EGameplayState.Progression : EGameplayState.Grind);
            }
        }
    }
}
