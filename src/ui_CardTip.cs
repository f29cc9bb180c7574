/*
 * Shows a small floating tip above a card, a card slot or an NPC, depending on which of
 * AddCardRef, AddSlotRef or AddNpcRef ran last before Show. Each Add call clears the other ids,
 * and ReSetParam checks card, then NPC, then slot, filling text node 2 from card data with
 * star-scaled values, from NPC data, or from slot lock state. ResetPos anchors the tip above the
 * referenced node or point and keeps it inside the screen width. Update counts down mSleepTime,
 * which blocks Show(true), and hides an open tip on a left-button release.
 */
using UnityEngine;

public class ui_CardTip
{
    private int mNpcId = -1;
	private int mSlot = -1;
	
	/// <summary>
	/// Show(true) does nothing while this is above zero. It starts at 0.5 seconds, and Update
	/// counts it down every frame.
	/// </summary>
	public float mSleepTime = 0.5f;

    /// <summary>
    /// Only the three ids are reset here; mRefNode and mRefPos keep their old values.
    /// </summary>
    private void Clear()
    {
        mCardid = -1;
		mNpcId = -1;
		mSlot = -1;
    }

    public void AddSlotRef(int slot, uinode n)
    {
        Clear();
        mRefNode = n;
		mSlot = slot;
    }
	
    public void AddCardRef(int cardid, uinode n)
    {
        Clear();
        mCardid = cardid;
        mRefNode = n;
    }
	
    public void AddNpcRef(int npcid, Vector2 pos)
    {
        Clear();
        mNpcId = npcid;
        mRefPos = pos;
    }
	
    public bool IsVisible()
    {
        if (mBack == null)
            return false;
        return mBack.mVisible;
    }

    public void CallBack(int id, ref uinode node)
    {
        mChange = true;
    }

    public void Show(bool visible = true)
    {
		// Returning this early also skips Load, so an ignored request changes nothing.
		if(visible && mSleepTime > 0f)
		{
			return;
		}
		
        if(mNode == null)
        {
            Load();
        }
        if(mNode == null)
            return;

        if(visible)
        {
			ReSetParam();
            ResetPos();
            mBack.UpdateState();
        }
        mBack.mVisible = visible;
    }
	
    void ReInitCard()
	{
		uinode n = mNode.FindById(2, false);
		
		CResCard card = gDefine.gResCard.GetCard(mCardid);
		CSaveCard rec = gDefine.gPlayerData.GetCard(mCardid);
		if(rec != null)
		{
			string t = card.text;
			// Each placeholder becomes the base value plus the per-star bonus times the star
			// count, cut to an int. For example, value_1 10, add_1 2 and 3 stars give 16.
			int v = (int)(card.value_1 + card.add_1*rec.starnum);
			t = t.Replace("<<value_1>>", v.ToString());

			v = (int)(card.value_2 + card.add_2*rec.starnum);
			t = t.Replace("<<value_2>>", v.ToString());

			v = (int)(card.CD + card.add_CD*rec.starnum);
			t = t.Replace("<<cd>>", v.ToString());
			
			n.mText = t;
		}
		else
		{
			// Cards the player does not own get a fixed message instead of stats.
			n.mText = "尚未获得这个卡牌，可通过定时抽取，奖卷抽取，红钻抽取获得";
		}
	}
	
    void ReInitNpc()
	{
		uinode n = mNode.FindById(2, false);
		CResNpcData npcr = gDefine.gResNpc.Get(mNpcId);
		n.mText = "<color=#ffee11>" + npcr.name + "</color>:" + npcr.text;
		n.mIsRichText = true;
	}
	
    void ReInitSlot()
	{
		uinode n = mNode.FindById(2, false);
		CSaveSolt slot = gDefine.gPlayerData.GetSlot(mSlot);
		if(slot.used == false)
		{
			// An unused slot other than 2 or 3 gets no new text and keeps whatever node 2 showed
			// before.
			if(mSlot == 2)
				n.mText = "通关第一章，就可以解锁啦";
			else if(mSlot == 3)
				n.mText = "只要一些水晶就可以解锁啦";
		}
		else
		{
			n.mText = "安装卡牌战斗会轻松许多哦";
		}
	}

        void ReSetParam()
        {
			// An id must be above zero to count, so a card id of 0 or -1 falls through to the NPC
			// check and then the slot check.
			if (mCardid > 0)
			{
                ReInitCard();
			}
			else if(mNpcId > 0)
			{
				ReInitNpc();
			}
			else if(mSlot > 0)
			{
				ReInitSlot();
			}
        }
        public void Load()
        {
            mNode = gDefine.gUIManager.LoadInGame("ui_card_tip");
            mBack = new uinode();
            mBack.mComImageId = -1;
            mBack.AddChild(mNode);
        }
        void ResetPos()
        {
            mBack.mRect.x = 0f;
            mBack.mRect.y = 0f;
            mBack.mRect.width = Screen.width;
            mBack.mRect.height = Screen.height;
            mBack.mCurRect = mBack.mRect;

            Rect r = gDefine.CalcUIPos(mNode.mRect, true);
            float scale = gDefine.CalcUIScale();
            mNode.mCurRect = r;
			// Card and slot tips are centered on the reference node and sit directly above it. For
			// example, a 200-wide tip over a node at x 50 with width 100 gets x 0. The NPC point
			// is applied after the first ReClcPos instead.
			if(mCardid > 0 || mSlot > 0)
			{
				if (mRefNode != null)
				{
					mNode.mCurRect.x = mRefNode.mCurRect.x + mRefNode.mCurRect.width * 0.5f - mNode.mCurRect.width / 2f;
					mNode.mCurRect.y = mRefNode.mCurRect.y - mNode.mCurRect.height;
                }
			}
            mNode.ReClcPos(scale, true);
			if(mNpcId > 0)
			{
				mNode.mCurRect.x = mRefPos.x - mNode.mCurRect.width /2f;
				mNode.mCurRect.y = mRefPos.y - mNode.mCurRect.height;
			}
			
			// Only horizontal overflow is corrected: on an 800-wide screen, a 200-wide tip at x
			// 700 moves to 600.
			if(mNode.mCurRect.x <= 0f)
			{
				mNode.mCurRect.x = 0f;
			}
			if(mNode.mCurRect.x + mNode.mCurRect.width > Screen.width)
			{
				mNode.mCurRect.x = Screen.width - mNode.mCurRect.width;
			}

            mNode.ReClcPos(gDefine.CalcUIScale(), true,true);
            mBack.UpdateState();
        }
        public void ChangeResolution()
        {
            if (mBack != null && mBack.mVisible)
            {
                Show();
            }
        }
        public void Update()
        {
			mSleepTime -= Time.deltaTime;
			if(mSleepTime > 0f)
			{
				return;
			}
			
			
            if (mBack == null || !mBack.mVisible)
                return;

            if (mChange)
            {
                mChange = false;
                Show();
            }
			
            // A left-button release hides the tip and starts a one-second cooldown, so the same
            // press cannot reopen it at once.
            if(Input.GetMouseButtonUp(0))
            {
                Show(false);
				mSleepTime = 1f;
            }
        }

        public bool mChange = false;

        public uinode mNode;
		
        public uinode mBack;

        int mCardid;

        uinode mRefNode;
        public Vector2 mRefPos;
}
