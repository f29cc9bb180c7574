/*
 * Runs the pre-battle screen for one stage: a grid of twelve cards, three equip slots, and the
 * current sprite's pictures and skill. Buttons lead back to the stage list, to the card and sprite
 * pickers, or into the fight. Load builds the layout once and wires its buttons. Each Show(true)
 * then recycles the grid nodes and refills everything from gDefine's player and resource data.
 * Button and card callbacks only edit save data and set mChange, and Update redraws through
 * Show(true) on a later frame while the screen is visible. Update also times a held mouse button,
 * so a press on a card held longer than 0.3 s opens the card tip instead of equipping the card.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class ui_prepare
{

    /// <summary>
    /// Full-screen half-black backdrop that owns mNode. Its mVisible is the screen's visibility,
    /// and it stays null until Load runs.
    /// </summary>
    uinode mBack;
    public uinode mNode;
    /// <summary>
    /// Set by the callbacks so that Update rebuilds the screen with Show(true) on its next visible
    /// frame.
    /// </summary>
    public bool mChange = false;

    public uinode mScrollCtl;
    public int mItemNum = 0;
    /// <summary>
    /// Grid nodes currently attached to mScrollCtl, in card order, so after ReSetParam entry i
    /// shows card id i+1. mItemUnUsed holds detached nodes kept for reuse.
    /// </summary>
    public ArrayList mItemUsed = new ArrayList();
    ArrayList mItemUnUsed = new ArrayList();
    public float mItemUIScale = 1f;
    /// <summary>
    /// Stage handed to mGame.Begin by the start button. SetStageId sets it, and the stage screen
    /// calls SetStageId before Show.
    /// </summary>
    int mStageId = 0;
    bool mMouseDown = false;
    /// <summary>
    /// Seconds the left button has been held. SelectCallBack also reads it to tell a long press
    /// from a tap.
    /// </summary>
    float mMouseT = 0f;

    public ui_prepare()
    {

    }

    public void SetStageId(int stageId)
    {
        mStageId = stageId;
    }

    public bool IsVisible()
    {
        if (mBack == null)
        {
            return false;
        }

        return mBack.mVisible;
    }
    /// <summary>
    /// Handles the fixed buttons by node id. Every path except id 9 ends by setting mChange,
    /// unknown ids included.
    /// </summary>
    public void CallBack(int id, ref uinode node)
    {
        if (id == 1)//关闭
        {
            Show(false);
            gDefine.gStageUI.Show(true);
        }
        else if (id == 9)//卡牌图鉴
        {
            Show(false);
            gDefine.gChooseCardUI.Clear();
            gDefine.gChooseCardUI.mFromPrepare = true;
            gDefine.gChooseCardUI.Show(true);
            return;
        }
        else if (id == 6)
        {
            Show(false);
            gDefine.gChooseSpriteUI.ReClear();
            gDefine.gChooseSpriteUI.mIsFromPrepare = true;
            gDefine.gChooseSpriteUI.Show(true);
        }
        else if (id == 8)
        {
            Show(false);
            gDefine.gFightUpUI.Show(true);
            // Begin receives whatever SetStageId stored; with no earlier call it is 0.
            gDefine.mGame.Begin(mStageId);
        }
        else if (id == 21)//cle solt card
        {
            // Slot 1 is emptied without checking used, while slots 2 and 3 below check it first. A
            // card id of -1 fails ResetSlotData's cardid>0 test, so the slot draws as empty.
            CSaveSolt pp = gDefine.gPlayerData.GetSlot(1);
            if (pp != null)
            {
                pp.cardid = -1;
            }
        }
        else if (id == 31)//cle solt card
        {
            CSaveSolt pp = gDefine.gPlayerData.GetSlot(2);
            if (pp != null)
            {
                if (pp.used== true)
                {
                    pp.cardid = -1;
                }
                else//need open
                {
                    // A locked slot is not cleared. The press opens the big tip with the job for
                    // this slot instead.
                    gDefine.mBigTip.mJob = ui_BigTip.eJob.Slot2;
                    gDefine.mBigTip.Show(true);
                }
            }
        }
        else if (id == 41)//cle solt card
        {
            CSaveSolt pp = gDefine.gPlayerData.GetSlot(3);
            if (pp != null)
            {
                if (pp.used == true)
                {
                    pp.cardid = -1;
                }
                else//need open
                {
                    gDefine.mBigTip.mJob = ui_BigTip.eJob.Slot3;
                    gDefine.mBigTip.Show(true);
                }
            }
        }

        mChange = true;
    }

    public void SelectCallBack(int id, ref uinode node)
    {
        // While the long-press card tip is open, taps on the grid are ignored, and so is the
        // release of a long press, which closes the tip before this click.
        if (gDefine.gUIManager.mCardTip.IsVisible() || mMouseT > 0.3f)
        {
            return;
        }

        // Card id that ReInitCard stores on an owned card's frame node.
        int cardid = node.mParamValue;

        //check card is already used
        if (gDefine.gPlayerData.IsCardAlreadyUsed(cardid) == true)
        {
            gDefine.gUIManager.AddTip("该卡牌已装备", 1.0f, 0.8f, 0.1f, 0.5f);
            return;
        }

        // If GetFreeSlot returns null, nothing is equipped, but mChange still triggers a redraw.
        CSaveSolt freeslope = gDefine.gPlayerData.GetFreeSlot();
        if (freeslope != null)
        {
            freeslope.cardid = cardid;
        }

        mChange = true;
    }

    /// <summary>
    /// Loads the layout on first use. Each showing rebuilds everything from current data, so this
    /// is also the refresh path for Update and ChangeResolution; hiding only clears mBack's flag.
    /// </summary>
    public void Show(bool visible=true)
    {

        if (mNode == null)
        {
            Load();
        }

        if (mNode == null)
        {
            return;
        }

        if (visible == true)
        {
            // Grid nodes go back to the pool before ReSetParam takes twelve again. Otherwise
            // mItemUsed and the container would gain twelve more each refresh.
            ClearItemNode();
            ReSetParam();
            ResetPos();
            mBack.UpdateState();

            uinode b = mNode.FindById(8);
            // Node 8's actions are cleared before the breath effect is added, since this runs on
            // every Show.
            gDefine.gUIManager.mUIAction.Clear(b);
            gDefine.gUIManager.mUIAction.AddEffectBreath(b, 4f, 1f*gDefine.CalcUIScale(), 1f*gDefine.CalcUIScale());
            b.mText = string.Empty;
            b.mIs3Piece = false;
            b.mIs9Piece = false;
        }

        mBack.mVisible = visible;
    }

    /// <summary>
    /// Called once from Load. It attaches CallBack to each fixed button and finds the card grid
    /// container.
    /// </summary>
    private void InitGirdButton()
    {
        
        uinode n = null;

        n = mNode.FindById(6);
        n.mCallBack = new CallBack(this.CallBack);
        n.mIsButton = true;
        n.mText = string.Empty;

        n = mNode.FindById(9);
        n.mCallBack = new CallBack(this.CallBack);
        n.mIsButton = true;
        n.mText = string.Empty;
        

        n = mNode.FindById(8);
        n.mCallBack = new CallBack(this.CallBack);
        n.mIsButton = true;

        
        n = mNode.FindById(21);
        n.mCallBack = new CallBack(this.CallBack);
        n.mIsButton = true;

        n = mNode.FindById(31);
        n.mCallBack = new CallBack(this.CallBack);
        n.mIsButton = true;

        n = mNode.FindById(41);
        n.mCallBack = new CallBack(this.CallBack);
        n.mIsButton = true;


        n = mNode.FindById(1);
        n.mVisible = true;
        n.mCallBack = new CallBack(this.CallBack);
        n.mIsButton = true;
                
        n = mNode.FindById(10);
        n.mVisible = false;
        n.mCallBack = new CallBack(this.CallBack);
        n.mIsButton = true;

        // Node 7 holds the card grid, and ReSetParam places cards using fractions of its mRect.
        mScrollCtl = mNode.FindById(7);
        
        // Nodes 51 to 60 are hidden here and not touched elsewhere in this class.
        for (int i = 51; i <= 60; i++)
        {
            n = mNode.FindById(i);
            n.mVisible = false;
        }        
    }

    /// <summary>
    /// Detaches each grid node with DelSelf and moves it to the pool for GetItemNode.
    /// </summary>
    void ClearItemNode()
    {

        foreach (uinode n in mItemUsed)
        {
            n.DelSelf();
            n.mIsDrySon = false;
            mItemUnUsed.Add(n);
        }

        mItemUsed.Clear();
    }

    /// <summary>
    /// Pops the most recently pooled node, or else loads a new card layout. Either way the caller
    /// fills it and attaches it.
    /// </summary>
    uinode GetItemNode()
    {
        uinode n;

        if (mItemUnUsed.Count > 0)
        {
            n = (uinode)mItemUnUsed[mItemUnUsed.Count - 1];
            mItemUnUsed.RemoveAt(mItemUnUsed.Count - 1);

            return n;
        }

        n = gDefine.gUIManager.LoadInGame("ui_sel_card_1");

        return n;
    }


    /// <summary>
    /// Fills one grid node for card id index+1, so index 0 shows card 1. mIsDrySon is cleared while
    /// the node's children are looked up and set again at the end, the same pattern the stage cards
    /// use. An owned card becomes a button carrying its id for SelectCallBack. A card the player
    /// lacks gets the frame for quality -1 and no button.
    /// </summary>
    void ReInitCard(uinode n, int index)
    {
        int carid = index + 1;
        n.mIsDrySon = false;
        CResCard cr = gDefine.gResCard.GetCard(carid);
        CSaveCard cs = gDefine.gPlayerData.GetCard(carid);

        // A CSaveCard for the id marks the card as owned. The resource record cr is used only in
        // this branch.
        if (cs != null)
        {
            uinode m = n.FindById(3, true);
            m.mComImageId = cr.icon;
            m.mVisible = true;

            m = n.FindById(4, true);
            m.mText = cr.name;
            m.mVisible = true;

            m = n.FindById(1, true);
            m.mComImageId = gDefine.GetCardLvL0ByPinZhi(cr.pinzhi);
            m.mVisible = true;
            m.mIsButton = true;
            m.mParamValue = carid;
            m.mCallBack = new CallBack(this.SelectCallBack);

            m = n.FindById(2, true);
            m.mComImageId = gDefine.GetStarIconByStarNum(cs.starnum);
            m.mVisible = true;

            m = n.FindById(5, true);            
            m.mVisible = false;
        }
        else
        {
            uinode m = n.FindById(1, true);
            m.mComImageId = gDefine.GetCardLvL0ByPinZhi(-1);
            // A pooled node may have shown an owned card before, so its button flag is turned off
            // here.
            m.mIsButton = false;

            for (int i=2;i<=4;i++)
            {
                m = n.FindById(i, true);
                m.mVisible = false;
            }
        }

        n.mIsDrySon = true;
    }

    /// <summary>
    /// Lays out twelve cards in four columns of three rows, filled column by column: i%3 is the row
    /// and i/3 the column. For i=7 that is row 1, column 2, so x = width/2 and y = height/3 of
    /// mScrollCtl. It then sets the slot unlock hints, turns off grid scrolling, and refills the
    /// sprite and slot panels.
    /// </summary>
    private void ReSetParam()
    {
        //init scroll node
        uinode nodetmp = null;
        for (int i=0;i<12;i++)
        {
            nodetmp = GetItemNode();
            nodetmp.mVisible = true;
            ReInitCard(nodetmp, i);

            int lie = i % 3;
            int hang =  i / 3;
            nodetmp.mRect.x = mScrollCtl.mRect.width / 4f * hang;
            nodetmp.mRect.y = mScrollCtl.mRect.height / 3f * lie;
            mItemNum++;

            mScrollCtl.AddChild(nodetmp);
            mItemUsed.Add(nodetmp);
        }

        //open slot
        nodetmp = mNode.FindById(36);
        // Node 36 is the hint for slot 2 and node 46 the hint for slot 3; each shows only while
        // its slot is locked. GetSlot is dereferenced directly, so it must return a slot here.
        if (gDefine.gPlayerData.GetSlot(2).used ==false)
        {
            nodetmp.mVisible = true;
        }
        else
        {
            nodetmp.mVisible = false;
        }
        
        nodetmp.mColorR = 1f;
        nodetmp.mColorG = 0.8f;
        nodetmp.mColorB = 0.2f;
        nodetmp.mText = "收集25颗星星解锁该卡槽栏位";

        nodetmp = mNode.FindById(46);
        if (gDefine.gPlayerData.GetSlot(3).used == false)
        {
            nodetmp.mVisible = true;
        }
        else
        {
            nodetmp.mVisible = false;
        }
        
        nodetmp.mColorR = 1f;
        nodetmp.mColorG = 0.8f;
        nodetmp.mColorB = 0.2f;
        nodetmp.mText = "使用水晶直接解锁该卡槽栏位";
        

        mScrollCtl.mIsScroll = false;
        
        ResetSpriteData();
        ResetSlotData();
    }

    /// <summary>
    /// Shows the sprite gDefine.gCurSpriteId: portrait, ball picture, name with its saved level,
    /// and its skill's name and icon. Save data must exist for that sprite, because its level is
    /// read to look up the level data.
    /// </summary>
    public void ResetSpriteData()
    {
        CSaveSprite sp = gDefine.gPlayerData.GetSprite(gDefine.gCurSpriteId);
        CResSpriteData sd = gDefine.gResSprite.Get(gDefine.gCurSpriteId);
        CResSpriteLvLData ld = gDefine.gResSpritelvl.Get(gDefine.gCurSpriteId, sp.lvl);
        CResSkillData skd = gDefine.gResSkill.Get(sd.skill);

        uinode n = mNode.FindById(3);        
        n.mComImageId = sd.char_pic;

        n = mNode.FindById(4);
        n.mComImageId = sd.ball_pic;

        n = mNode.FindById(5);
        n.mText = sd.name +" Lv." + sp.lvl.ToString();

        //skill
        n = mNode.FindById(11);
        n.mText = "技能：" + skd.name;
        n = mNode.FindById(12);
        n.mText = string.Empty;
        n = mNode.FindById(13);
        n.mText = string.Empty;
        n = mNode.FindById(14);
        n.mComImageId = skd.icon;

    }

    /// <summary>
    /// Draws the three slots. Slot n (counting from 1) uses node ids 10n+11 to 10n+15 for frame,
    /// stars, icon, label and lock, so slot 2 uses 31 to 35. The frame ids 21, 31 and 41 are also
    /// the clear buttons. A slot draws its card only if it holds a card id above zero and is
    /// unlocked. Otherwise it shows the placeholder label and default frame with no icon or stars,
    /// and shows the lock only when the slot is locked.
    /// </summary>
    public void ResetSlotData()
    {        
        for (int i = 0; i < 3; i++)
        {
            CSaveSolt slot = gDefine.gPlayerData.GetSlot(i+1);
            if (slot.cardid<=0 || slot.used==false)
            {
                uinode n = mNode.FindById(24 + i * 10);
                n.mVisible = true;
                n.mText = "卡牌槽位";

                n = mNode.FindById(21 + i * 10);
                n.mComImageId = gDefine.GetSlotSmallBackByPinZhi(-1);
                n.mVisible = true;

                n = mNode.FindById(23 + i * 10);                
                n.mComImageId = -1;

                n = mNode.FindById(22 + i * 10);
                n.mComImageId = -1;
                

                n = mNode.FindById(25 + i * 10);
                
                if (slot.used == false)
                {
                    n.mComImageId = gDefine.gLockIconLvL0Icon;
                    n.mIconImageId = gDefine.gLockIcon;
                    n.mVisible = true;
                }
                else
                {
                    n.mVisible = false;
                }


            }
            else
            {
                // Both lookups must succeed for an equipped id; cs supplies the star count.
                CResCard cr = gDefine.gResCard.GetCard(slot.cardid);
                CSaveCard cs = gDefine.gPlayerData.GetCard(slot.cardid);

                uinode n = mNode.FindById(24 + i * 10);
                n.mVisible = true;
                n.mText = cr.name;

                n = mNode.FindById(21 + i * 10);
                n.mComImageId = gDefine.GetSlotSmallBackByPinZhi(cr.pinzhi);
                n.mVisible = true;

                n = mNode.FindById(23 + i * 10);
                n.mComImageId = cr.icon;
                n.mVisible = true;

                n = mNode.FindById(22 + i * 10);
                n.mComImageId = gDefine.GetStarIconByStarNum(cs.starnum);


                n = mNode.FindById(25 + i * 10);
                n.mComImageId = gDefine.gLockIconLvL0Icon;
                n.mIconImageId = gDefine.gLockIcon;
                n.mVisible = false;
            }
        }
    }


    /// <summary>
    /// One-time build: loads the layout, wraps it in a half-black full-screen backdrop registered
    /// with the UI manager, and wires the buttons. Show calls this while mNode is null.
    /// </summary>
    public void Load()
    {

        mNode = gDefine.gUIManager.LoadInGame("ui_sel_card");        

        mBack = new uinode();

        mBack.mComImageId = gDefine.halfBlackTexId;
        mBack.AddChild(mNode);
        gDefine.gUIManager.AddUinode(mBack);

        InitGirdButton();
    }

    /// <summary>
    /// Stretches the backdrop to the screen and places and scales the layout with the shared UI
    /// scale. It then pins the close button (node 1) to the top edge and uses its current rect as
    /// its hit area.
    /// </summary>
    void ResetPos()
    {
        mBack.mRect.x = 0f;
        mBack.mRect.y = 0f;
        mBack.mRect.width = Screen.width;
        mBack.mRect.height = Screen.height;

        mBack.mCurRect = mBack.mRect;

        //////////////////////////////////////////////////

        Rect r = gDefine.CalcUIPos(mNode.mRect);

        float scale = gDefine.CalcUIScale();
        mNode.mCurRect = r;
        mNode.ReClcPos(scale, true);

        uinode n = mNode.FindById(1);

        n.mCurRect.y = 0f;
        n.mIsBigButton = true;
        n.mBtRect = n.mCurRect;
        mBack.UpdateState();
    }

    /// <summary>
    /// Redraws at the new size only while shown. A hidden screen is laid out again on its next
    /// Show.
    /// </summary>
    public void ChangeResolution()
    {
        if (mBack != null && mBack.mVisible == true)
        {
            this.Show(true);
        }
    }

    /// <summary>
    /// Applies a pending redraw first. Then, unless the UI manager's button lock is 1 or more, it
    /// times the left button and opens the card tip on a long press.
    /// </summary>
    public void Update()
    {
        if (mBack == null || mBack.mVisible != true)
        {
            return;
        }

        if (mChange == true)
        {
            mChange = false;
            Show(true);
        }

        if (gDefine.gUIManager.GetLockButtonLvL() >= 1)
        {
            return;
        }

        // The hold time grows before this frame's press is read, so a fresh press starts from 0.
        if (mMouseDown == true)
        {
            mMouseT += Time.deltaTime;
        }


        if (Input.GetMouseButtonDown(0))
        {
            mMouseDown = true;
            mMouseT = 0f;
        }
        if (Input.GetMouseButtonUp(0))
        {
            mMouseDown = false;
        }


        if (GUI.changed == false && gDefine.gUIManager.mCardTip.IsVisible() ==false && mMouseDown == true)
        {
            // A large mouse-wheel step restarts the hold timer, so scrolling does not count as a
            // long press.
            if (Input.mouseScrollDelta.magnitude > 5f)
            {
                mMouseT = 000f;
            }

            if (mMouseT > 0.3f )
            {

                Vector3 p = Input.mousePosition;
                // Input counts y from the bottom. Flipping it matches the top-down rects that
                // ChooseCard tests.
                p.y = Screen.height - p.y;

                int index = ChooseCard(p);

                // ChooseCard is 1-based and returns -1 on a miss. mItemUsed is refilled in card
                // order, so index is also the card id: the seventh node shows card 7. While the
                // tip stays visible, the condition above keeps this branch from running again.
                if (index > 0)
                {
                    uinode n = (uinode)mItemUsed[index - 1];

                    gDefine.gUIManager.mCardTip.AddCardRef(index, n);
                    gDefine.gUIManager.mCardTip.Show(true);
                }

            }
        }


    }

    /// <summary>
    /// Tests p against each grid node's current rect and returns the 1-based position of the first
    /// match, or -1.
    /// </summary>
    int ChooseCard(Vector3 p)
    {
        for (int i = 0; i < mItemUsed.Count; i++)
        {
            uinode n = (uinode)mItemUsed[i];

            if (n.mCurRect.Contains(p) == true)
            {
                return i + 1;
            }
        }

        return -1;
    }

}
