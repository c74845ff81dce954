namespace UI.Models
{
/// <summary>
/// Model object for the Hero menu.
/// </summary>
public class MainHeroMenuModel : MenuModel
{
	/// <summary>
	/// Event for Rewind
	/// </summary>
	public MainHeroMenuModel.OnRewind onRewind = null;

	public delegate void OnRewind();

	public MainHeroMenuModel(
		DataContainer dCont,
		Scripts.ViewUpdateEvents updateEvents,
		BelroLix.Domain.PersistentData persistentData) : base(dCont, updateEvents, persistentData)
	{
	}

	/// <summary>
	/// Utility accessor for the skill model container.
	/// </summary>
	private System.Collections.Generic.List<SkillModel> m_SkillModelList { get { return this.m_DataContainer.skillModelList; } }

	/// <summary>
	/// Raises the rewind event.
	/// </summary>
	public void Rewind()
	{
		// Invoked immediately, not queued on the view update events like the other menu events.
		if(null != this.onRewind)
		{
			this.onRewind.Invoke();
		}
	}
}
}
