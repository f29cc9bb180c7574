/*
 * Controls a dimmed popup whose three buttons each close it and open another screen. Two of them
 * tell the next screen it came from here through mFromNotice, and the third goes to the stage
 * screen, first calling AutoFindStage when SetWin(true) was called earlier. ReSetParam is empty,
 * so Show(true) only repositions the layout and raises the button lock.
 */
using UnityEngine;

public class ui_NoticeUp
{
    uinode mBack;
    public uinode mNode;
    public bool mChange;
    public bool mWin;
    public ui_NoticeUp()
    {
    }
    public void SetWin(bool win)
    {
        mWin = win;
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
    /// Each handled id hides this popup before showing the next screen, and any other id is
    /// ignored. On the card path, Clear is called before mFromNotice is set and before that screen
    /// is shown.
    /// </summary>
    public void CallBack(int id, ref uinode node)
    {
        if (id == 13)
        {
            Show(false);
            gDefine.gChooseCardUI.Clear();
            gDefine.gChooseCardUI.mFromNotice = true;
            gDefine.gChooseCardUI.Show(true);
        }
        else if (id == 23)
        {
            Show(false);
            gDefine.gGrowUpUI.mFromNotice = true;
            gDefine.gGrowUpUI.Show(true);
        }
        else if (id == 7)
        {
            Show(false);
            if (mWin)
            {
                gDefine.gStageUI.AutoFindStage();
            }
            gDefine.gStageUI.Show(true);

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
        n = mNode.FindById(13);
        n.mCallBack = CallBack;
        n.mIsButton = true;
        n.mButtonLockLVL = 1;

        n = mNode.FindById(23);
        n.mCallBack = CallBack;
        n.mIsButton = true;
        n.mButtonLockLVL = 1;

        n = mNode.FindById(7);
        n.mCallBack = CallBack;
        n.mIsButton = true;
        n.mButtonLockLVL = 1;


    }
    void ReSetParam()
    {

    }
    public void Load()
    {
        mNode = gDefine.gUIManager.LoadInGame("ui_sel_upgrade");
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

        // CalcUIPos is given false as its third argument and ReClcPos true as its last, unlike the
        // other popups here.
        Rect rect = gDefine.CalcUIPos(mNode.mRect, true, false, 1);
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
    /// <summary>
    /// Nothing in this class sets mChange. When it is set from outside while the popup is visible,
    /// Update reruns Show(true) once and clears it.
    /// </summary>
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
