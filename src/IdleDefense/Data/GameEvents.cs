using ralderix;

namespace IdleDefense
{
/// <summary>
/// A hero gained a rank (CharacterData.collectCard).
/// </summary>
public class CharacterRankedUpEvent : GameEvent
{
}

/// <summary>
/// A hero got its first card (CharacterData.collectCard).
/// </summary>
public class UnlockNewCharactersEvent : GameEvent
{
}

/// <summary>
/// A new day began (PlayTrackingGroup's daily timer, or a start on a later day). totalDay is 1 on
/// the first day played.
/// </summary>
public class EndOfDayEvent : GameEvent
{
	public int totalDay;
}

/// <summary>
/// The stage of the current wave changed (raised by the fight, not in this slice).
/// </summary>
public class StageChangeEvent : GameEvent
{
	public int currentStage;
}

/// <summary>
/// A tutorial became ready (raised by the tutorial, not in this slice).
/// </summary>
public class StartTutorialEvent : GameEvent
{
	public int tutorialId;
}

/// <summary>
/// The daily offers were drawn again (DailyOfferGroup).
/// </summary>
public class UpdateDailyOffersEvent : GameEvent
{
}

/// <summary>
/// An objective can be claimed (ObjectiveGroup).
/// </summary>
public class FinishedObjectiveEvent : GameEvent
{
}

/// <summary>
/// The player reset to the beginning (raised by the reset, not in this slice).
/// </summary>
public class ResetToBeginEvent : GameEvent
{
}

/// <summary>
/// A new item deserves the hero badge. Nothing in this slice grants items yet.
/// </summary>
public class ItemNotificationEvent : GameEvent
{
}

/// <summary>
/// A store pack was bought and granted (GamePayment).
/// </summary>
public class PurchasedShopItemEvent : GameEvent
{
	public ShopItemData itemData;

	public PurchasedShopItemEvent(ShopItemData pItemData)
	{
		itemData = pItemData;
	}
}
}
