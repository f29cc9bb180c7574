/*
 * Runs the pre-battle loadout screen: a 4-by-3 grid of cards 1 to 12, three card slots, the
 * current sprite's portrait and skill, and buttons to start stage mStageId or go to other screens.
 * Each Show(true) returns the grid's item nodes to a pool, rebuilds them from player data and lays
 * the screen out again. Callbacks change slot data and set mChange so Update re-shows the screen
 * on the next frame. Tapping an owned card equips it in a free slot, and tapping a slot empties it
 * or opens the unlock prompt. Holding on a card for over 0.3 seconds opens the shared card tip
 * anchored at that card instead.
 */
using System.Collections;
using UnityEngine;
public class ui_ChangeCard
{
    public ui_ChangeCard()
    {
    }

    /// <summary>
    /// Must be called before the start button (id 8) is pressed, because that button begins the
    /// stage stored here.
    /// </summary>
    public void SetStageId(int stageId)
    {
        mStageId = stageId;
    }

    public bool IsVisible()
    {
        if (mBack == null)
            return false;
        return mBack.mVisible;
    }

    /// <summary>
    /// Buttons 1 and 10 return to the main screen, 9 and 6 open the card and sprite choosers, 8
    /// starts the battle, and 21, 31 and 41 are slots 1 to 3.
    /// </summary>
    public void CallBack(int id, ref uinode node)
    {
        if (id == 1 || id == 10)
        {
            Show(false);
            gDefine.mMainUI.Show(true);
        }
        else if (id == 9)
        {
            Show(false);
            gDefine.gChooseCardUI.Clear();
            gDefine.gChooseCardUI.mIsFromMain = true;
            gDefine.gChooseCardUI.Show(true);
            return;
        }
        else if (id == 6)
        {
            Show(false);
            gDefine.gChooseSpriteUI.ReClear();
            gDefine.gChooseSpriteUI.mIsFromMain = true;
            gDefine.gChooseSpriteUI.Show(true);
        }
        else if (id == 8)
        {
            // Start hides this screen, shows the fight UI, re-inits the chapter and stage screens
            // from the current chapter and stage, then begins mStageId.
            Show(false);
            gDefine.gFightUpUI.Show(true);
            gDefine.gChapterUI.ReInit(gDefine.gCurChapterId);
            gDefine.gStageUI.ReInit(gDefine.gCurStage.id);
            gDefine.mGame.Begin(mStageId);
        }
        else if (id == 21)
        {
            // Slot 1 has no locked case here: pressing it only empties the slot.
            CSaveSolt s1 = gDefine.gPlayerData.GetSlot(1);
            if (s1 != null)
            {
                s1.cardid = -1;
            }
        }
        else if (id == 31)
        {
            CSaveSolt s1 = gDefine.gPlayerData.GetSlot(2);
            if (s1 != null)
            {
                // For slots 2 and 3, a used slot is emptied. An unused one hides this screen and
                // opens the big tip with the matching unlock job, flagged as coming from here.
                if (s1.used)
                {
                    s1.cardid = -1;
                }
                else
                {
					//去解锁
					Show(false);
					gDefine.mBigTip.mIsFromChangeCard = true;
					gDefine.mBigTip.mJob = ui_BigTip.eJob.Slot2;
					gDefine.mBigTip.Show();
                }
            }
        }
        else if (id == 41)
        {
            CSaveSolt s1 = gDefine.gPlayerData.GetSlot(3);
            if (s1 != null)
            {
                if (s1.used)
                {
                    s1.cardid = -1;
                }
                else
                {
					//去解锁
					Show(false);
					gDefine.mBigTip.mIsFromChangeCard = true;
					gDefine.mBigTip.mJob = ui_BigTip.eJob.Slot3;
					gDefine.mBigTip.Show();
                }
            }
        }


        // Slot changes are shown on this screen, so this flag makes Update rebuild the grid and
        // slot views; id 9 returns above and skips it.
        mChange = true;
    }

