/*
 * Runs the crystal shop: a dimmed full-screen backing with a scrolling list of purchase rows,
 * rebuilt from a pool of reused row nodes on every Show(true). Callers set one origin flag before
 * showing it, and the close button returns to that screen. Each row's button passes its price to
 * BuyCallBack, which adds crystals and, for the one-time pack, extras to the player data. It then
 * sets mChange so the next visible Update rebuilds the rows and the money and crystal labels.
 * Update also handles touch scrolling.
 */
using UnityEngine;
using System.Collections;
public class ui_buyCrystal
{
    uinode mBack;
    public uinode mNode;
    public bool mChange;

    public uinode mScrollCtl;
    public int mItemNum;

    /// <summary>
    /// Origin flags, read only when closing the shop. They stay set until Clear runs.
    /// </summary>
    public bool mIsFormBuyTiLi;
    public bool mIsFormBuyKeLe;
    public bool mIsFormBigTip;

    public bool mIsFormLose;

    public bool mIsFromMain;

    public bool mIsFromChooseSprite;

    public ArrayList mItemUsed = new ArrayList();
    ArrayList mItemUnUsed = new ArrayList();

    /// <summary>
    /// Prices shown as purchase rows, each granting price × 100 red crystal. ReSetParam starts at
    /// index 1, so seven rows come from here, from 2 up to 30.
    /// </summary>
    int[] mCrystalArr = {1, 2, 6, 8, 10, 12, 15, 30};

    public ui_buyCrystal()
    {
    }

