/*
 * Settles idle earnings: the idle farm model computes what accumulated while away. When at least
 * one whole unit was earned, the amount is shown, credited as soft currency, and reported as
 * awarded only when idle time exceeded the view's threshold.
 */
using System;
using System.Collections.Generic;
using UI.Views;

namespace UI.Controllers
{
    public class IdleGoldPopupController
    {
        private IdleGoldPopupView m_MainView;
        private DataContainer m_DataContainer;
        private UI.Models.IdleFarmModel m_IdleFarmModel { get { return m_DataContainer.idleFarmModel; } }
        private List<UI.Models.SkillModel> m_SkillModelList { get { return m_DataContainer.skillModelList; } }
        double m_GoldEarned;
        public IdleGoldPopupController(DataContainer dataContainer, IdleGoldPopupView view)
        {
            m_MainView = view;
            m_DataContainer = dataContainer;
            ShowViewIfNeeded();
        }

        public void ShowViewIfNeeded()
        {
            m_IdleFarmModel.ComputeIdleCurrencyCollected();
            m_GoldEarned = m_IdleFarmModel.IdleCurrencyAccumulated;
            // Amounts below 1 show nothing: 0.7 floors to 0 and is skipped, while 3.4 passes and
            // the full 3.4 is shown and added.
            if (Math.Floor(m_GoldEarned) > 0d)
            {
                m_MainView.ShowPopup(m_GoldEarned);
                m_DataContainer.currencyModel.AddSoftCurrency(m_GoldEarned);

                if (m_IdleFarmModel.timeSpentIdle > m_MainView.popupIdleThreshold)
                {
                    m_IdleFarmModel.SendGoldAwardedEvent();
                }
            }
        }
    }
}
