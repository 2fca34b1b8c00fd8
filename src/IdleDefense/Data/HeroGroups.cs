using System.Collections.Generic;
using UnityEngine;
using ralderix;

namespace IdleDefense
{
public class SkillData
{
	private readonly string mIconName;
	private readonly int mRankToUnlock;

	public SkillData(string pIconName, int pRankToUnlock)
	{
		mIconName = pIconName;
		mRankToUnlock = pRankToUnlock;
	}

	/// <summary>
	/// Key for SpritesCollection.GetSkillIcon.
	/// </summary>
	public string getSkillIconName() { return mIconName; }

	public int getRankToUnlock() { return mRankToUnlock; }
}

/// <summary>
/// A hero's three skills.
/// </summary>
public class HeroSkill
{
	private readonly SkillData[] mSkills;

	public HeroSkill(params SkillData[] pSkills)
	{
		mSkills = pSkills;
	}

	public SkillData getSkillByIndex(int pIndex) { return mSkills[pIndex]; }
}

/// <summary>
/// A hero: base data plus its persisted rank and the cards collected inside that rank. Rank 0
/// means no card yet; the first card ranks it to 2, then each rank needs 5 * rank cards.
/// </summary>
public class CharacterData : DataGroup
{
	private readonly string mName;
	private readonly Rarity mRarity;
	private readonly HeroSkill mSkills;
	private readonly IntegerData mRank;
	private readonly IntegerData mCards = IntegerData.create(1);

	public CharacterData(int pId, string pName, Rarity pRarity, int pStartRank, HeroSkill pSkills) : base(pId)
	{
		mName = pName;
		mRarity = pRarity;
		mSkills = pSkills;
		mRank = IntegerData.create(0, pStartRank);
		addData(mRank);
		addData(mCards);
	}

	public string getName() { return mName; }

	public int getRarity() { return (int)mRarity; }

	public string getRarityName() { return mRarity.ToString(); }

	public HeroSkill getSkillData() { return mSkills; }

	public Sprite getUnlockedIcon() { return BaseData.sprite("hero_" + getId()); }

	public bool isUnlocked() { return getCurrentRank() > 0; }

	public int getCurrentRank() { return mRank.getValue(); }

	public long getCardCollected() { return mCards.getValue(); }

	public long getNextTarget() { return getNextTargetOfRank(getCurrentRank()); }

	public int getNextTargetOfRank(int pRank)
	{
		return pRank == 0 ? 1 : 5 * pRank;
	}

	public float getCollectedProgress()
	{
		return (float)getCardCollected() / getNextTarget();
	}

	/// <summary>
	/// Adds cards and ranks up while they reach the target, carrying the rest. Saves at once;
	/// raises UnlockNewCharactersEvent on the first card and CharacterRankedUpEvent per rank.
	/// </summary>
	public void collectCard(int pQuantity)
	{
		bool wasLocked = !isUnlocked();
		int cards = mCards.getValue() + pQuantity;
		int rank = getCurrentRank();
		int rankUps = 0;
		while (cards >= getNextTargetOfRank(rank))
		{
			cards -= getNextTargetOfRank(rank);
			rank += rank == 0 ? 2 : 1;
			rankUps++;
		}

		mRank.setValue(rank);
		mCards.setValue(cards);
		save();

		if (wasLocked && isUnlocked())
		{
			RGame.raiseEvent(new UnlockNewCharactersEvent());
		}

		for (int i = 0; i < rankUps; i++)
		{
			RGame.raiseEvent(new CharacterRankedUpEvent());
		}
	}
}

public class AlliesGroup : DataGroup
{
	public AlliesGroup() : base(9)
	{
		foreach (CharacterData hero in BaseData.heroes())
		{
			addData(hero);
		}
	}

	/// <summary>
	/// Null for an unknown id.
	/// </summary>
	public CharacterData getCharacterById(int pId)
	{
		return getDataById<CharacterData>(pId);
	}
}

/// <summary>
/// A skin's fixed definition. unlockCondition: 0 the hero's default, 1 earned elsewhere (no way to
/// buy it here), 2 bought with unlockValue gems, 3 granted by a bundle.
/// </summary>
public class SkinBaseData
{
	public int id;
	public int characterId;
	/// <summary>
	/// The exact Spine skin name.
	/// </summary>
	public string skinName;
	public string displayName;
	public int unlockCondition;
	public int unlockValue;
	/// <summary>
	/// "christmas", "halloween" or null.
	/// </summary>
	public string season;

	public bool IsChristmasSkin() { return season == "christmas"; }

	public bool IsHalloweenSkin() { return season == "halloween"; }
}

/// <summary>
/// A skin's saved state, as bits of an IntegerData: 1 unlocked, 2 equipped.
/// </summary>
public class SkinData : IntegerData
{
	public readonly SkinBaseData baseData;

	public SkinData(SkinBaseData pBase) : base(pBase.id, pBase.unlockCondition == 0 ? 3 : 0)
	{
		baseData = pBase;
	}

	public bool unlocked { get { return (getValue() & 1) != 0; } }

	public bool equipped { get { return (getValue() & 2) != 0; } }

	/// <summary>
	/// Takes the equipped mark from the hero's other skins and saves.
	/// </summary>
	public void Equip()
	{
		SkinsGroup group = GameData.getInstance().skinsGroup;
		foreach (SkinData skin in group.GetSkins(baseData.characterId))
		{
			skin.setValue(skin.getValue() & ~2);
		}

		setValue(getValue() | 2);
		group.save();
	}

	/// <summary>
	/// Pays unlockValue gems and unlocks; false (and nothing changes) without enough gems.
	/// </summary>
	public bool Buy()
	{
		if (!GameData.getInstance().getCurrencyGroup().payGem(new BigNumberAlpha(baseData.unlockValue)))
		{
			return false;
		}

		unlock();
		return true;
	}

	public void unlock()
	{
		setValue(getValue() | 1);
		save();
	}
}

public class SkinsGroup : DataGroup
{
	public SkinsGroup() : base(10)
	{
		foreach (SkinBaseData skin in BaseData.SKINS)
		{
			addData(new SkinData(skin));
		}
	}

	/// <summary>
	/// The hero's skins (the same instances every call).
	/// </summary>
	public List<SkinData> GetSkins(int pCharacterId)
	{
		return this.findChildren<SkinData>(s => s.baseData.characterId == pCharacterId);
	}

	/// <summary>
	/// Christmas skins sold for gems, in a new list.
	/// </summary>
	public List<SkinData> GetChristmasPaySkins()
	{
		return this.findChildren<SkinData>(s => s.baseData.IsChristmasSkin() && s.baseData.unlockCondition == 2);
	}
}
}
