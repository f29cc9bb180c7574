/*
 * Drives the main menu screen. Load puts the prefab under a full-screen backdrop that takes over
 * its background image, wires button ids to CallBack and places a card view inside each of the
 * slot nodes 41, 42 and 43. Show(true) refreshes every label from player data (the current sprite,
 * two item counts, the achievement badge and the card slots), then lays the tree out. CallBack
 * mostly hides this screen and opens another panel. Update re-shows on mChange, toggles a speech
 * bubble on a random timer, and opens the card tip when the mouse is held on a slot.
 */
using System;
using UnityEngine;

public class ui_main
{
    /// <summary>
    /// Screen-sized backdrop holding mNode; it is null until Load runs, and its mVisible is what
    /// IsVisible and Update test.
    /// </summary>
    uinode mBack;

    public uinode mNode;
    public bool mChange = false;

    //动画
    bool mMouseDown = false;
    float mMouseT = 0;

    /// <summary>
    /// Seconds until the speech bubble, node 15, next toggles; it starts at 0, so the first Update
    /// after showing toggles it.
    /// </summary>
    float mSleepT = 0;

    //卡片
    uinode[] mCardNode = new uinode[3];
    public ui_main()
    {
    }

    public bool IsVisible()
    {
        if (mBack == null)
        {
            return false;
        }

        return mBack.mVisible;
    }

    public void UnLockCallback(int id, ref uinode node)
    {
        // This is wired only to the slot 3 background while that slot is unused; it opens the big
        // tip in its Slot3 job.
        gDefine.mBigTip.mJob = ui_BigTip.eJob.Slot3;
        gDefine.mBigTip.Show(true);
    }

    /// <summary>
    /// Most branches hide this screen, prepare the target panel and flag it as opened from the main
    /// screen before showing it; ids 8 and 51 leave this screen visible.
    /// </summary>
    public void CallBack(int id, ref uinode node)
    {
        if (id == 1) //开始
        {
            return;
        }
        else if (id == 2) //成就
        {

            return;
        }
        else if (id == 3) //伙伴
        {

            return;
        }
        else if (id == 8) //零钻
        {
            // The crystal shop opens over this screen, which stays up.
            gDefine.gBuyCrystalUI.Clear();
            gDefine.gBuyCrystalUI.mIsFromMain = true;
            gDefine.gBuyCrystalUI.Show(true);

            return;
        }
        else if (id == 9) //成就
        {
            gDefine.gAchiveUI.Show(true);
            gDefine.mMainUI.Show(false);
            return;
        }
        else if (id == 29) //强化
        {
            Show(false);
            gDefine.gChooseSpriteUI.ReClear();
            gDefine.gChooseSpriteUI.mIsFromMain = true;
            gDefine.gChooseSpriteUI.Show(true);
        
            return;
        }
        else if (id == 30) //进化
        {
            Show(false);
            gDefine.gGrowUpUI.Clear();
            gDefine.gGrowUpUI.mIsFromMain = true;
            gDefine.gGrowUpUI.Show(true);

            return;
        }
        else if (id == 44) //更换卡片
        {
            Show(false);
            gDefine.gChangeCard.Show(true);
            return;
        }
        else if (id == 45) //卡片选择
        {
            Show(false);
            gDefine.gChooseCardUI.Clear();
            gDefine.gChooseCardUI.mIsFromMain = true;
            gDefine.gChooseCardUI.Show(true);
            return;
        }
        else if (id == 50)
        {
            Show(false);
            gDefine.gChapterUI.ReInit(gDefine.gCurChapterId);
            gDefine.gChapterUI.Show(true);
            return;
        }
        else if (id == 51)
        {
            // Shows a short text tip and returns without changing panels.
            gDefine.gUIManager.AddTip("该功能即将开放", 1.0f, 0xE3 / 255.0f, 0x2B / 255.0f, 0.5f);
            return;
        }
    }

