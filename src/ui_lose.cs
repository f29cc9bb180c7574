/*
 * Runs the defeat panel. Show loads the prefab on first use under a full-screen backdrop, then
 * rebuilds a scrolling list with rows for stage experience, coins and each dropped item, reusing
 * row nodes through a used and an unused pool. The revive button spends red crystals at a price
 * that climbs with mReliveNum, adds half the stage time and revives the sprite; if the player is
 * short, it opens the crystal shop. The back button ends the game and shows the notice panel.
 * Update rebuilds the list when mChange is set and scrolls it by touch drag.
 */
using System;
using System.Collections;
using UnityEngine;

public class ui_lose
{
    /// <summary>
    /// Full-screen backdrop that owns mNode; its mVisible is the panel's visible state, and it
    /// stays null until Load has run.
    /// </summary>
    uinode mBack;
    public uinode mNode;
    public bool mChange = false;

    public uinode mScrollCtl;
    public int mItemNum = 0;
    public int mReliveNum = 0;
    /// <summary>
    /// Row nodes currently attached to mScrollCtl; ClearItemNode moves them all into mItemUnUsed,
    /// and GetItemNode reuses those before loading a new prefab.
    /// </summary>
    public ArrayList mItemUsed = new ArrayList();
    ArrayList mItemUnUsed = new ArrayList();

    public float mItemUIScale = 1.0f;

    public ui_lose()
    {
    }

    public void ClearReliveNum()
    {
        // Resetting the count brings the revive price back to its first tier of 10.
        mReliveNum = 0;
        gDefine.gGameDropUI.CalcResult();
        gDefine.mGame.mCommand.ClearCommand();
    }

    //复活：获得钻石消耗
    public int GetReliveNeedRedCrystal()
    {
        // The price rises by 5 with each revive: 10, 15, 20, 25, and 30 from the fifth revive on.
        if (mReliveNum == 0)
        {
            return 10;
        }

        if (mReliveNum == 1)
        {
            return 15;
        }

        if(mReliveNum == 2)
        {
            return 20;
        }

        if (mReliveNum == 3)
        {
            return 25;
        }

        return 30;
    }

    public bool IsVisible()
    {
        if (mBack == null)
        {
            return false;
        }

        return mBack.mVisible;
    }