    public void Clear()
    {
        mIsFormBuyTiLi = false;
        mIsFormBuyKeLe = false;
        mIsFormBigTip = false;
        mIsFormLose = false;
        mIsFromMain = false;
        mIsFromChooseSprite = false;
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
    /// The close button reopens the screen that opened the shop. It checks the flags in a fixed
    /// order, so the first one set wins, and with none set nothing is reopened.
    /// </summary>
    public void CallBack(int id, ref uinode node)
    {
        if (id == 2)
        {
            Show(false);
            // The draw screen stays open under the shop; it re-reads money, crystals and prices.
            gDefine.gChooseCardUI.mChange = true;
            if (mIsFormBuyTiLi)
            {
                gDefine.mBuyFoodUI.Show(true);
            }
            else if (mIsFormBuyKeLe)
            {
                gDefine.mBuyKeLeUI.Show(true);
            }
            else if (mIsFormBigTip)
            {
                gDefine.mBigTip.Show(true);
            }
            else if (mIsFormLose)
            {
                   gDefine.gLoseUI.Show(true);
            }
            else if (mIsFromMain)
            {
                gDefine.mMainUI.Show(true);
            }
            else if (mIsFromChooseSprite)
            {
                gDefine.gChooseSpriteUI.Show(true);
            }
        }
        
        mChange = true;
    }

    /// <summary>
    /// mParamValue holds the row's price. No plain row carries 1, since mCrystalArr[0] is skipped,
    /// so 1 always means the one-time pack. That pack grants 200 red crystal, 1000 money, item 301
    /// ×10 and item 201 ×2, and sets mFirstBuy so its row is no longer built. The tips each get a
    /// larger last argument.
    /// </summary>
    public void BuyCallBack(int id, ref uinode node)
    {
        int num = node.mParamValue;
        if (num == 1)
        {
            gDefine.gPlayerData.mPlayerRedCrystal += 200;
            gDefine.gPlayerData.mPlayerMoney += 1000;
            gDefine.gPlayerData.AddItem(301, 10);
            gDefine.gPlayerData.AddItem(201, 2);


            gDefine.gPlayerData.mFirstBuy = true;

            gDefine.gUIManager.AddTip("获得钻石 x200", 1, 0.8f, 0.1f, 0);
           
           
            gDefine.gUIManager.AddTip("获得金币 x1000", 1, 0.8f, 0.1f, 0.5f);
            gDefine.gUIManager.AddTip("获得稀有抽奖卷 x10", 1, 0.8f, 0.1f, 1f);
            gDefine.gUIManager.AddTip("获得小可乐 x2", 1, 0.8f, 0.1f, 1.5f);
            

        }
        else
        {
            // Any other price n grants n × 100 red crystal. For example, 30 gives 3000.
            gDefine.gPlayerData.mPlayerRedCrystal += (num * 100);


            gDefine.gUIManager.AddTip("获得钻石 x" + (num*100).ToString(), 1, 0.8f, 0.1f, 0.5f);
            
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
        {
            return;
        }
        if (visible)
        {
            // ReSetParam here doesn't clear rows itself, so this must run first or each Show would
            // stack another full set of rows.
            ClearItemNode();
            ReSetParam();
            ResetPos();
            

            if ((mScrollCtl != null) && (mScrollCtl.child != null))
            {
                mScrollCtl.mScrollViewRect = new Rect(0, 0, mScrollCtl.mCurRect.width, mScrollCtl.child.mCurRect.height * (mItemNum + 1));
            }
            mBack.UpdateState();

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
        uinode n;

        n = mNode.FindById(8);
        n.mVisible = false;

   
        n = mNode.FindById(2);
        n.mCallBack = CallBack;
        n.mIsButton = true;
        n.mButtonLockLVL = 1;

        n = mNode.FindById(3);
        n.mIsScroll = true;
        n.mIsScrollLockX = true;
        mScrollCtl = n;


    }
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
    uinode GetItemNode()
    {
        uinode n;
        if (mItemUnUsed.Count > 0)
        {
            n = (uinode)(mItemUnUsed[mItemUnUsed.Count - 1]);
            mItemUnUsed.RemoveAt(mItemUnUsed.Count - 1);
            return n;
        }
        else
        {
            return gDefine.gUIManager.LoadInGame("ui_buy_diamond_1");
        }
    }

    /// <summary>
    /// Paid rows show moneyNum × 100 as digit icons in slots 11 to 14. Four slots cover up to 9999.
    /// For example, moneyNum 15 gives 1500, split into 1, 5, 0, 0. moneyNum 6 gives 600, split into
    /// 6, 0, 0 in slots 11 to 13, with slot 14 set to -1. Button 4 carries moneyNum for
    /// BuyCallBack.
    /// </summary>
    void ReInitParam(uinode n, int moneyNum, bool isMoney = false)
    {
        n.mIsDrySon = false;
        uinode son = null;

        if (isMoney)
        {
            int crystalNum = moneyNum * 100;
            if (crystalNum >= 1000)
            {
                int thousands = crystalNum / 1000;
                crystalNum -= thousands * 1000;
                int hundreds = crystalNum / 100;
                crystalNum -= hundreds * 100;
                int tens = crystalNum / 10;
                crystalNum -= tens * 10;
                int ones = crystalNum;

                son = n.FindById(11, true);
                son.mComImageId = gDefine.GetNumIcon(thousands);

                son = n.FindById(12, true);
                son.mComImageId = gDefine.GetNumIcon(hundreds);

                son = n.FindById(13, true);
                son.mComImageId = gDefine.GetNumIcon(tens);

                son = n.FindById(14, true);
                son.mComImageId = gDefine.GetNumIcon(ones);
            }
            else
            {
                int hundreds = crystalNum / 100;
                crystalNum -= hundreds * 100;
                int tens = crystalNum / 10;
                crystalNum -= tens * 10;
                int ones = crystalNum;


                son = n.FindById(11, true);
                son.mComImageId = gDefine.GetNumIcon(hundreds);

                son = n.FindById(12, true);
                son.mComImageId = gDefine.GetNumIcon(tens);

                son = n.FindById(13, true);
                son.mComImageId = gDefine.GetNumIcon(ones);

                son = n.FindById(14, true);
                son.mComImageId = -1;
            }
            son = n.FindById(5, true);
            son.mText = "￥ " + moneyNum.ToString() + ".00";
            son = n.FindById(4, true);
            son.mIsButton = true;
            son.mCallBack = BuyCallBack;
            son.mButtonLockLVL = 1;
            son.mParamValue = moneyNum;

            son = n.FindById(20, true);
            son.mVisible = false;
        }
        else
        {
            // The one-time row hard-codes the digits 2, 0, 0, matching the 200 crystals
            // BuyCallBack grants for price 1. It also shows node 20, which paid rows hide.
            int hundreds = 2;
            int tens = 0;
            int ones = 0;

            son = n.FindById(11, true);
            son.mComImageId = gDefine.GetNumIcon(hundreds);

            son = n.FindById(12, true);
            son.mComImageId = gDefine.GetNumIcon(tens);

            son = n.FindById(13, true);
            son.mComImageId = gDefine.GetNumIcon(ones);

            son = n.FindById(14, true);
            son.mComImageId = -1;


            son = n.FindById(5, true);
            son.mText = "￥ " + 1.ToString() + ".00";
            son = n.FindById(4, true);
            son.mIsButton = true;
            son.mCallBack = BuyCallBack;
            son.mButtonLockLVL = 1;
            son.mParamValue = 1;

            son = n.FindById(20, true);
            son.mVisible = true;
        }

        n.mIsDrySon = true;
    }
   
    /// <summary>
    /// Rows go top to bottom at y = row height × index and are centred in the scroll control. For
    /// example, a scroll width of 600 and a row width of 400 give x = 100. The one-time row comes
    /// first while mFirstBuy is false, so there are 7 or 8 rows and mItemNum counts them for the
    /// scroll height.
    /// </summary>
    void ReSetParam()
    {
        mItemNum = 0;
        if (!gDefine.gPlayerData.mFirstBuy)
        {
            uinode son = GetItemNode();
            son.mVisible = true;
            ReInitParam(son, 1);

            son.mRect.x = mScrollCtl.mRect.width / 2 - son.mRect.width / 2;
            son.mRect.y = son.mRect.height * mItemNum;

            mItemNum++;

            mScrollCtl.AddChild(son);
            mItemUsed.Add(son);
        }

        for (int i = 1; i < mCrystalArr.Length; i++)
        {
            {
                uinode son = GetItemNode();
                son.mVisible = true;
                ReInitParam(son, mCrystalArr[i], true);

                son.mRect.x = mScrollCtl.mRect.width / 2 - son.mRect.width / 2;
                son.mRect.y = son.mRect.height * mItemNum;

                mItemNum++;

                mScrollCtl.AddChild(son);
                mItemUsed.Add(son);
            }

         
        }

        // The header money and crystal labels are refreshed on every rebuild, so purchases show
        // after the next Show(true).
        uinode n;
        n = mNode.FindById(5);
        n.mText = gDefine.gPlayerData.mPlayerMoney.ToString();
        n = mNode.FindById(7);
        n.mText = gDefine.gPlayerData.mPlayerRedCrystal.ToString();

        n = mNode.FindById(8);
        n.mVisible = false;
    }
    public void Load()
    {
        mNode = gDefine.gUIManager.LoadInGame("ui_buy_diamond");
        mBack = new uinode();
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

        Rect rect = gDefine.CalcUIPos(mNode.mRect, true, true, 1);
        float scale = gDefine.CalcUIScale();

        mNode.mCurRect = rect;
        mNode.ReClcPos(scale, true, false);


        uinode n = mNode.FindById(4);
        n.mCurRect.y = 0;
        n.ReClcPos(gDefine.CalcUIScale(), true, true);

        n = mNode.FindById(6);
        n.mCurRect.y = 0;
        n.ReClcPos(gDefine.CalcUIScale(), true, true);

        mBack.UpdateState();
    }
    public void ChangeResolution()
    {
        if ((mBack != null) && mBack.mVisible)
        {
            Show(true);
        }
    }
    public void Update()
    {
        if ((mBack != null) && mBack.mVisible)
        {
        }
        else
        {
            return;
        }

        if (mChange)
        {
            mChange = false;
            Show(true);
        }


        if (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Moved)
        {
            Vector2 point = Input.touches[0].position;
            point.y = Screen.height - point.y;
            if ((mScrollCtl != null) && (mScrollCtl.mCurRect.Contains(point)))
            {
                // Same scrolling as the achievement screen: the touch y is flipped, the delta is
                // added, and the offset is clamped between 0 and the content height.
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