    public void Show(bool visible = true)
    {
        if (mNode == null)
        {
            Load();
        }

        if (mNode == null)
        {
            return;
        }

        // Refresh and layout run only when showing; hiding just clears mVisible.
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
        //进化指示
        uinode node = mNode.FindById(11, false);
        // Nodes 11 to 14 start hidden; ReSetParam later shows node 14 whenever an achievement can
        // be claimed.
        node.mVisible = false;

        //进化指示
        node = mNode.FindById(12, false);
        node.mVisible = false;

        //进化指示
        node = mNode.FindById(13, false);
        node.mVisible = false;

        //进化指示
        node = mNode.FindById(14, false);
        node.mVisible = false;

        //开始
        node = mNode.FindById(3, false);
        node.mCallBack = this.CallBack;
        node.mIsButton = true;

        //成就
        node = mNode.FindById(2, false);
        node.mCallBack = this.CallBack;
        node.mIsButton = true;

        //图鉴
        node = mNode.FindById(1, false);
        node.mCallBack = this.CallBack;
        node.mIsButton = true;

        //钻石充值
        node = mNode.FindById(8, false);
        node.mCallBack = this.CallBack;
        node.mIsButton = true;

        //成就
        node = mNode.FindById(9, false);
        node.mCallBack = this.CallBack;
        node.mIsButton = true;

        //强化
        node = mNode.FindById(29, false);
        node.mCallBack = this.CallBack;
        node.mIsButton = true;

        //进化
        node = mNode.FindById(30, false);
        node.mCallBack = this.CallBack;
        node.mIsButton = true;
        
        //选卡
        node = mNode.FindById(44, false);
        node.mCallBack = this.CallBack;
        node.mIsButton = true;

        //战斗
        node = mNode.FindById(45, false);
        node.mCallBack = this.CallBack;
        node.mIsButton = true;

        //地图
        node = mNode.FindById(50, false);
        node.mCallBack = this.CallBack;
        node.mIsButton = true;

        //设置
        node = mNode.FindById(51, false);
        node.mCallBack = this.CallBack;
        node.mIsButton = true;

        //成就
        node = mNode.FindById(9, false);
        node.mCallBack = this.CallBack;
        node.mIsButton = true;

        // Each slot node 41, 42 and 43 gets its own card prefab at offset 0,0, kept in mCardNode
        // at index slot − 1 so ReSetParam can fill or hide it.
        node = mNode.FindById(41, false);

        mCardNode[0] = gDefine.gUIManager.LoadInGame("ui_sel_card_1");
        mCardNode[0].mIsDrySon = true;
        mCardNode[0].mRect.x = 0;
        mCardNode[0].mRect.y = 0;
        node.AddChild(mCardNode[0]);

        node = mNode.FindById(42, false);

        mCardNode[1] = gDefine.gUIManager.LoadInGame("ui_sel_card_1");
        mCardNode[1].mIsDrySon = true;
        mCardNode[1].mRect.x = 0;
        mCardNode[1].mRect.y = 0;
        node.AddChild(mCardNode[1]);

        node = mNode.FindById(43, false);

        mCardNode[2] = gDefine.gUIManager.LoadInGame("ui_sel_card_1");
        mCardNode[2].mIsDrySon = true;
        mCardNode[2].mRect.x = 0;
        mCardNode[2].mRect.y = 0;
        node.AddChild(mCardNode[2]);
    }

