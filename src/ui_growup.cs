/*
 * Shows the level-up screen for the current sprite: stats now and at the next level, skill text,
 * an experience bar and three experience items. The screen content sits under a full-screen
 * backdrop node, and the backdrop's visibility is the screen's visibility. Tapping an item spends
 * one and adds its experience, or opens the purchase screen if none are owned. The tap then sets
 * mChange so the next Update rebuilds everything through Show. Back returns to whichever screen is
 * flagged as the caller.
 */
using UnityEngine;

public class ui_growup
{
	/// <summary>
	/// Full-screen darkened backdrop that parents mNode; it receives the visibility and layout for
	/// the whole screen.
	/// </summary>
	uinode mBack;
	public uinode mNode;
	/// <summary>
	/// Set after an item is used; Update then calls Show to redraw the stats, the counts and the
	/// bar.
	/// </summary>
	public bool mChange = false;
	public bool mFromNotice = false;
	public bool mIsFromMain = false;
	/// <summary>
	/// Throttle between item uses in seconds; Update counts it down, and a value above zero blocks
	/// taps.
	/// </summary>
	public float mItemUsedCoolDown = 0;

	/// <summary>
	/// Resets the caller flags so Back goes to the start screen unless a caller sets a flag again.
	/// </summary>
	public void Clear()
	{
		mIsFromMain = false;
		mFromNotice = false;
	}
	public bool IsVisible()
	{
		if(mBack == null) { return false; }
		return mBack.mVisible;
	}
	/// <summary>
	/// Buttons 35, 45 and 55 use items 201, 202 and 203; id 7 opens the sprite chooser in level-up
	/// mode, and id 1 goes back.
	/// </summary>
	public void CallBack(int id, ref uinode node)
	{
		if(id == 35)
		{
			if(mItemUsedCoolDown > 0)
			{
				return;
			}
			PlayerItemData pid = gDefine.gPlayerData.GetItemData(201);
			if(pid != null && pid.itemNum > 0)
			{
				// Blocks further taps for 0.8 seconds, so repeated taps spend only one item.
				mItemUsedCoolDown = 0.8f;
				gDefine.gPlayerData.SpendItem(201, 1);
				CItemData item = gDefine.gItem.Get(201);
				CSaveSprite spr = gDefine.gPlayerData.GetSprite(gDefine.gCurSpriteId);
				if(spr != null)
				{
					// The item's value2 is the experience added to the current sprite, and the tip
					// shows the same amount.
					spr.AddExp(item.value2);
					gDefine.gUIManager.AddTip("EXP: +" + item.value2.ToString(), 0.4627451f, 0.9019608f, 1.0f, 0.5f);
				}
				mChange = true;
			}
			else
			{
				// With none owned, the purchase screen is told which item to offer, and this
				// screen hides first.
				gDefine.mBuyKeLeUI.itemId = 201;
				this.Show(false);
				gDefine.mBuyKeLeUI.Show();
			}
		}
		else if(id == 45)
		{
			if(mItemUsedCoolDown > 0)
			{
				return;
			}
			PlayerItemData pid = gDefine.gPlayerData.GetItemData(202);
			if(pid != null && pid.itemNum > 0)
			{
				mItemUsedCoolDown = 0.8f;
				gDefine.gPlayerData.SpendItem(202, 1);
				CItemData item = gDefine.gItem.Get(202);
				CSaveSprite spr = gDefine.gPlayerData.GetSprite(gDefine.gCurSpriteId);
				if(spr != null)
				{
					spr.AddExp(item.value2);
					gDefine.gUIManager.AddTip("EXP: +" + item.value2.ToString(), 0.4627451f, 0.9019608f, 1.0f, 0.5f);
				}
				mChange = true;
			}
			else
			{
				gDefine.mBuyKeLeUI.itemId = 202;
				this.Show(false);
				gDefine.mBuyKeLeUI.Show();
			}
		}
		else if(id == 55)
		{
			if(mItemUsedCoolDown > 0)
			{
				return;
			}
			PlayerItemData pid = gDefine.gPlayerData.GetItemData(203);
			if(pid != null && pid.itemNum > 0)
			{
				mItemUsedCoolDown = 0.8f;
				gDefine.gPlayerData.SpendItem(203, 1);
				CItemData item = gDefine.gItem.Get(203);
				CSaveSprite spr = gDefine.gPlayerData.GetSprite(gDefine.gCurSpriteId);
				if(spr != null)
				{
					spr.AddExp(item.value2);
					gDefine.gUIManager.AddTip("EXP: +" + item.value2.ToString(), 0.4627451f, 0.9019608f, 1.0f, 0.5f);
				}
				mChange = true;
			}
			else
			{
				gDefine.mBuyKeLeUI.itemId = 203;
				this.Show(false);
				gDefine.mBuyKeLeUI.Show();
			}
		}
		else if(id == 7) //进阶
		{
			this.Show(false);
			gDefine.gChooseSpriteUI.ReClear();
			gDefine.gChooseSpriteUI.mIsFromLvLUp = true;
			gDefine.gChooseSpriteUI.Show();
		}
		else if(id == 1) //返回
		{
			// mFromNotice wins over mIsFromMain; with neither set, the start screen opens.
			this.Show(false);
			if(mFromNotice == true)
			{
				gDefine.gNoticeUp.Show();
			}
			else if(mIsFromMain == true)
			{
				gDefine.mMainUI.Show();
			}
			else
			{
				gDefine.gStartUI.Show();
			}
		}
	}
	/// <summary>
	/// Showing rebuilds and re-lays out the screen and raises button lock level 1; hiding releases
	/// that lock.
	/// </summary>
	public void Show(bool visible = true)
	{
		if(mNode == null) { Load(); }
		if(mNode == null) { return; }
		if(visible)
		{
			ReSetParam();
			ResetPos();
			mBack.UpdateState();
			gDefine.gUIManager.SetLockButtonLvL(1);
		}
		else
		{
			gDefine.gUIManager.UnLockButtonLvl(1);
		}
		mBack.mVisible = visible;
	}
	/// <summary>
	/// Every button here gets lock level 1, matching the level Show sets, so they stay tappable
	/// while buttons outside that level are blocked.
	/// </summary>
	void InitGirdButton()
	{
		uinode node = mNode.FindById(1, false);
		node.mCallBack = CallBack;
		node.mIsButton = true;
		node.mButtonLockLVL = 1;

		node = mNode.FindById(7, false);
		node.mCallBack = CallBack;
		node.mIsButton = true;
		node.mButtonLockLVL = 1;

		node = mNode.FindById(35, false);
		node.mCallBack = CallBack;
		node.mIsButton = true;
		node.mButtonLockLVL = 1;

		node = mNode.FindById(45, false);
		node.mCallBack = CallBack;
		node.mIsButton = true;
		node.mButtonLockLVL = 1;

		node = mNode.FindById(55, false);
		node.mCallBack = CallBack;
		node.mIsButton = true;
		node.mButtonLockLVL = 1;
	}
	/// <summary>
	/// Fills the screen from save and resource data; lines for the next level are hidden when no
	/// next-level data exists.
	/// </summary>
	void ReSetParam()
	{
		CSaveSprite save = gDefine.gPlayerData.GetSprite(gDefine.gCurSpriteId);
		CResSpriteData sprite = gDefine.gResSprite.Get(gDefine.gCurSpriteId);
		CResSpriteLvLData curlvl = gDefine.gResSpritelvl.Get(gDefine.gCurSpriteId, save.lvl);
		CResSpriteLvLData nextlvl = gDefine.gResSpritelvl.Get(gDefine.gCurSpriteId, save.lvl + 1);
		CResSkillData skill = gDefine.gResSkill.Get(sprite.skill);
		uinode node;
		node = mNode.FindById(3, false);
		node.mComImageId = sprite.full_pic;

		node = mNode.FindById(4, false);
		node.mComImageId = sprite.ball_pic;

		node = mNode.FindById(5, false);
		node.mText = sprite.name;

		node = mNode.FindById(12, false);
		node.mText = "Lv." + curlvl.skilllvl.ToString();

		node = mNode.FindById(15, false);
		node.mText = "生命：" + curlvl.hp.ToString();

		node = mNode.FindById(18, false);
		node.mText = "速度：" + (curlvl.speed);
		// No next-level data means the sprite is at max level, so the upgrade columns are hidden.
		if(nextlvl == null)
		{
			node = mNode.FindById(13, false);
			node.mVisible = false;
			node = mNode.FindById(14, false);
			node.mVisible = false;
			node = mNode.FindById(16, false);
			node.mVisible = false;
			node = mNode.FindById(17, false);
			node.mVisible = false;
			node = mNode.FindById(19, false);
			node.mVisible = false;
			node = mNode.FindById(20, false);
			node.mVisible = false;
			node = mNode.FindById(22, false);
			node.mVisible = false;
			node = mNode.FindById(23, false);
			node.mVisible = false;
		}
		else
		{
			node = mNode.FindById(13, false);
			node.mVisible = true;
			node = mNode.FindById(14, false);
			node.mText = " Lv." + nextlvl.skilllvl.ToString();
			node.mVisible = true;

			node = mNode.FindById(16, false);
			node.mVisible = true;
			node = mNode.FindById(17, false);
			node.mText = " " + nextlvl.hp.ToString();
			node.mVisible = true;

			node = mNode.FindById(19, false);
			node.mVisible = true;
			node = mNode.FindById(20, false);
			node.mText = " " + nextlvl.speed.ToString();
			node.mVisible = true;

			node = mNode.FindById(22, false);
			node.mVisible = true;
			node = mNode.FindById(23, false);
			node.mText = " Lv." + nextlvl.lvl.ToString();
			node.mVisible = true;
		}

		node = mNode.FindById(21, false);
		node.mText = "Lv." + curlvl.lvl.ToString();
		node.mVisible = true;

		node = mNode.FindById(24, false);
		node.mText = "EXP： " + save.exp.ToString() + "/" + curlvl.exp.ToString();
		node.mVisible = true;

		// Bar fill is experience over the level requirement: 30 of 120 gives 0.25 of the width of
		// track node 25.
		float dExpScale = (float)(save.exp) / (float)(curlvl.exp);
		node = mNode.FindById(25, false);
		float width = node.mRect.width;
		node = mNode.FindById(26, false);
		node.mRect.width = width * (dExpScale);

		node = mNode.FindById(27, false);
		string stext = skill.text;
		// When the skill level does not change at the next level, only current values fill the
		// text.
		if(nextlvl == null || (nextlvl != null && nextlvl.skilllvl == curlvl.skilllvl))
		{
			int vs = 0;
			vs = (int)(skill.value_1 + skill.add_1 * curlvl.skilllvl);
			stext = stext.Replace("<<value_1>>", "  " + vs.ToString() + "%");

			int vp = 0;
			vp = (int)(skill.value_2 + skill.add_2 * curlvl.skilllvl);
			stext = stext.Replace("<<value_2>>", vp.ToString());
		}
		else
		{
			// Shows the current value_1 plus the gain at the next level: value_1 10, add_1 5 and
			// skill levels 2 to 3 give "  20%(+5%)".
			int vss = (int)(skill.value_1 + skill.add_1 * curlvl.skilllvl);
			int vsss = (int)(skill.value_1 + skill.add_1 * nextlvl.skilllvl);
			stext = stext.Replace("<<value_1>>", "  " + vss.ToString() + "%(+" + (vsss - vss).ToString() + "%)");
			int vpp = (int)(skill.value_2 + skill.add_2 * curlvl.skilllvl);
			int vppp = (int)(skill.value_2 + skill.add_2 * nextlvl.skilllvl);
			stext = stext.Replace("<<value_2>>", vpp.ToString());
		}
		node.mText = stext;

		// Item row i uses ids 31 + 10i to 35 + 10i: name, icon, count, experience label and
		// button, for item 201 + i.
		for(int i = 0; i < 3; i ++)
		{
			PlayerItemData pid = gDefine.gPlayerData.GetItemData(201 + i);
			CItemData cid = gDefine.gItem.Get(201 + i);
			node = mNode.FindById(31 + 10 * i, false);
			node.mText = cid.name;

			node = mNode.FindById(32 + 10 * i, false); //icon
			node.mComImageId = cid.icon;

			node = mNode.FindById(33 + 10 * i, false);
			if(pid != null && pid.itemNum > 0)
			{
				node.mText = "x" + pid.itemNum;
			}
			else
			{
				node.mText = "x" + 0;
			}

			node = mNode.FindById(34 + 10 * i, false);
			node.mText = "EXP +" + cid.value2;

			node = mNode.FindById(35 + 10 * i, false);
			node.mCallBack = CallBack;
		}
	}
	/// <summary>
	/// The loaded screen is wrapped in a new backdrop node, and only the backdrop is registered
	/// with the UI manager.
	/// </summary>
	public void Load()
	{
		mNode = gDefine.gUIManager.LoadInGame("ui_levelup");

		mBack = new uinode();
		mBack.mComImageId = gDefine.halfBlackTexId;

		mBack.AddChild(mNode);

		gDefine.gUIManager.AddUinode(mBack);

		InitGirdButton();
	}
	/// <summary>
	/// The backdrop always fills the screen; the content rect is computed from its design rect and
	/// then rescaled with its children.
	/// </summary>
	void ResetPos()
	{
		mBack.mRect.x = 0;
		mBack.mRect.y = 0;
		mBack.mRect.width = Screen.width;
		mBack.mRect.height = Screen.height;
		mBack.mCurRect = mBack.mRect;

		Rect r = gDefine.CalcUIPos(mNode.mRect, true, true, 1f);
		float scale = gDefine.CalcUIScale();
		mNode.mCurRect = r;
		mNode.ReClcPos(scale, true, false);
		mBack.UpdateState();
	}
	/// <summary>
	/// Re-lays out only when visible, by calling Show, which also rebuilds the content.
	/// </summary>
	public void ChangeResolution()
	{
		if(mBack != null && mBack.mVisible)
		{
			Show();
		}
	}
	/// <summary>
	/// Runs only while the screen is visible; the throttle counts down with Unity frame time, not
	/// game time.
	/// </summary>
	public void Update()
	{
		if(mBack == null || mBack.mVisible == false) { return; }
		mItemUsedCoolDown -= Time.deltaTime;
		// The rebuild happens on the frame after an item use.
		if(mChange == true)
		{
			mChange = false;
			Show();
		}

		uinode node = mNode.FindById(26, false);
		CSaveSprite save = gDefine.gPlayerData.GetSprite(gDefine.gCurSpriteId);
		CResSpriteData sprite = gDefine.gResSprite.Get(gDefine.gCurSpriteId);
		CResSpriteLvLData curlvl = gDefine.gResSpritelvl.Get(gDefine.gCurSpriteId, save.lvl);
		// Crops the bar texture to the experience fraction each frame, in line with the rect width
		// set in ReSetParam.
		float dExpScale = (float)(save.exp) / (float)(curlvl.exp);
		Rect r = new Rect();
		gDefine.gCImage.GetTex(node.mComImageId, ref r);
		node.mImageRect.width = r.width * dExpScale;
	}
};