    /// <summary>
    /// Taps on the card grid are ignored while the card tip is open, and so is the release of a long
    /// press (the tip closes on it before this click), so a long press that shows the tip does not
    /// also equip the card.
    /// </summary>
    public void SelectCallBack(int id, ref uinode node)
    {
        if (gDefine.gUIManager.mCardTip.IsVisible() || mMouseT > 0.3f)
            return;

        // mParamValue holds the card id that ReInitCard stored on the card's frame node.
        int id2 = node.mParamValue;
        if (gDefine.gPlayerData.IsCardAlreadyUsed(id2))
        {
            gDefine.gUIManager.AddTip("该卡牌已装备", 1f, 0.8f, 0.1f, 0.5f);
            return;
        }

        // With no free slot the card is not equipped, but the screen is still refreshed.
        CSaveSolt ss = gDefine.gPlayerData.GetFreeSlot();
        if (ss != null)
        {
            ss.cardid = id2;
        }

        mChange = true;
    }

    public void Show(bool visible = true)
    {
        if (mNode == null)
        {
            Load();
        }
        if (mNode == null)
            return;

        if (visible)
        {
            // Every show rebuilds the grid. Old item nodes go back to the pool first, so repeated
            // Shows from mChange reuse them rather than loading new ones.
            ClearItemNode();
            ReSetParam();
            ResetPos();
            mBack.UpdateState();

			// Actions on button 8 are cleared, then the breathing effect, sized by the current UI
			// scale, is added again on each show.
			uinode chose = mNode.FindById(8, false);
			gDefine.gUIManager.mUIAction.Clear(chose);
			gDefine.gUIManager.mUIAction.AddEffectBreath(chose, 4f, 1f*gDefine.CalcUIScale(), 1f*gDefine.CalcUIScale());
            chose.mText = string.Empty;
			chose.mIs3Piece = false;
			chose.mIs9Piece = false;
            gDefine.gUIManager.SetLockButtonLvL(1);
        }
        else
        {
            gDefine.gUIManager.UnLockButtonLvl(1);
        }
        mBack.mVisible = visible;
    }