    void ReSetParam()
    {
        uinode node = mNode.FindById(5, false);
        node.mText = gDefine.gPlayerData.mPlayerMoney.ToString();

        node = mNode.FindById(7, false);
        node.mText = gDefine.gPlayerData.mPlayerRedCrystal.ToString();

        CResSpriteData resp = gDefine.gResSprite.Get(gDefine.gCurSpriteId);
        // The current sprite must exist in both the resource table and the save data, because
        // csp.lvl picks the level row whose hp and speed are shown.
        CSaveSprite csp = gDefine.gPlayerData.GetSprite(gDefine.gCurSpriteId);
        CResSpriteLvLData spLVl = gDefine.gResSpritelvl.Get(gDefine.gCurSpriteId, csp.lvl);

        //小人显示
        node = mNode.FindById(21, false);
        node.mComImageId = resp.ball_pic;
        node = mNode.FindById(22, false);

        node.mText = resp.name;

        node = mNode.FindById(23, false);
        node.mText = "等级 " + csp.lvl.ToString();
        node = mNode.FindById(24, false);
        node.mText = "生命 " + spLVl.hp.ToString();
        node = mNode.FindById(25, false);
        node.mText = "速度 " + spLVl.speed.ToString();


        node = mNode.FindById(27, false);
        CResSkillData skillData = gDefine.gResSkill.Get(resp.skill);
        node.mComImageId = skillData.icon;
        node = mNode.FindById(28, false);
        node.mText = skillData.name;

        node = mNode.FindById(10, false);
        node.mComImageId = resp.full_pic;

        //300
        node = mNode.FindById(33, false);
        // The counts for items 301 and 302 fall back to "0" when the player holds no entry for
        // that item.
        PlayerItemData pid = gDefine.gPlayerData.GetItemData(301);
        if(pid == null)
        {
            node.mText = "0";
        }
        else
        {
            node.mText = pid.itemNum.ToString();
        }

        node = mNode.FindById(35, false);
        pid = gDefine.gPlayerData.GetItemData(302);
        if (pid == null)
        {
            node.mText = "0";
        }
        else
        {
            node.mText = pid.itemNum.ToString();
        }

        //成就
        node = mNode.FindById(15, false);
        // Each refresh hides the speech bubble; mSleepT is left as is, so Update shows the bubble
        // again when that countdown next runs out.
        node.mVisible = false;
        node = mNode.FindById(14, false);
        if (gDefine.gAchiveUI.IsCanGetAchive())
        {
            node.mVisible = true;
        }
        else
        {
            node.mVisible = false;
        }


        //卡牌初始化
        for (int i = 1; i <= 3; i++)
        {
            CSaveSolt cs = gDefine.gPlayerData.GetSlot(i);
            // The background's button flag is reset first, so only the locked slot 3 case below
            // turns it back on.
            mNode.FindById(41 + i - 1, false).mIsButton = false;
            // There are three outcomes. An unused slot hides the card and shows the lock overlay.
            // A used slot with a positive cardid shows the card and hides the overlay. A used
            // empty slot hides both.
            if (cs.used == false) //没开启
            {
                mCardNode[i - 1].mVisible = false;

                uinode bg = mNode.FindById(41 + i - 1, false);
                bg.mComImageId = gDefine.GetCardLvL0ByPinZhi(-1); ;

                // Only a locked slot 3 becomes a button, routed to UnLockCallback; locked slots 1
                // and 2 are not buttons.
                if (i == 3)
                {
                    bg.mCallBack = this.UnLockCallback;
                    bg.mIsButton = true;
                }
                else
                {
                    bg.mIsButton = false;
                }

                bg = mNode.FindById(46 + i - 1, false);
                bg.mVisible = true;
            }
            else
            {
                if (cs.cardid > 0)
                {
                    mCardNode[i - 1].mVisible = true;
                    ReInitCard(mCardNode[i - 1], cs.cardid);

                    uinode bg = mNode.FindById(41 + i - 1, false);
                    bg.mComImageId = gDefine.GetCardLvL0ByPinZhi(-1);

                    bg = mNode.FindById(46 + i - 1, false);
                    bg.mVisible = false;
                }
                else
                {
                    mCardNode[i - 1].mVisible = false;

                    uinode bg = mNode.FindById(41 + i - 1, false);
                    bg.mComImageId = gDefine.GetCardLvL0ByPinZhi(-1); ;

                    bg = mNode.FindById(46 + i - 1, false);
                    bg.mVisible = false;
                }
            }
        }
    }

