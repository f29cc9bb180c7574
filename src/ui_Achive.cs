/*
 * Runs the achievement screen: a dimmed full-screen backing node holding a scrolling list with one
 * row per loaded achievement. Show lazily loads the layout, returns old rows to a pool, and
 * rebuilds every row from the player's chapter stars. Update applies touch scrolling and rebuilds
 * when mChange is set. Claiming goes through GetCallBack, which pays out, records the achievement
 * and flags a rebuild so the row switches to its claimed state.
 */
using UnityEngine;
using System.Collections;

public class ui_Achive
{
    uinode mBack;
    public uinode mNode;
    public bool mChange;

    int mItemNum;
    public uinode mScrollCtl;
    public ArrayList mItemUsed = new ArrayList();
    ArrayList mItemUnUsed = new ArrayList();
    public ui_Achive()
    {
    }

    /// <summary>
    /// Returns true at the first unclaimed achievement whose chapter stars reach the target, the
    /// same test ReInitAche uses to offer the claim button. Example: value_1 3 and value_2 20, with
    /// 24 stars in chapter 3, gives true.
    /// </summary>
    public bool IsCanGetAchive()
    {
        for (int i = 0; i < gDefine.gResAchive.mData.Count; i++)
        {
                if (gDefine.gPlayerData.IsAchiveGot(gDefine.gResAchive.mData[i].id))
                {
                    continue;
                }

                int chapterStars = gDefine.gPlayerData.GetChapterStar(gDefine.gResAchive.mData[i].value_1);
                if (chapterStars >= gDefine.gResAchive.mData[i].value_2)
                {
                    return true;
                }
            
        }

        return false;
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
    /// Button 1 closes this screen and reopens the main UI. mChange is set for any id.
    /// </summary>
    public void CallBack(int id, ref uinode node)
    {
        if (id == 1)
        {
            Show(false);
            gDefine.mMainUI.Show(true);
        }
        mChange = true;
    }
    /// <summary>
    /// Fired by a row's claim button, whose mParamValue holds the achievement id. Award 100 pays
    /// money and 99 pays red crystal; any other value is treated as an item id whose name goes into
    /// the tip. AddAchieve then makes IsAchiveGot true, so the rebuild from mChange shows the row
    /// as claimed.
    /// </summary>
    public void GetCallBack(int id, ref uinode node)
    {
        CAchiveData data = gDefine.gResAchive.Get(node.mParamValue);

        if (data.award == 100)
        {
            gDefine.gPlayerData.AddMoney(data.award_num);
            gDefine.gUIManager.AddTip("获得金币 " + data.award_num.ToString(), 1f, 0.9f, 0.1f, 0.5f);
        }
        else if (data.award == 99)
        {
            gDefine.gPlayerData.AddPlayerRedCrystal(data.award_num);
            gDefine.gUIManager.AddTip("获得钻石 " + data.award_num.ToString(), 1f, 0.9f, 0.1f, 0.5f);
        }
        else
        {
            gDefine.gPlayerData.AddItem(data.award, data.award_num);
            CItemData itemdata = gDefine.gItem.Get(data.award);

            gDefine.gUIManager.AddTip("获得 " + itemdata.name + " " + data.award_num.ToString(), 1f, 0.9f, 0.1f, 0.5f);
        }
        gDefine.gPlayerData.AddAchieve(node.mParamValue);
        mChange = true;
    }
    /// <summary>
    /// Load runs on the first call, and the second null check gives up if it still produced no
    /// node. Showing raises button lock level 1, the level this screen's buttons carry, and hiding
    /// releases it.
    /// </summary>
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
            

            if ((mScrollCtl != null) && (mScrollCtl.child != null))
            {
                // Content height is one row height per item plus one. For example, 10 rows of
                // height 80 give 880, which is also the scroll clamp used in Update.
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
      
        n = mNode.FindById(1);
        n.mCallBack = CallBack;
        n.mIsButton = true;
        n.mButtonLockLVL = 1;

        n = mNode.FindById(2);
        n.mIsScroll = true;
        n.mIsScrollLockX = true;
        mScrollCtl = n;

     

    }
    /// <summary>
    /// Detaches each used row and parks it in the unused pool. The list is cleared after the loop
    /// because a foreach can't modify it.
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
            uinode son = gDefine.gUIManager.LoadInGame("ui_achievement_1");
            return son;
        }
    }
    /// <summary>
    /// Fills one row: name, description, a "stars/target" label and a bar whose width fraction is
    /// stars over target. For example, 12 of 20 gives 0.6, and the fraction isn't capped, so 24 of
    /// 20 gives 1.2. mIsDrySon is cleared while editing and set again at the end.
    /// </summary>
    void ReInitAche(uinode n, CAchiveData data)
    {
        n.mIsDrySon = false;

        int chapterStars = gDefine.gPlayerData.GetChapterStar(data.value_1);
        uinode son = n.FindById(3);
        son.mText = data.name;


        son = n.FindById(4);
        son.mText = data.text;


        

        son = n.FindById(6);
        son.mText = chapterStars.ToString() + "/" + data.value_2.ToString();

        float per = ((float)chapterStars)/(float)(data.value_2);

        son = n.FindById(6);
        son.mIsPercX = true;
        son.mCurPercWidth = per;
        son.mIs3Piece = false;
        son.mIs9Piece = false;

      
        CItemData itemdata = gDefine.gItem.Get(data.award);

        son = n.FindById(2);
        son.mComImageId = itemdata.icon;

        // Claimed status is tested before the star count, so a claimed achievement never shows a
        // claim button even while its stars still meet the target.
        if (gDefine.gPlayerData.IsAchiveGot(data.id))
        {
            son = n.FindById(8, true);
            son.mVisible = false;
            son = n.FindById(9, true);
            son.mVisible = false;
            son = n.FindById(7, true);
            son.mComImageId = 310;
            son.mText = string.Empty;
            son.mIsButton = false;

        }
        else if (chapterStars >= data.value_2)
        {
            son = n.FindById(8, true);
            son.mVisible = false;
            son = n.FindById(9, true);
            son.mVisible = false;
            son = n.FindById(7, true);
            son.mComImageId = 125;
            son.mText = "领取";
            son.mIsButton = true;
            son.mCallBack = GetCallBack;
            son.mButtonLockLVL = 1;
            son.mParamValue = data.id;

        }
        else
        {
            son = n.FindById(8, true);
            son.mVisible = true;
            son.mComImageId = itemdata.icon;
            son = n.FindById(9, true);
            son.mVisible = true;
            son.mText = "x" + data.award_num.ToString();
            son = n.FindById(7, true);
            son.mComImageId = -1;
            son.mText = string.Empty;
            son.mIsButton = false;


        }


        n.mIsDrySon = true;
    }
    /// <summary>
    /// Rebuilds the list in mData order. Row i sits at y = row height × 1.1 × i, so rows of height
    /// 100 land at 0, 110 and 220. mScrollCtl must already be set by InitGirdButton.
    /// </summary>
    void ReSetParam()
    {
      
     
        ClearItemNode();

        mItemNum = 0;
        for (int i = 0; i < gDefine.gResAchive.mData.Count; i++)
        {
            uinode n = GetItemNode();
            ReInitAche(n, gDefine.gResAchive.mData[i]);

            n.mRect.x = 0;
            n.mRect.y = n.mRect.height * 1.1f * mItemNum;

            mItemUsed.Add(n);
            mScrollCtl.AddChild(n);

            mItemNum++;
        }
    }
    public void Load()
    {
        mNode = gDefine.gUIManager.LoadInGame("ui_achievement");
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
            // Touch y counts from the bottom of the screen while node rects run top-down, so it is
            // flipped before the hit test.
            point.y = Screen.height - point.y;
            if ((mScrollCtl != null) && (mScrollCtl.mCurRect.Contains(point)))
            {
                // The finger's vertical delta is added, then clamped to between 0 and the content
                // height. For example, 860 plus 40 clamps to 880.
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
