/*
 * Runs the card-draw screen. Load builds a node tree from "ui_draw_card" under a half-black
 * full-screen backdrop and wires its buttons to CallBack. Show loads on demand, refreshes texts
 * and layout, then toggles the backdrop. CallBack handles the back, card map and crystal purchase
 * buttons and three draw tiers; a paid draw deducts its cost, asks gResCard for one to three
 * cards, and hands the same ids to the step-one reveal screen and to the card map. Update redraws
 * while visible when mChange is set, and keeps the 12-hour cooldown of the basic draw current.
 */
using System;
using UnityEngine;


public class ui_ChooseCard
{
	/// <summary>
	/// Full-screen backdrop that owns mNode. Its mVisible is the screen's visibility, and it stays
	/// null until Load runs, which IsVisible and Update treat as hidden.
	/// </summary>
	uinode mBack;

	public uinode mNode;

	/// <summary>
	/// Set by CallBack; Update consumes it by calling Show once, which refreshes the counts.
	/// </summary>
	public bool mChange = false;

	/// <summary>
	/// Origin flags: CallBack's back button checks mFromPrepare, then mFromNotice, then
	/// mIsFromMain, and falls back to the start screen when none is set.
	/// </summary>
	public bool mFromNotice = false;

	public bool mFromPrepare = false;

    public bool mIsFromMain = false;

	public float mItemUIScale = 1.0f;
    public ui_ChooseCard()
    {

    }

    /// <summary>
    /// Resets only the origin flags; mChange and the node tree are left as they are.
    /// </summary>
    public void Clear()
    {
        mFromNotice = false;
        mFromPrepare = false;
        mIsFromMain = false;
    }

    public bool IsVisible()
    {
        if (mBack == null)
        {
            return false;
        }
        return mBack.mVisible;
    }