    /// <summary>
    /// The card view is filled only when the player's save holds this card: icon in node 3, name in
    /// 4, quality frame in 1 as a button carrying the card id in mParamValue, stars in 2, and node
    /// 5 hidden.
    /// </summary>
    void ReInitCard(uinode n, int cardid)
    {
        int charid = cardid;
        // mIsDrySon is off while the child nodes are edited and turned back on at the end, as with
        // the lose panel's rows.
        n.mIsDrySon = false;

        CResCard rc = gDefine.gResCard.GetCard(charid);
        CSaveCard sc = gDefine.gPlayerData.GetCard(charid);
        if (sc != null)
        {
            uinode node = n.FindById(3, true);
            node.mComImageId = rc.icon;
            node.mVisible = true;

            node = n.FindById(4, true);
            node.mText = rc.name;
            node.mVisible = true;

            node = n.FindById(1, true);
            node.mComImageId = gDefine.GetCardLvL0ByPinZhi(rc.pinzhi);
            node.mVisible = true;
            node.mIsButton = true;
            node.mParamValue = charid;

            node = n.FindById(2, true);
            node.mComImageId = gDefine.GetStarIconByStarNum(sc.starnum);
            node.mVisible = true;

            node = n.FindById(5, true);
            node.mVisible = false;
        }
        else
        {
            // Without a saved card the frame falls back to quality -1 and stops being a button,
            // and nodes 2 to 4 are hidden.
            uinode bg = n.FindById(1, true);
            bg.mComImageId = gDefine.GetCardLvL0ByPinZhi(-1);
            bg.mIsButton = false;

            for (int i = 2; i <= 4; i++)
            {
                bg = n.FindById(i, true);
                bg.mVisible = false;
            }
        }

        n.mIsDrySon = true;
    }

    public void Load()
    {
        mBack = new uinode();
        mNode = gDefine.gUIManager.LoadInGame("ui_main");
        // The prefab's background image moves to the backdrop, which ResetPos sizes to the whole
        // screen, and mNode's own image id is set to -1.
        mBack.mComImageId = mNode.mComImageId;
        mNode.mComImageId = -1;
        mBack.AddChild(mNode);
        gDefine.gUIManager.AddUinode(mBack);

        // Buttons and card views are wired once here; later Show calls only refresh their content.
        InitGirdButton();
    }

    void ResetPos()
    {
        mBack.mRect.x = 0;
        mBack.mRect.y = 0;
        mBack.mRect.width = Screen.width;
        mBack.mRect.height = Screen.height;

        mBack.mCurRect = mBack.mRect;

        Rect rect = gDefine.CalcUIPos(mNode.mRect, true, true); //左上角
        float scale = gDefine.CalcUIScale();

        mNode.mCurRect = rect;
        mNode.ReClcPos(scale, true, false);

        // Nodes 1, 2, 3, 4 and 6 are placed after the mNode pass: each gets its current y set to
        // 0, then its own ReClcPos with both flags true, where the mNode pass used true, false.
        uinode accLand = mNode.FindById(1, true);
        accLand.mCurRect.y = 0;
        accLand.ReClcPos(gDefine.CalcUIScale(), true, true);

        accLand = mNode.FindById(2, true);
        accLand.mCurRect.y = 0;
        accLand.ReClcPos(gDefine.CalcUIScale(), true, true);


        accLand = mNode.FindById(3, true);
        accLand.mCurRect.y = 0;
        accLand.ReClcPos(gDefine.CalcUIScale(), true, true);

        accLand = mNode.FindById(4, true);
        accLand.mCurRect.y = 0;
        accLand.ReClcPos(gDefine.CalcUIScale(), true, true);

        accLand = mNode.FindById(6, true);
        accLand.mCurRect.y = 0;
        accLand.ReClcPos(gDefine.CalcUIScale(), true, true);
        mBack.UpdateState();
    }

    public void ChangeResolution()
    {
        if (mBack != null && mBack.mVisible)
        {
            Show(true);
        }
    }