    public void CallBack(int id, ref uinode node)
    {
        if (id == 5) //back
        {
            gDefine.mGame.mIsInGame = false;
            Show(false);
            gDefine.mGame.CloseAll();
            gDefine.gFightUpUI.Show(false);
            gDefine.gNoticeUp.SetWin(false);
            gDefine.gNoticeUp.Show(true);
            return;
        }
        else if(id == 4) //relive
        {
            // The price is read before mReliveNum++, so the player pays the current tier: on the
            // second revive mReliveNum is 1, 15 is charged, and the next price becomes 20.
            if (gDefine.gPlayerData.GetPlayerRedCrystal() >= GetReliveNeedRedCrystal())
            {
                gDefine.gPlayerData.AddPlayerRedCrystal(-GetReliveNeedRedCrystal());
                mReliveNum++;
                // Adds half the stage time, e.g. 60 for a stage_time of 120.
                gDefine.gFightUpUI.AddTimeAdd(gDefine.gCurStage.stage_time * 0.5f);
                Show(false);
                gDefine.mGame.mSprite.Relive();
                gDefine.mGame.mIsInGame = true;
                gDefine.mGame.mGameRelive = true;
            }
            else
            {
                Show(false);
                gDefine.gBuyCrystalUI.Clear();
                gDefine.gBuyCrystalUI.mIsFormLose = true;
                gDefine.gBuyCrystalUI.Show(true);
            }
        }

        // The back branch returns before this, so it never sets mChange. After a relive the panel
        // is already hidden, so Update returns early and leaves mChange set until the panel is
        // shown again, when it forces one more rebuild.
        mChange = true;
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

        if (visible)
        {
            ClearItemNode();
            ReSetParam();
            ResetPos();

            // The scroll height is mItemNum + 1 times the height of mScrollCtl.child: 4 rows 60
            // high give 300, which is also the upper clamp Update puts on mScrollPos.y.
            if (mScrollCtl != null && mScrollCtl.child != null)
            {
                mScrollCtl.mScrollViewRect = new Rect(0, 0, mScrollCtl.mCurRect.width, mScrollCtl.child.mCurRect.height * (mItemNum + 1));
            }

            mBack.UpdateState();

            // Lock level 1 is taken while the panel is shown and released on hide; the relive and
            // back buttons get mButtonLockLVL 1 in InitGirdButton.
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
        //复活
        uinode node = mNode.FindById(4, false);
        node.mCallBack = this.CallBack;
        node.mIsButton = true;
        node.mButtonLockLVL = 1;

        //返回
        node = mNode.FindById(5, false);
        node.mCallBack = this.CallBack;
        node.mIsButton = true;
        node.mButtonLockLVL = 1;

        //list
        mScrollCtl = mNode.FindById(3, false);
        mScrollCtl.mIsScroll = true;
        mScrollCtl.mIsScrollLockX = true;
    }

    void ClearItemNode()
    {
        foreach (uinode n in mItemUsed)
        {
            // Rows are detached and pooled rather than dropped, so repeated Show calls reuse the
            // same nodes.
            n.DelSelf();
            n.mIsDrySon = false;
            mItemUnUsed.Add(n);
        }

        mItemUsed.Clear();
    }

    uinode GetItemNode()
    {
        uinode n = null;

        if (mItemUnUsed.Count > 0)
        {
            // Takes from the end of the pool; a new row prefab is loaded only when the pool is
            // empty.
            n = (uinode)mItemUnUsed[mItemUnUsed.Count - 1];
            mItemUnUsed.RemoveAt(mItemUnUsed.Count - 1);

            return n;
        }

        uinode node = gDefine.gUIManager.LoadInGame("ui_game_win2_1");

        return node;
    }

    void ReInitQuest(uinode n, int itemId, int itemnum)
    {
        // Items 251, 252 and 253 are displayed with the icon and name of item 100, the same entry
        // the coin row uses.
        if (itemId == 251 || itemId == 252 || itemId == 253)
        {
            itemId = 100;
        }

        // mIsDrySon is cleared while the child nodes are looked up and edited, and set again at
        // the end.
        n.mIsDrySon = false;

        uinode icon = n.FindById(1, true);
        CItemData itemdata = gDefine.gItem.Get(itemId);
        if (itemdata != null)
        {
            icon.mComImageId = itemdata.icon;
        }

        CItemData cd = gDefine.gItem.Get(itemId);
        uinode v = n.FindById(2, true);
        v.mText = cd.name;

        v = n.FindById(3, true);
        v.mText = "x" + itemnum.ToString();

        n.mIsDrySon = true;
    }

    void ReSetParam()
    {
        uinode textNode = null;
        mItemNum = 0;

        //经验
        int exp = gDefine.gCurStage.exp0;
        int value2 = gDefine.gItem.Get(201).value2;
        // Integer division drops the remainder: an exp0 of 250 with value2 of 10 shows x25, and
        // 255 also shows x25. value2 must not be zero.
        int sum = exp / value2;

        textNode = GetItemNode();
        textNode.mVisible = true;
        ReInitQuest(textNode, 201, sum);
        // Centres the row horizontally and stacks it by index: in a 400-wide list a 300-wide row
        // sits at x 50, and the third row of height 60 sits at y 120.
        textNode.mRect.x = mScrollCtl.mRect.width / 2.0f - textNode.mRect.width / 2.0f;
        textNode.mRect.y = textNode.mRect.height * mItemNum;

        mItemNum++;
        mScrollCtl.AddChild(textNode);
        mItemUsed.Add(textNode);


        //金币
        int gold = gDefine.gCurStage.coin0;
        textNode = GetItemNode();
        textNode.mVisible = true;
        ReInitQuest(textNode, 100, gold);
        textNode.mRect.x = mScrollCtl.mRect.width / 2.0f - textNode.mRect.width / 2.0f;
        textNode.mRect.y = textNode.mRect.height * mItemNum;

        mItemNum++;
        mScrollCtl.AddChild(textNode);
        mItemUsed.Add(textNode);


        //掉落的道具
        for (int i = 0; i < gDefine.gGameDropUI.mDict.Count; i++)
        {
            ui_GameDropData d = gDefine.gGameDropUI.mDict[i];
            textNode = GetItemNode();
            textNode.mVisible = true;
            ReInitQuest(textNode, d.itemid, d.itemNum);
            textNode.mRect.x = mScrollCtl.mRect.width / 2.0f - textNode.mRect.width / 2.0f;
            textNode.mRect.y = textNode.mRect.height * mItemNum;

            mItemNum++;
            mScrollCtl.AddChild(textNode);
            mItemUsed.Add(textNode);
        }
    }

    public void Load()
    {
        mNode = gDefine.gUIManager.LoadInGame("ui_game_lose");

        mBack = new uinode();
        // The backdrop has no size here; ResetPos sets it to the whole screen on every Show(true).
        mBack.mComImageId = gDefine.halfBlackTexId;

        mBack.AddChild(mNode);
        gDefine.gUIManager.AddUinode(mBack);

        InitGirdButton();
    }

    void ResetPos()
    {
        mBack.mRect.x = 0;
        mBack.mRect.y = 0;
        mBack.mRect.width = Screen.width;
        mBack.mRect.height = Screen.height;

        mBack.mCurRect = mBack.mRect;

        Rect rect = gDefine.CalcUIPos(mNode.mRect, true, false); //左上角
        float scale = gDefine.CalcUIScale();

        mNode.mCurRect = rect;
        mNode.ReClcPos(scale, true, true);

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

        if (Input.touchCount > 0)
        {
            Touch touch = Input.touches[0];
            if (touch.phase == TouchPhase.Moved)
            {
                Vector2 p = Input.touches[0].position;
                // Touch positions count y from the screen bottom; flipping it matches the top-down
                // rects the UI nodes use.
                p.y = Screen.height - p.y;

                if(mScrollCtl != null && mScrollCtl.mCurRect.Contains(p))
                {
                    // Only the first touch is read, and only while it moves; the list follows the
                    // finger's delta, clamped between 0 and the scroll view height set in Show.
                    mScrollCtl.mScrollPos.y += Input.touches[0].deltaPosition.y;
                    if (mScrollCtl.mScrollPos.y < 0)
                    {
                        mScrollCtl.mScrollPos.y = 0;
                    }

                    if (mScrollCtl.mScrollPos.y > mScrollCtl.mScrollViewRect.height)
                    {
                        mScrollCtl.mScrollPos.y = mScrollCtl.mScrollViewRect.height;
                    }
                }
            }
        }
    }
}
