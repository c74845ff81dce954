/*
 * Controls one sidekick's on-screen view, chosen by an index into the container's sidekick model
 * and data lists. The view's attack callback deals the sidekick's strike damage to the enemy
 * model. Purchase and attack-speed events from the model refresh the view. Taps play a sound and
 * flag the view for its tapped effect, except during boss states.
 */
using UnityEngine;

using Gameplay;
using Data;
using UI.Models;
using UI.Views;
using Extensions;


namespace UI.Controllers
{
    public class SidekickController
    {
        /// <summary>
        /// Index into both sidekickModelList and sidekickDataList, which the properties below
        /// re-read on each access.
        /// </summary>
        private int m_HeroId = -1;
        private SidekickView m_MainView;
        private AudioView m_AudioView;

        //models
        private DataContainer m_DataContainer;
        private EnemyModel m_EnemyModel { get { return m_DataContainer.enemyModel; } }
        private SidekickModel m_SidekickModel { get { return m_DataContainer.sidekickModelList[m_HeroId]; } }
        private SidekickData m_HeroData { get { return m_DataContainer.sidekickDataList[m_HeroId]; } }
        private GameplayModel m_GameplayModel { get { return m_DataContainer.gameplayModel; } }

        public SidekickController(DataContainer dataContainer, int id, SidekickView view, AudioView audioView)
        {
            m_DataContainer = dataContainer;
            m_HeroId = id;
            m_AudioView = audioView;

            // With a null view, no model events are subscribed and m_MainView stays unset.
            if (null != view)
            {
                m_MainView = view;
                m_MainView.Init(OnSidekickClicked);

                m_SidekickModel.onAttackSpeedChangedCB += OnAttackSpeedChanged;
                m_SidekickModel.onSidekickPurchasedCB += OnSidekickPurchased;
            }
        }

        #region Main View Display
        public void ShowView()
        {
            if (m_MainView.gameObject.activeSelf == false)
            {
                // Removing before adding keeps the attack handler from being attached twice, even
                // when the view is shown repeatedly.
                m_MainView.onSidekickAttackCB -= OnSidekickAttack;
                m_MainView.onSidekickAttackCB += OnSidekickAttack;

                m_MainView.gameObject.SetActive(true);           
            }
        } 

        public void HideView()
        {
            if (m_MainView.gameObject.activeSelf == true)
            {
                // Detaching on hide means a hidden sidekick no longer damages the enemy.
                m_MainView.onSidekickAttackCB -= OnSidekickAttack;

                m_MainView.gameObject.SetActive(false);
            }
        }
        #endregion

        #region Sidekick Actions
        /// <summary>
        /// The id argument is not used; this controller's own index decides which model is shown.
        /// </summary>
        public void OnSidekickPurchased(int id)
        {
            ShowView();
            UpdateView();
        }

        public void UpdateView()
        {
            var viewData = new SidekickView.ViewData() { attackSpeed = m_SidekickModel.attackSpeed };

            m_MainView.UpdateView(viewData);
        }

        public void OnAttackSpeedChanged(double speed)
        {
            UpdateView();
        }

        public void OnSidekickAttack()
        {
            double damage = m_SidekickModel.strikeDamage;
            // Passes the model's current strikeDamage with all three flags false.
            m_EnemyModel.TakeDamage(damage, false, false, false);
        }

        public void OnSidekickClicked()
        {
            // Taps during the DailyBoss and MainBoss states do nothing, so they give neither sound
            // nor effect.
            if (m_GameplayModel.currentState != EGameplayState.DailyBoss && m_GameplayModel.currentState != EGameplayState.MainBoss)
            {
                // play sidekick sound
                m_AudioView.SidekickStrum(m_HeroId);

                //do VFX
                m_MainView.wasTapped = true;
            }
        }
        #endregion
    }
}