    /////////////////////////////////////////////////////////////////////////////////////
    public void CallBack(int id, ref uinode node)
    {

        // Back button. It returns early, so unlike the other ids it leaves mChange unset.
        if (id == 1)
        {
            Show(false);
            if (this.mFromPrepare)
            {
                gDefine.gPrepareUI.Show();
            }
			else if(this.mFromNotice)
			{
				gDefine.gNoticeUp.Show();
			}
            else if(this.mIsFromMain)
            {
                gDefine.mMainUI.Show();
            }
            else
            {
                gDefine.gStartUI.Show();
            }
            return;
        }
        else if (id == 2)
        {
            // Hides this screen and opens the card map.
            Show(false);
            gDefine.gCardmapUI.Show();
        }
        else if(id == 6)
        {
            // Crystal purchase button; this screen stays visible underneath.
            gDefine.gBuyCrystalUI.Clear();
            gDefine.gBuyCrystalUI.Show();
        }
        else if (id == 10 || id == 16)
        {
            //普通抽
            if (gDefine.gPlayerData.mPlayerMoney >= 1000)
            {
                // The basic draw costs 1000 mPlayerMoney. Paying also stamps mFreeChouQuTime with
                // the current DateTime ticks, which starts the countdown that ReSetParam and
                // Update read. With less than 1000, nothing is spent or drawn, yet mChange is
                // still set at the end.
                gDefine.gPlayerData.mPlayerMoney -= 1000;
                gDefine.gPlayerData.mFreeChouQuTime = System.DateTime.Now.Ticks;

                Show(false);
                // GetNewCard(1) picks the card. The id goes to the reveal screen, which is cleared
                // before SetNewCard and shown before Begin, and to the card map, which records it
                // while kept hidden with Show(false).
                int iid = gDefine.gResCard.GetNewCard(1);
                gDefine.gChooseCardStep1UI.Clear();
                gDefine.gChooseCardStep1UI.SetNewCard(iid);
                gDefine.gChooseCardStep1UI.Show();
                gDefine.gChooseCardStep1UI.Begin();

                gDefine.gCardmapUI.ClearNewCard();
                gDefine.gCardmapUI.SetNewCard(iid);
                gDefine.gCardmapUI.Show(false);
            }

        }
        else if (id == 20 || id == 26)
        {
            //中级抽
            bool enough = false;
            //优先消耗 优质铜矿石
            PlayerItemData data = gDefine.gPlayerData.GetItemData(301);
            // Middle draw: 10 of item 301 are spent first when at least that many are owned. A
            // null from GetItemData counts as not enough.
            if (data != null)
            {
                if (data.itemNum >= 10)
                {
                    data.itemNum -= 10;
                    enough = true;
                }
            }


            // The fallback cost is 500 red crystal. If the player has less, the crystal shop opens
            // and the method returns before mChange is set, with no card drawn.
            if (!enough)
            {
                //消耗红水晶
                if (gDefine.gPlayerData.mPlayerRedCrystal >= 500)
                {
                    gDefine.gPlayerData.mPlayerRedCrystal -= 500;

                    enough = true;
                }
                else
                {
                    gDefine.gBuyCrystalUI.Clear();
                    gDefine.gBuyCrystalUI.Show();
                    return;
                }
            }

            if (!enough)
            {
                return;
            }


            Show(false);
            // Two cards, from pools 2 and 3, are queued in that order, and the reveal screen shows
            // them one after another.
            int iid = gDefine.gResCard.GetNewCard(2);
            int iid2 = gDefine.gResCard.GetNewCard(3);

            gDefine.gChooseCardStep1UI.Clear();
            gDefine.gChooseCardStep1UI.SetNewCard(iid);
            gDefine.gChooseCardStep1UI.SetNewCard(iid2);
            gDefine.gChooseCardStep1UI.Show();
            gDefine.gChooseCardStep1UI.Begin();


            gDefine.gCardmapUI.ClearNewCard();
            gDefine.gCardmapUI.SetNewCard(iid);
            gDefine.gCardmapUI.SetNewCard(iid2);
            gDefine.gCardmapUI.Show(false);

        }
        else if (id == 30 || id == 36)
        {
            //高级抽
            bool enough = false;
            //优先消耗白银铜矿石
            PlayerItemData data = gDefine.gPlayerData.GetItemData(302);
            // The high draw mirrors the middle one, with item 302, 1500 red crystal, and three
            // cards from pools 4, 5 and 6.
            if (data != null)
            {
                if (data.itemNum >= 10)
                {
                    data.itemNum -= 10;
                    enough = true;
                }
            }

            if (!enough)
            {
                //消耗红水晶
                if (gDefine.gPlayerData.mPlayerRedCrystal >= 1500)
                {
                    gDefine.gPlayerData.mPlayerRedCrystal -= 1500;

                    enough = true;
                }
                else
                {
                    gDefine.gBuyCrystalUI.Clear();
                    gDefine.gBuyCrystalUI.Show();
                    return;
                }
            }

            if (!enough)
            {
                return;
            }


            Show(false);
            int iid = gDefine.gResCard.GetNewCard(4);
            int iid2 = gDefine.gResCard.GetNewCard(5);
            int iid3 = gDefine.gResCard.GetNewCard(6);

            gDefine.gChooseCardStep1UI.Clear();
            gDefine.gChooseCardStep1UI.SetNewCard(iid);
            gDefine.gChooseCardStep1UI.SetNewCard(iid2);
            gDefine.gChooseCardStep1UI.SetNewCard(iid3);
            gDefine.gChooseCardStep1UI.Show();
            gDefine.gChooseCardStep1UI.Begin();


            gDefine.gCardmapUI.ClearNewCard();
            gDefine.gCardmapUI.SetNewCard(iid);
            gDefine.gCardmapUI.SetNewCard(iid2);
            gDefine.gCardmapUI.SetNewCard(iid3);
            gDefine.gCardmapUI.Show(false);
        }
        // Reached by every id except 1 and the branches that open the crystal shop for want of
        // crystal. Update picks it up only while the screen is visible.
        mChange = true;
    }
    /////////////////////////////////////////////////////////////////////////////////////
    public void Show(bool visible = true)
    {
        // Loads lazily on the first call. The second null check leaves quietly if loading gave no
        // node.
        if (mNode == null)
        {
            Load();
        }
        if (mNode == null)
        {
            return;
        }
        // Only showing refreshes texts and layout; hiding just clears the backdrop's flag.
        if (visible)
        {
            ReSetParam();
            ResetPos();
            mBack.UpdateState();
        }

        mBack.mVisible = visible;
    }

