/*
 * Stores the selected hero-info category in PersistentData and tells listeners when it changes or
 * when the hero info menu should open or close. Each notification is passed to ViewUpdateEvents as
 * a closure, and only when something has subscribed.
 */
namespace UI.Models
{
    using Gameplay.Models;
    using BelroLix.Domain;
    using Scripts;

    public class HeroInfoModel
    {
        protected ViewUpdateEvents m_UpdateEvents;
        protected DataContainer m_DataContainer;
        protected PersistentData m_PersistendData;
        private string m_CategoryKey = "category";

        public HeroInfoModel(DataContainer dCont, ViewUpdateEvents updateEvents, PersistentData persistentData)
        {
            m_DataContainer = dCont;
            m_UpdateEvents = updateEvents;
            m_PersistendData = persistentData;
        }

        #region Events

        public delegate void CategoryChangedEvent(int category);

        public delegate void ShowHeroInfoEvent();

        /// <summary>
        /// Opening and closing share the same parameterless delegate type and differ only in which
        /// field a listener subscribes to.
        /// </summary>
        public ShowHeroInfoEvent onShowHeroInfoEvent;
        public ShowHeroInfoEvent onCloseMenuEvent;
        public CategoryChangedEvent onCategoryChanged;

        #endregion Events

        /// <summary>
        /// Defaults to 0 when nothing is stored. The setter notifies listeners on every assignment,
        /// even when the value is unchanged.
        /// </summary>
        public int currentCategory
        {
            get { return m_PersistendData.GetValue(m_CategoryKey, 0); }
            set
            {
                m_PersistendData.SetValue(m_CategoryKey, value);
                if (onCategoryChanged != null)
                {
                    m_UpdateEvents.AddEvent(() => onCategoryChanged(value));
                }
            }
        }

        public void ShowHeroInfo()
        {
            if (onShowHeroInfoEvent != null)
            {
                m_UpdateEvents.AddEvent(() => onShowHeroInfoEvent());
            }
        }

        public void CloseMenu()
        {
            if (onCloseMenuEvent != null)
            {
                m_UpdateEvents.AddEvent(() => onCloseMenuEvent());
            }
        }
    }
}