    public void Update()
    {
        if (mBack == null || mBack.mVisible == false)
        {
            return;
        }

        if (mChange)
        {
            mChange = false;
            Show(true);
        }

        //主界面活泼乱动效果
        mSleepT -= Time.deltaTime;
        if (mSleepT < 0)
        {
            uinode node = mNode.FindById(15, false);
            if (node.mVisible)
            {
                node.mVisible = false;
                mSleepT = UnityEngine.Random.Range(5, 10);
            }
            else
            {
                node.mVisible = true;
                mSleepT = UnityEngine.Random.Range(8, 15);
                node = mNode.FindById(16, false);
                string[] names = new string[] {"主人,欢迎回来.", "冰冰棒.棒棒冰","冰冰爱棒棒的冰冰.", "一起去地城打怪吧", "主人，你看过魔女的传说么" };
                // Range(0, names.Length) returns 0 to 4, a valid index into the five lines.
                node.mText = names[UnityEngine.Random.Range(0, names.Length)];
                node.mIsNeedTextBlackFrame = false;
            }
        }

        //防止chrome报错
        if (mMouseDown) {
            // mMouseT grows only while the button is held; a new press on this frame resets it to
            // 0 just below.
            mMouseT +=  Time.deltaTime;
        }

        if (Input.GetMouseButtonDown(0)) {
            mMouseDown = true;
            mMouseT = 0;
        }

        if (Input.GetMouseButtonUp(0)) { 
            mMouseDown = false;
        }

        // Runs only while the button is held, GUI.changed is false and the card tip is hidden; the
        // last test keeps the tip from being reopened every frame while it is up.
        if (GUI.changed == false && gDefine.gUIManager.mCardTip.IsVisible() == false && mMouseDown)
        {
            //老鼠滚动
            if (Input.mouseScrollDelta.magnitude > 5)
            {
                mMouseT = 0;
            }

            // Holding for more than 0.05 seconds counts as a long press; the mouse y is flipped
            // from bottom-up to the top-down rects of the nodes.
            if (mMouseT > 0.05f)
            {
                Vector3 v = Input.mousePosition;
                v.y = Screen.height - v.y;

                //卡片1
                uinode node = mNode.FindById(41, false);

                if (node.mCurRect.Contains(v))
                {
                    CSaveSolt s0 = gDefine.gPlayerData.GetSlot(1);
                    // Slot 1 shows the card tip when cardid is positive and the slot tip
                    // otherwise, then returns so later slots are not tested.
                    if (s0.cardid <= 0)
                    {
                        gDefine.gUIManager.mCardTip.AddSlotRef(1, node);
                        gDefine.gUIManager.mCardTip.Show(true);
                    }
                    else
                    {
                        gDefine.gUIManager.mCardTip.AddCardRef(s0.cardid, node);
                        gDefine.gUIManager.mCardTip.Show(true);
                    }
                    return;
                }



                //卡片2
                node = mNode.FindById(42, false);
                if (node.mCurRect.Contains(v))
                {
                    CSaveSolt s0 = gDefine.gPlayerData.GetSlot(2);
                    // An unused slot 2 shows a slot tip. A used one shows the card or, for a
                    // cardid of 0 or less, the slot, and then returns.
                    if (s0.used == false)
                    {
                        gDefine.gUIManager.mCardTip.AddSlotRef(2, node);
                        gDefine.gUIManager.mCardTip.Show(true);
                    }
                    else
                    {
                        if (s0.cardid <= 0)
                        {
                            gDefine.gUIManager.mCardTip.AddSlotRef(2, node);
                            gDefine.gUIManager.mCardTip.Show(true);
                        }
                        else
                        {
                            gDefine.gUIManager.mCardTip.AddCardRef(s0.cardid, node);
                            gDefine.gUIManager.mCardTip.Show(true);
                        }
                        return;
                    }
                }

                //卡片3
                node = mNode.FindById(43, false);
                if (node.mCurRect.Contains(v))
                {
                    CSaveSolt s0 = gDefine.gPlayerData.GetSlot(3);
                    // Slot 3 opens a tip only when the slot is used.
                    if (s0.used == false)
                    {

                    }
                    else
                    {
                        if (s0.cardid <= 0)
                        {
                            gDefine.gUIManager.mCardTip.AddSlotRef(3, node);
                            gDefine.gUIManager.mCardTip.Show(true);
                        }
                        else
                        {
                            gDefine.gUIManager.mCardTip.AddCardRef(s0.cardid, node);
                            gDefine.gUIManager.mCardTip.Show(true);
                        }
                        return;
                    }
                }
            }
        }
    }
}
