/*
 * Shows the energy purchase popup over a dimmed backing. Its confirm button trades 500 red crystal
 * for 10 mPlayerTiLi. When the player has too little, or presses button 4, it hides and opens the
 * crystal shop with mIsFormBuyTiLi set, so the shop's close button comes back here. Labels are
 * refreshed from player data on every Show(true).
 */
using UnityEngine;
public class ui_buyFood
{
    uinode mBack;
    public uinode mNode;
    public bool mChange;
    public ui_buyFood()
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
    public void CallBack(int id, ref uinode node)
    {
        if (id == 4)
        {
            Show(false);
            gDefine.gBuyCrystalUI.mIsFormBuyTiLi = true;
            gDefine.gBuyCrystalUI.Show(true);
        }
        else if (id == 23)
        {
            // The check is >=, so exactly 500 succeeds. For example, 520 crystals leave 20 and add
            // 10. On success the stage screen is flagged to refresh.
            if (gDefine.gPlayerData.mPlayerRedCrystal >= 500)
            {
                gDefine.gPlayerData.mPlayerRedCrystal -= 500;
                gDefine.gPlayerData.mPlayerTiLi += 10;

                Show(false);
                gDefine.gStageUI.mChange = true;
                gDefine.gUIManager.AddTip("获得 巧克力x10", 1, 0.8f, 0.1f, 0.5f);
            }
            else
            {
                Show(false);
                // Only mIsFormBuyTiLi is set, without calling Clear. It is the first flag the shop
                // tests on close, so it wins even if older flags are still set.
                gDefine.gBuyCrystalUI.mIsFormBuyTiLi = true;
                gDefine.gBuyCrystalUI.Show(true);
            }
        }
        else if (id == 22)
        {
            Show(false);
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
        // Lock level 1 is raised on show and released on hide, matching the mButtonLockLVL of this
        // popup's three buttons.
        if (visible)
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
    void InitGirdButton()
    {
        uinode n;

        n = mNode.FindById(4);
        n.mCallBack = CallBack;
        n.mIsButton = true;
        n.mIsBigButton = true;
        n.mButtonLockLVL = 1;

        n = mNode.FindById(22);
        n.mCallBack = CallBack;
        n.mIsButton = true;
        n.mButtonLockLVL = 1;


        n = mNode.FindById(23);
        n.mCallBack = CallBack;
        n.mIsButton = true;
        n.mButtonLockLVL = 1;


    }
    void ReSetParam()
    {

        uinode n;
        n = mNode.FindById(3);
        n.mText = gDefine.gPlayerData.mPlayerRedCrystal.ToString();

        // The displayed cost is a literal kept apart from the 500 in CallBack, so both must change
        // together.
        n = mNode.FindById(25);
        n.mText = "500";

    }
    public void Load()
    {
        mNode = gDefine.gUIManager.LoadInGame("ui_buy_energy");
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



    }
}