    void InitGirdButton()
    {
        // Buttons wired here are 1 back, 2 card map, 16, 26 and 36 for the three draws, and 6
        // crystal purchase. Node 10 gets its callback from ReSetParam and Update, which also
        // switch 10 and 16 off during the cooldown. Nodes 20 and 30 are not wired here.
        uinode node = mNode.FindById(1);
        node.mCallBack = CallBack;
        node.mIsButton = true;

        node = mNode.FindById(2);
        node.mCallBack = CallBack;
        node.mIsButton = true;

        node = mNode.FindById(16);//免费抽
        node.mCallBack = CallBack;
        node.mIsButton = true;

        node = mNode.FindById(26);
        node.mCallBack = CallBack;
        node.mIsButton = true;

        node = mNode.FindById(36);
        node.mCallBack = CallBack;
        node.mIsButton = true;

        node = mNode.FindById(6);
        node.mCallBack = CallBack;
        node.mIsButton = true;
    }

    void ReSetParam()
    {
        // Price labels 18, 28 and 38 get placeholder texts here, which the branches below
        // overwrite with the real costs.
        uinode node = mNode.FindById(18);//商店模式抽卡 1000 游戏币
        node.mText = "x100";

        node = mNode.FindById(28);//商店模式抽卡 500 红水晶
        node.mText = "x80";


        node = mNode.FindById(38);//商店高级抽卡 1500 红水晶
        node.mText = "x90";


        // Labels 15, 25 and 35 show how many cards each tier gives.
        node = mNode.FindById(15);
        node.mText = "x1";

        node = mNode.FindById(25);
        node.mText = "x2";

        node = mNode.FindById(35);
        node.mText = "x3";


        //currentvalue
        node = mNode.FindById(4);                                                 //游戏币
        node.mText = gDefine.gPlayerData.mPlayerMoney.ToString();

        node = mNode.FindById(5);                                                 //红水晶
        node.mText = gDefine.gPlayerData.mPlayerRedCrystal.ToString();

        // DateTime ticks are 100-nanosecond units, so dividing by 10,000,000 gives whole seconds.
        // tb is the number of seconds since the last paid basic draw.
        long stick = DateTime.Now.Ticks;
        long otick = gDefine.gPlayerData.mFreeChouQuTime;

        int tb = (int)((stick / 10000000) - (otick / 10000000));

        //普通抽
        if (otick <= 0 || tb > 43200)
        {
            // The draw is ready when no draw has been stamped (otick 0 or less) or more than 43200
            // seconds, 12 hours, have passed. In that case both buttons get CallBack, and money
            // icon 17 and price 18 are shown.
            node = mNode.FindById(10);
            node.mText = string.Empty;
            node.mCallBack = CallBack;

            node = mNode.FindById(16);
            node.mText = string.Empty;
            node.mCallBack = CallBack;


            node = mNode.FindById(17);
            node.mComImageId = gDefine.gMoneyIconMid;
            node.mVisible = true;

            node = mNode.FindById(18);
            node.mText = "x1000";
            node.mVisible = true;
        }
        else
        {
            // Cooling down: the buttons lose their callbacks so clicks do nothing, and the icon
            // and price are hidden.
            node = mNode.FindById(10);
            node.mText = string.Empty;
            node.mCallBack = null;

            node = mNode.FindById(16);
            node.mText = string.Empty;
            node.mCallBack = null;



            // Remaining seconds, split into hours, minutes and seconds. For example, 3725 seconds
            // elapsed leaves 39475, shown as 10:57:55.
            tb = 43200 - tb;

            int hour = tb / 3600;
            int min = (tb % 3600) / 60;
            int sec = (tb % 3600) % 60;

            // node still refers to 16 here, so the countdown appears as the text of button 16.
            node.mText = string.Format("{0:d2}:{1:d2}:{2:d2}",
                hour,
                min,
                sec);

            node = mNode.FindById(17);
            node.mComImageId = gDefine.gMoneyIconMid;
            node.mVisible = false;

            node = mNode.FindById(18);
            node.mText = "x1000";
            node.mVisible = false;
        }

        // The middle tier shows item 301's own icon and x10 when at least 10 are owned, matching
        // the order in which CallBack spends them; otherwise it shows the crystal icon and x500.
        PlayerItemData pp = gDefine.gPlayerData.GetItemData(301);
        CItemData xx = gDefine.gItem.Get(301);
        if (pp != null && pp.itemNum >= 10)
        {
            node = mNode.FindById(27);
            node.mComImageId = xx.icon;

            node = mNode.FindById(28);
            node.mText = "x10";
        }
        else
        {
            node = mNode.FindById(27);
            node.mComImageId = gDefine.gCrystalIconMid;

            node = mNode.FindById(28);
            node.mText = "x500";
        }

        // Same choice for the high tier, with item 302 and 1500 crystal.
        pp = gDefine.gPlayerData.GetItemData(302);
        xx = gDefine.gItem.Get(302);
        if (pp != null && pp.itemNum >= 10)
        {
            node = mNode.FindById(37);
            node.mComImageId = xx.icon;

            node = mNode.FindById(38);
            node.mText = "x10";
        }
        else
        {
            node = mNode.FindById(37);
            node.mComImageId = gDefine.gCrystalIconMid;

            node = mNode.FindById(38);
            node.mText = "x1500";
        }
    }