    void InitGirdButton()
    {
        //其他网格初始化
        {
            uinode n = mNode.FindById(6, false);
            n.mCallBack = CallBack;
            n.mIsButton = true;
            n.mText = string.Empty;
			n.mButtonLockLVL = 1;
        }


        {
            uinode n = mNode.FindById(9, false);
            n.mCallBack = CallBack;
            n.mText = string.Empty;
            n.mIsButton = true;
			n.mButtonLockLVL = 1;
        }
        {
            uinode n = mNode.FindById(8, false);
            n.mCallBack = CallBack;
            n.mIsButton = true;
			n.mButtonLockLVL = 1;
        }
        {
            uinode n = mNode.FindById(21, false);
            n.mCallBack = CallBack;
            n.mIsBigButton = false;
            n.mIsButton = true;
            n.mButtonLockLVL = 1;
        }
        {
            uinode n = mNode.FindById(31, false);
            n.mCallBack = CallBack;
            n.mIsBigButton = false;
            n.mIsButton = true;
            n.mButtonLockLVL = 1;
        }
        {
            uinode n = mNode.FindById(41, false);
            n.mCallBack = CallBack;
            n.mIsBigButton = false;
            n.mIsButton = true;
            n.mButtonLockLVL = 1;
        }
        {
            // Node 1 starts hidden and node 10 visible; both lead back to the main screen.
            uinode n = mNode.FindById(1, false);
            n.mVisible = false;
            n.mCallBack = CallBack;
            n.mIsButton = true;
            n.mButtonLockLVL = 1;
        }
        {
            uinode n = mNode.FindById(10, false);
            n.mVisible = true;
            n.mCallBack = CallBack;
            n.mIsButton = true;
            n.mIsBigButton = true;
            n.mButtonLockLVL = 1;
        }
        {
            uinode n = mNode.FindById(2, false);
            n.mVisible = false;
        }
        {
            //滚动条
            mScrollCtl = mNode.FindById(7, false);
        }
        {
            // Nodes 51 to 60 are hidden once at load and are not touched again by this screen.
            for (int i = 51; i <= 60; i++)
            {
                uinode n = mNode.FindById(i, false);
                n.mVisible = false;
            }
        }
    }
    void ClearItemNode()
    {
        // Each used node is detached from its parent and pushed onto the unused pool. GetItemNode
        // pops from the end of that pool and loads a new layout only when the pool is empty.
        foreach (uinode n in mItemUsed)
        {
            n.DelSelf();
            n.mIsDrySon = false;
            mItemUnUsed.Add(n);
        }
        mItemUsed.Clear();
    }
    uinode GetItemNode()
    {
        if (mItemUnUsed.Count > 0)
        {
            uinode n = (uinode)mItemUnUsed[mItemUnUsed.Count - 1];
            mItemUnUsed.RemoveAt(mItemUnUsed.Count - 1);
            return n;
        }

        uinode a = gDefine.gUIManager.LoadInGame("ui_sel_card_1");
        return a;
    }
    void ReInitCard(uinode n, int index)
    {
        // Grid index maps directly to card id, so index 0 is card 1 and index 11 is card 12;
        // ChooseCard and Update rely on this order.
        int cardId = index + 1;

        n.mIsDrySon = false;

        CResCard card = gDefine.gResCard.GetCard(cardId);
        CSaveCard rec = gDefine.gPlayerData.GetCard(cardId);
        // Owned cards get icon, name, quality frame, stars and a tap handler carrying the card id.
        // Unowned cards get the -1 frame, no button and hidden children 2 to 4. A reused node that
        // switches from unowned to owned shows those children again.
        if (rec != null)
        {
            uinode nn = n.FindById(3, true);
            nn.mComImageId = card.icon;
            nn.mVisible = true;


            nn = n.FindById(4, true);
            nn.mText = card.name;
            nn.mVisible = true;

            nn = n.FindById(1, true);
            nn.mComImageId = gDefine.GetCardLvL0ByPinZhi(card.pinzhi);
            nn.mVisible = true;
            nn.mIsButton = true;
            nn.mParamValue = cardId;
            nn.mCallBack = SelectCallBack;
            nn.mButtonLockLVL = 1;

            nn = n.FindById(2, true);
            nn.mComImageId = gDefine.GetStarIconByStarNum(rec.starnum);
            nn.mVisible = true;

            nn = n.FindById(5, true);
            nn.mVisible = false;
        }
        else
        {
            uinode nn = n.FindById(1, true);
            nn.mComImageId = gDefine.GetCardLvL0ByPinZhi(-1);
            nn.mIsButton = false;

            for (int i = 2; i <= 4; i++)
            {
                nn = n.FindById(i, true);
                nn.mVisible = false;
            }
        }

        n.mIsDrySon = true;
    }
        void ReSetParam()
        {
            {
                uinode n = null;
                // Cards fill columns from top to bottom, with k as the row (of 3) and l as the
                // column (of 4). For example, i = 7 gives row 1, column 2, at x = width/2 and y =
                // height/3 of the scroll area.
                for (int i = 0; i < 12; i++)
                {
                    n = GetItemNode();
                    n.mVisible = true;
                    ReInitCard(n, i);

                    int k = i % 3;
                    int l = i / 3;

                    n.mRect.x = mScrollCtl.mRect.width / 4f * l;
                    n.mRect.y = mScrollCtl.mRect.height / 3f * k;
                    mItemNum++;

                    mScrollCtl.AddChild(n);

                    mItemUsed.Add(n);
                }
            }

            uinode nn = mNode.FindById(36, false);
            // The lock notes under slots 2 and 3 are shown only while those slots are unused.
            if (gDefine.gPlayerData.GetSlot(2).used == false)
            {
                nn.mVisible = true;
            }
            else
            {
                nn.mVisible = false;
            }
            nn.mColorR = 1f;
            nn.mColorG = 0.8f;
            nn.mColorB = 0.2f;

            nn.mText = "收集25颗星星解锁该卡槽栏位";

            nn = mNode.FindById(46, false);
            if (gDefine.gPlayerData.GetSlot(3).used == false)
            {
                nn.mVisible = true;
            }
            else
            {
                nn.mVisible = false;
            }
            nn.mColorR = 1f;
            nn.mColorG = 0.8f;
            nn.mColorB = 0.2f;
            nn.mText = "使用水晶直接解锁该卡槽栏位";
			
            // Scrolling is turned off for the grid.
            mScrollCtl.mIsScroll = false;

            ResetSpriteData();
            ResetSlotData();
        }
        public void ResetSpriteData()
        {
            // The lookups use gCurSpriteId and the saved sprite level. Node 5 gets the name
            // followed by " Lv." and the level, and nodes 12 and 13 are blanked.
            CSaveSprite sprite = gDefine.gPlayerData.GetSprite(gDefine.gCurSpriteId);
            CResSpriteData spriteData = gDefine.gResSprite.Get(gDefine.gCurSpriteId);
            CResSpriteLvLData spriteLvL = gDefine.gResSpritelvl.Get(gDefine.gCurSpriteId, sprite.lvl);

            CResSkillData skData = gDefine.gResSkill.Get(spriteData.skill);

            uinode nn = mNode.FindById(3, false);
            nn.mComImageId = spriteData.char_pic;


            nn = mNode.FindById(4, false);
            nn.mComImageId = spriteData.ball_pic;

            nn = mNode.FindById(5, false);
            nn.mText = spriteData.name;
            nn.mText += " Lv." + sprite.lvl.ToString();

            nn = mNode.FindById(11, false);
            nn.mText = "技能：" + skData.name;

            nn = mNode.FindById(12, false);
            nn.mText = string.Empty;

            nn = mNode.FindById(13, false);
            nn.mText = string.Empty;

            nn = mNode.FindById(14, false);
            nn.mComImageId = skData.icon;
        }
        public void ResetSlotData()
        {
            //设置槽格数据
            for (int i = 0; i < 3; i++)
            {
                CSaveSolt slot = gDefine.gPlayerData.GetSlot(i + 1);
                // A slot with no card, or one still locked, shows the placeholder, so a locked
                // slot holding a card id also appears empty. The lock icon appears only on an
                // unused slot.
                if (slot.cardid <= 0 || slot.used == false)
                {
                    uinode nn = mNode.FindById(24 + i * 10, false);
                    nn.mVisible = true;
                    nn.mText = "卡牌槽位";

                    nn = mNode.FindById(21 + i * 10, false);

                    nn.mComImageId = gDefine.GetSlotSmallBackByPinZhi(-1);
                    nn.mVisible = true;

                    nn = mNode.FindById(23 + i * 10, false);
                    nn.mComImageId = -1;

                    nn = mNode.FindById(22 + i * 10, false);
                    nn.mComImageId = -1;


                    nn = mNode.FindById(25 + i * 10, false);
                    if (slot.used == false)
                    {
                        nn.mComImageId = gDefine.gLockIconLvL0Icon;
                        nn.mIconImageId = gDefine.gLockIcon;
                        nn.mVisible = true;
                    }
                    else
                    {
                        nn.mVisible = false;
                    }
                }
                else
                {
                    CResCard card = gDefine.gResCard.GetCard(slot.cardid);

                    CSaveCard rec = gDefine.gPlayerData.GetCard(slot.cardid);

                    uinode nn = mNode.FindById(24 + i * 10, false);
                    nn.mVisible = true;
                    nn.mText = card.name;

                    nn = mNode.FindById(21 + i * 10, false);

                    nn.mComImageId = gDefine.GetSlotSmallBackByPinZhi(card.pinzhi);
                    nn.mVisible = true;

                    nn = mNode.FindById(23 + i * 10, false);
                    nn.mComImageId = card.icon;
                    nn.mVisible = true;

                    nn = mNode.FindById(22 + i * 10, false);
                    nn.mComImageId = gDefine.GetStarIconByStarNum(rec.starnum);

                    nn = mNode.FindById(25 + i * 10, false);
                    nn.mComImageId = gDefine.gLockIconLvL0Icon;
                    nn.mIconImageId = gDefine.gLockIcon;
                    nn.mVisible = false;

                }
            }
        }
        public void Load()
        {
            mNode = gDefine.gUIManager.LoadInGame("ui_sel_card");
            mBack = new uinode();
            mBack.mComImageId = gDefine.halfBlackTexId;
            mBack.AddChild(mNode);
            gDefine.gUIManager.AddUinode(mBack);
            InitGirdButton();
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
            mNode.ReClcPos(scale, true);

            {
                // Node 1 is pinned to the top edge after layout. Its button rect is copied from
                // the new position so taps match where it is drawn.
                uinode n = mNode.FindById(1, false);
				n.mCurRect.y = 0f;
                n.mIsBigButton = true;
                n.mBtRect = n.mCurRect;
            }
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
            if (mBack == null || !mBack.mVisible)
                return;

            if (mChange)
            {
                mChange = false;
                Show();
            }
			
			// While another screen holds a lock above this screen's own level 1, long presses are
			// not tracked.
			if (gDefine.gUIManager.GetLockButtonLvL() > 1)
				return;
			
			// The timer grows only while the button is held and is reset to zero on each new
			// press, so mMouseT measures the current hold.
			if(mMouseDown)
			{
				mMouseT += Time.deltaTime;
			}
			if(Input.GetMouseButtonDown(0))
			{
				mMouseDown = true;
				mMouseT = 0f;
			}
			
			if(Input.GetMouseButtonUp(0))
			{
				mMouseDown = false;
			}

            // Long presses are checked only when no GUI control changed this frame and the tip is
            // not already open. A scroll-wheel delta above 5 restarts the timer.
            if (!GUI.changed && !gDefine.gUIManager.mCardTip.IsVisible())
            {
				if(mMouseDown == true)
				{
                    if(Input.mouseScrollDelta.magnitude > 5f)
                    {
                        mMouseT = 0f;
                    }

					if(mMouseT > 0.3f)
					{
                        Vector3 mousePos = Input.mousePosition;
                        // Input.mousePosition counts y up from the bottom, so y is flipped into
                        // the top-down space the node rects are tested in.
                        mousePos.y = Screen.height - mousePos.y;
						int id = ChooseCard(mousePos);
						if (id > 0)
						{
							// ChooseCard returns index + 1, which equals the card id under
							// ReInitCard's mapping, so the same number picks the node and names
							// the card.
							uinode n = (uinode)(mItemUsed[id - 1]);
							gDefine.gUIManager.mCardTip.AddCardRef(id, n);
							gDefine.gUIManager.mCardTip.Show();
						}
					}
				}
            }
        }
        /// <summary>
        /// Returns -1 when no item contains the point; otherwise the first matching rect in
        /// mItemUsed wins.
        /// </summary>
        private int ChooseCard(Vector3 p)
        {
            for (int i = 0; i < mItemUsed.Count; i++)
            {
                uinode n = (uinode)(mItemUsed[i]);
                if(n.mCurRect.Contains(p))
                {
                    return i+1;
                }
            }
            return -1;
        }

        uinode mBack;
    public bool mChange = false;


    public uinode mNode;
    public uinode mScrollCtl;

    public int mItemNum = 0;

    private int mStageId;
	
	private bool mMouseDown = false;
	private float mMouseT = 0f;
	
    /// <summary>
    /// mItemUsed holds the grid's nodes in grid order, and mItemUnUsed holds detached nodes waiting
    /// for reuse.
    /// </summary>
    public ArrayList mItemUsed = new ArrayList();
    private ArrayList mItemUnUsed = new ArrayList();

    public float mItemUIScale = 1f;
}
