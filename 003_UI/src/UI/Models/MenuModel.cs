namespace UI.Models
{
	using Scripts;

/// <summary>
/// Model object for generalized menu.
/// </summary>
public class MenuModel
{
	/// <summary>
	/// Signal for changes to visibility of the menu.
	/// </summary>
	/// <param name="show">If set to <c>true</c>, show.</param>
	public delegate void MenuToggleEvent(bool show);
	/// <summary>
	/// Signal for when a menu was just closed.
	/// </summary>
	public delegate void OnMenuClosedEvent();
	/// <summary>
	/// Event for when the denomination changes
	/// </summary>
	public delegate void DenominationChangedEvent();
	/// <summary>
	/// Data for purchases.
	/// </summary>
	public enum EDenomination
	{
		/// <summary>
		/// The values are the purchase quantities; max is stored as 999.
		/// </summary>
		one = 1,
		ten = 10,
		hundred = 100,
		max = 999,
	}
	protected Scripts.ViewUpdateEvents m_UpdateEvents;
	protected DataContainer m_DataContainer;
	protected BelroLix.Domain.PersistentData m_Persistentdata;
	/// <summary>
	/// Event for when the menu's open or closed state changes
	/// </summary>
	public MenuModel.MenuToggleEvent onMenuToggleEvent;
	/// <summary>
	/// Event for when the menu was just closed.
	/// </summary>
	public MenuModel.OnMenuClosedEvent onMenuClosedEvent;
	/// <summary>
	/// Event for when the denomination changes.
	/// </summary>
	public MenuModel.DenominationChangedEvent onDenominationChanged;

	private string m_DenominationKey = "Denomination_Key";

	public MenuModel(DataContainer dCont, ViewUpdateEvents updateEvents, BelroLix.Domain.PersistentData persistentData)
	{
		this.m_Persistentdata = persistentData;
		this.m_DataContainer = dCont;
		this.m_UpdateEvents = updateEvents;
	}

	/// <summary>
	/// Gets a value indicating whether this instance is visible.
	/// </summary>
	/// <value><c>true</c> if this instance is visible; otherwise, <c>false</c>.</value>
	public bool menuVisible { get; private set; }

	public bool GetVisible()
	{
		return this.menuVisible;
	}

	/// <summary>
	/// Method to show the menu.
	/// </summary>
	public void ShowMenu()
	{
		this.menuVisible = true;
		if (null != this.onMenuToggleEvent)
		{
			this.m_UpdateEvents.AddEvent(
				() => this.onMenuToggleEvent.Invoke(true));
		}
	}

	public void IncrementShopVisits()
	{
		this.m_DataContainer.telemetryModel.storeVisits += 1;
	}

	/// <summary>
	/// Method to close the menu
	/// </summary>
	public void CloseMenu()
	{
		// The closed event is queued before the hide toggle, so listeners see it first.
		this.menuVisible = false;
		if (null != this.onMenuClosedEvent)
		{
			this.m_UpdateEvents.AddEvent(
				() => this.onMenuClosedEvent.Invoke());
		}
		this.HideMenu();
	}
	
	/// <summary>
	/// Method to hide the menu.
	/// </summary>
	public void HideMenu()
	{
		this.menuVisible = false;
		if (null != this.onMenuToggleEvent)
		{
			this.m_UpdateEvents.AddEvent(
				() => this.onMenuToggleEvent.Invoke(false));
		}
	}

	/// <summary>
	/// Method to toggle the menu's current visibility.
	/// </summary>
	public void ToggleMenu()
	{
		if (this.menuVisible)
		{
			this.HideMenu();
		}
		else
		{
			this.ShowMenu();
		}
	}

	///////////////////////////////////////////////////////////////////////
	//BEGIN MENU MODELS WHICH USE DENOMINATION
	///////////////////////////////////////////////////////////////////////
	private MenuModel.EDenomination m_Denomination
	{
		// Stored as an int; defaults to one when nothing is saved.
		get { return (MenuModel.EDenomination)this.m_Persistentdata.GetValue(this.m_DenominationKey, (int)MenuModel.EDenomination.one); }
		set { this.m_Persistentdata.SetValue(this.m_DenominationKey, (int)value); }
	}
	public MenuModel.EDenomination denomination { get { return this.m_Denomination; } }
	/// <summary>
	/// Method to advance to the next denomination.
	/// </summary>
	public void NextDenomination()
	{
		// Cycles one, ten, hundred, max and back to one; a stored value outside the enum matches
		// no case and stays unchanged.
		switch (this.m_Denomination)
		{
			case EDenomination.one: this.m_Denomination = EDenomination.ten; break;
			case EDenomination.ten: this.m_Denomination = EDenomination.hundred; break;
			case EDenomination.hundred: this.m_Denomination = EDenomination.max; break;
			case EDenomination.max: this.m_Denomination = EDenomination.one; break;
		}

		// Sidekick and hero models are refreshed so prices reflect the new quantity before the
		// view is told.
		this.m_DataContainer.sidekickMenuModel.UpdateSidekicks();
		this.m_DataContainer.heroModel.UpdateModel();

		if (null != this.onDenominationChanged)
		{
			this.m_UpdateEvents.AddEvent(
				() => this.onDenominationChanged.Invoke());
		}
	}
///////////////////////////////////////////////////////////////////////
//END DENOMINATION MODELS
///////////////////////////////////////////////////////////////////////
}
}
