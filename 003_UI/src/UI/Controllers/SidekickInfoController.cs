/*
 * Fills the sidekick info panel for the sidekick whose index the info model's show event passes. A
 * single ViewData object is reused on every show and rebuilt from that sidekick's model, including
 * one ability entry per skill. The panel closes from its own close button or from the info model's
 * close event.
 */
using System.Text;
using System.Collections.Generic;
using UnityEngine;

using Gameplay;
using Data;
using UI.Models;
using UI.Views;
using Extensions;
using UnityEngine.UI;

namespace UI.Controllers
{
    public class SidekickInfoController
    {
        private SidekickInfoView m_MainView;
        private SidekickInfoView.ViewData m_ViewData;


        private DataContainer m_DataContainer;
        #region Models
        private SidekickMenuModel m_SidekickMenuModel { get { return m_DataContainer.sidekickMenuModel; } }
        private SideKickInfoModel m_SidekickInfoModel { get { return m_DataContainer.sideKickInfoModel; } }
        private List<SidekickModel> m_SidekickModelList { get { return m_DataContainer.sidekickModelList; } }
        #endregion

        public SidekickInfoController(DataContainer dataContainer, SidekickInfoView hiView)
        {
            m_DataContainer = dataContainer;

            m_DataContainer.sideKickInfoModel.onShowSideKickInfoEvent += ShowView;

            m_MainView = hiView;

            // The ability list is created once here, and UpdateView clears and refills it on each
            // show.
            m_ViewData = new SidekickInfoView.ViewData() { sidekickAbilityViewDataList = new List<SidekickSkillView.ViewData>() };

            m_MainView.closeViewBtn.onClick.AddListener(HideView);
            m_SidekickInfoModel.onCloseMenu += HideView;
        }

        private void ShowView(int sidekickID)
        {
            m_MainView.gameObject.SetActive(true);
            // The view is activated before its data is filled in.
            UpdateView(sidekickID);
        }

        private void HideView ()
        {
            m_MainView.gameObject.SetActive(false);
        }

        private void UpdateView(int sidekickID)
        {
            // sidekickID indexes the model list directly; an out-of-range id throws from the List
            // indexer.
            SidekickModel sidekickModel = m_SidekickModelList[sidekickID];
            m_ViewData.sidekickName = sidekickModel.heroName;
            m_ViewData.instrumentName = sidekickModel.instumentName;
            m_ViewData.level = NumberStringGenerator.GetString(sidekickModel.level);
            m_ViewData.damage = NumberStringGenerator.GetString(sidekickModel.totalDps);
            m_ViewData.damagePercentage = NumberStringGenerator.GetString(sidekickModel.dpsPercentage);
            m_ViewData.sidekickImage = sidekickModel.sidekickData.infoGraphic;
            // Clearing first keeps abilities from the previously shown sidekick out of this one's
            // list.
            m_ViewData.sidekickAbilityViewDataList.Clear();
            m_ViewData.infoText = sidekickModel.sidekickData.heroInfo;


            // Each skill model converts itself to view data, and the entries keep the skill list's
            // order.
            for (int i = 0; i < sidekickModel.skillList.Count; ++i)
            {
                m_ViewData.sidekickAbilityViewDataList.Add(sidekickModel.skillList[i].ModelToView());
            }

            m_MainView.UpdateView(m_ViewData);
        }
    }
}
