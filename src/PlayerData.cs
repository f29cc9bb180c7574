/*
 * Holds the player's save state: currencies, stamina and its timers, owned items, stage stars,
 * cards, achievements, three card slots and three sprites. Lists are searched linearly by id, and
 * entries are created the first time they are used. Load must run before any slot or sprite
 * method, because both arrays start with null entries and Load fills them with ids 1 to 3.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlayerItemData
{
	public int itemId;
	public int itemNum;
	public PlayerItemData()
	{
	}
}

public class StageSaveData
{
	public int stageId;
	public int starNum;
}

public class CSaveCard
{
	public int id;
	public int starnum;
	public long lastusetime; //上次使用时间
	public int exp;
}

public class CSaveSolt
{
	public int id;
	public int cardid;
	public bool used;
}

public class CSaveSprite
{
	public int id;
	public int lvl;
	public int exp;
	public bool used;
	/// <summary>
	/// Adds experience and levels up while the next level exists in gDefine.gResSpritelvl and exp
	/// reaches the current level's requirement, passing the remainder to a recursive call. At the
	/// last level, exp is capped at that level's requirement. Example: level 1 needs 100 and level
	/// 2 needs 200; adding 350 gives level 2 with 250, then level 3 with 50.
	/// </summary>
	public void AddExp(int e)
	{
		exp += e;
		CResSpriteLvLData lvldata = gDefine.gResSpritelvl.Get(id, lvl);
		CResSpriteLvLData curlvldata = gDefine.gResSpritelvl.Get(id, lvl + 1);
		if(curlvldata != null)
		{
			if(exp >= lvldata.exp)
			{
				exp -= lvldata.exp;
				lvl ++;
				int myexp = exp;
				exp = 0;
				AddExp(myexp);
			}
		}
		else
		{
			if(exp >= lvldata.exp)
			{
				exp = lvldata.exp;
			}	
		}
	}
}

public class PlayerData
{
	public int mPlayerMoney = 0;
	public int mPlayerRedCrystal = 100;
	public int mPlayerTiLi = 10;
	public int mPlayerMaxTiLi = 10;
	public long mFreeChouQuTime = 0; //免费抽取的时间
	public long mFreeTiLiTime = 0;
	public bool mFirstBuy = false;
	List<PlayerItemData> mItemDict = new List<PlayerItemData>();
	List<StageSaveData> mStageDict = new List<StageSaveData>();
	List<CSaveCard> mCardDict = new List<CSaveCard>();
	List<int> mAchiveDict = new List<int>();
	CSaveSolt[] mSoltDict = new CSaveSolt[3];
	CSaveSprite[] mSpriteDict = new CSaveSprite[3];
	public PlayerData()
	{
		
	}
	
	/// <summary>
	/// Duplicate achievement ids are not filtered.
	/// </summary>
	public void AddAchieve(int achiveId)
	{
		mAchiveDict.Add(achiveId);
	}
	
	public bool IsAchiveGot(int achiveId)
	{
		foreach(int id in mAchiveDict)
		{
			if(id == achiveId)
			{
				return true;
			} 
		}
		return false;
	}

	public int GetChapterStar(int chapterId)
	{
		return GetCurStarNum(chapterId);	
	}

	/// <summary>
	/// Sums the stars of every saved stage whose chapter in gDefine.gStage matches chapterId.
	/// </summary>
	public int GetCurStarNum(int chapterId)
	{
		int starCount = 0;
		for(int i = 0; i < mStageDict.Count; i ++)
		{
			CStageData data = gDefine.gStage.Get(mStageDict[i].stageId);
			if(data.chapter == chapterId)
			{
				starCount += mStageDict[i].starNum;	
			}
		}
		return starCount;
	}
	
	/// <summary>
	/// True when a slot marked used already holds this card.
	/// </summary>
	public bool IsCardAlreadyUsed(int cardid)
	{
		for(int i = 0; i < 3; i ++)
		{
			if(mSoltDict[i].used && mSoltDict[i].cardid == cardid)
			{
				return true;	
			}	
		}
		return false;
	}
	
	/// <summary>
	/// Keeps the best star count for a stage; a lower result leaves the stored count unchanged.
	/// </summary>
	public void AddStageStar(int stageid, int starnum)
	{
		StageSaveData data = GetStageSaveData(stageid);
		if(data != null)
		{
			//更新
			if(data.starNum < starnum)
			{
				data.starNum = starnum;	
			}
		}
		else
		{
			//添加
			data = new StageSaveData();
			data.stageId = stageid;
			data.starNum = starnum;
			mStageDict.Add(data);
		}
	}

	/// <summary>
	/// Returns the first slot marked used that holds no card (cardid -1), or null if there is none.
	/// </summary>
	public CSaveSolt GetFreeSlot()
	{
		for(int i = 0; i < mSoltDict.Length; i ++)
		{
			if(mSoltDict[i].used && mSoltDict[i].cardid == -1)
			{
				return mSoltDict[i];	
			}	
		}
		return null;
	}
	
	/// <summary>
	/// A repeated card gains one star, up to 5; a new card starts at 0 stars and 0 exp.
	/// </summary>
	public void AddCard(int cardid)
	{
		CSaveCard card = GetCard(cardid);
		if(card != null)
		{
            card.starnum++;
            if (card.starnum > 5)
				card.starnum = 5;
			return;	
		}
		card = new CSaveCard();
		card.id = cardid;
		card.starnum = 0;
		card.exp = 0;
		mCardDict.Add(card);
	}
	
	public void AddMoney(int money)
	{
		mPlayerMoney += money;	
	}
	
	/// <summary>
	/// Adds to the existing entry for an item id, so each id appears once.
	/// </summary>
	public void AddItem(int itemid, int num)
	{
		for(int i = 0; i < mItemDict.Count; i ++)
		{
			PlayerItemData data = mItemDict[i];
			if(data.itemId == itemid)
			{
				data.itemNum += num;
				return;	
			}
		}
		PlayerItemData itemdata = new PlayerItemData();
		itemdata.itemId = itemid;
		itemdata.itemNum = num;
		mItemDict.Add(itemdata);
	}
	
	/// <summary>
	/// Fails without any change when the item is absent or has fewer than num.
	/// </summary>
	public bool SpendItem(int itemid, int num)
	{
		for(int i = 0; i < mItemDict.Count; i ++)
		{
			PlayerItemData data = mItemDict[i];
			if(data.itemId == itemid)
			{
				if(data.itemNum >= num)
				{
					data.itemNum -= num;
					return true;
				}
				break;
			}
		}
		return false;
	}
	
	public CSaveSolt GetSlot(int id)
	{
		for(int i = 0; i < mSoltDict.Length; i ++)
		{
			if(mSoltDict[i].id == id)
			{
				return mSoltDict[i];	
			}	
		}
		return null;	
	}
	
	/// <summary>
	/// Resets all three slots and sprites; only the first of each is marked used.
	/// </summary>
	public void Load()
	{
		for(int i = 0; i < 3; i ++)
		{
			mSoltDict[i] = new CSaveSolt();
			mSoltDict[i].id = i + 1;
			mSoltDict[i].cardid = -1;
			mSoltDict[i].used = false;

			mSpriteDict[i] = new CSaveSprite();
			mSpriteDict[i].id = i + 1;
			mSpriteDict[i].lvl = 1;
			mSpriteDict[i].exp = 0;
			mSpriteDict[i].used = false;
		}
		mSoltDict[0].used = true;
		mSpriteDict[0].used = true;
	}
	
	public CSaveSprite GetSprite(int id)
	{
		for(int i = 0; i < mSpriteDict.Length; i ++)
		{
			if(mSpriteDict[i].id == id)
			{
				return mSpriteDict[i];	
			}	
		}
		return null;
	}
	
	public CSaveCard GetCard(int id)
	{
		for(int i = 0; i < mCardDict.Count; i ++)
		{
			if(mCardDict[i].id == id)
			{
				return mCardDict[i];	
			}	
		}
		return null;	
	}

	/// <summary>
	/// Stamps mFreeTiLiTime with the current ticks only when stamina is full before this spend.
	/// </summary>
	public void SpendTiLi(int tili)
	{
		if(mPlayerTiLi == mPlayerMaxTiLi)
		{
			mFreeTiLiTime = System.DateTime.Now.Ticks;	
		}
		mPlayerTiLi -= tili;
	}
	public int GetPlayerMaxTiLi()
	{
		return mPlayerMaxTiLi;	
	}
	public int GetPlayerTiLi()
	{
		return mPlayerTiLi;	
	}
	public int AddPlayerTiLi( int add)
	{
		return mPlayerTiLi += add;
	}
	
	public int GetPlayerRedCrystal()
	{
		return mPlayerRedCrystal;	
	}
	
	public int AddPlayerRedCrystal(int red)
	{
		return mPlayerRedCrystal += red;	
	}
	
	public PlayerItemData GetItemData(int itemId)
	{
		for(int i = 0; i < mItemDict.Count; i ++)
		{
			if(itemId == mItemDict[i].itemId)
			{
				return mItemDict[i];	
			}	
		}
		return null;	
	}
	
	/// <summary>
	/// Stage 1 is created with 0 stars on its first lookup, so id 1 never returns null and the
	/// lookup may add an entry.
	/// </summary>
	public StageSaveData GetStageSaveData(int id)
	{
		for(int i = 0; i < mStageDict.Count; i ++)
		{
			if(mStageDict[i].stageId == id)
			{
				return mStageDict[i];	
			}	
		}
		if(id == 1)
		{
			StageSaveData data = new StageSaveData();
			data.stageId = 1;
			data.starNum = 0;
			mStageDict.Add(data);
			return data;
		}
		return null;	
	}
	
	/// <summary>
	/// Counts the entries of gDefine.gCurChapter whose id has a saved stage; through
	/// GetStageSaveData this can add stage 1.
	/// </summary>
	public int GetCurChapterNum()
	{
		int chapterCount = 0;
		for(int i = 0; i < gDefine.gCurChapter.Length; i ++)
		{
			if(GetStageSaveData(gDefine.gCurChapter[i].id) != null)
			{
				chapterCount ++;	
			}
		}
		return chapterCount;
	}
}