    public void Load()
    {
        // Loads the layout as a child of a new backdrop drawn with the half-black texture,
        // registers the backdrop with the UI manager, then wires the buttons. Show calls this only
        // while mNode is null, so one backdrop is registered.
        mNode = gDefine.gUIManager.LoadInGame("ui_draw_card");

        mBack = new uinode();
        mBack.mComImageId = gDefine.halfBlackTexId;
        mBack.AddChild(mNode);
        gDefine.gUIManager.AddUinode(mBack);

        InitGirdButton();
    }

    void ResetPos()
    {
        // The backdrop stretches over the whole screen. The layout is placed by CalcUIPos and
        // rescaled, then nodes 7 and 8 and back button 1 are pinned to y 0 and recomputed, with
        // the back button flagged as big.
        mBack.mRect.x = 0;
        mBack.mRect.y = 0;
        mBack.mRect.width = Screen.width;
        mBack.mRect.height = Screen.height;
        mBack.mCurRect = mBack.mRect;

        Rect newR = gDefine.CalcUIPos(mNode.mRect, true, true);
        float newScale = gDefine.CalcUIScale();
        mNode.mCurRect = newR;
        mNode.ReClcPos(newScale, true);


        uinode node = mNode.FindById(7);
        node.mCurRect.y = 0;
        node.ReClcPos(gDefine.CalcUIScale(), true, true);

        node = mNode.FindById(8);
        node.mCurRect.y = 0;
        node.ReClcPos(gDefine.CalcUIScale(), true, true);


        node = mNode.FindById(1);
        node.mCurRect.y = 0;
        node.mIsBigButton = true;
        node.ReClcPos(gDefine.CalcUIScale(), true, true);

        mBack.UpdateState();
    }


    /////////////////////////////////////////////////////////////////////////////////////
    public void ChangeResolution()
    {
        // Re-running Show on a visible screen redoes the layout for the new resolution; a hidden
        // screen is laid out when next shown.
        if (mBack != null && mBack.mVisible)
        {
            Show();
        }
    }


    public void Update()
    {
        if (mBack == null || !mBack.mVisible)
        {
            return;
        }

        // A pending mChange triggers one full Show, which refreshes the currency counts.
        if (mChange)
        {
            mChange = false;
            Show();
        }

        // This cooldown block repeats ReSetParam's so that the countdown label ticks each frame;
        // the two must stay in step.
        long stick = DateTime.Now.Ticks;
        long otick = gDefine.gPlayerData.mFreeChouQuTime;

        int tb = (int)((stick / 10000000) - (otick / 10000000));

        //普通抽
        if (otick <= 0 || tb > 43200)
        {
            uinode node = mNode.FindById(10);
            node.mText = string.Empty;
            node.mCallBack = CallBack;

            node = mNode.FindById(16);
            node.mText = string.Empty;
            node.mCallBack = CallBack;


            node = mNode.FindById(17);
            node.mComImageId = gDefine.gMoneyIconMid;
            node.mVisible = true;

            node = mNode.FindById(18);
            node.mText = "x1000";
            node.mVisible = true;
        }
        else
        {
            uinode node = mNode.FindById(10);
            node.mText = string.Empty;
            node.mCallBack = null;

            node = mNode.FindById(16);
            node.mText = string.Empty;
            node.mCallBack = null;



            // Same hour, minute and second split as in ReSetParam, again written to button 16's
            // text.
            tb = 43200 - tb;

            int hour = tb / 3600;
            int min = (tb % 3600) / 60;
            int sec = (tb % 3600) % 60;

            node.mText = string.Format("{0:d2}:{1:d2}:{2:d2}",
                hour,
                min,
                sec);

            node = mNode.FindById(17);
            node.mComImageId = gDefine.gMoneyIconMid;
            node.mVisible = false;

            node = mNode.FindById(18);
            node.mText = "x1000";
            node.mVisible = false;
        }
    }

}
