/*
 * Runs the title screen: a backdrop image, a rotating loading bar, and three buttons that hide
 * this screen and open the main menu, the card gallery or the growth screen. Load builds it once,
 * Show(true) lays it out and makes the start button breathe, and Update only redraws when mChange
 * is set.
 */
using UnityEngine;


public class ui_start
{
    uinode mBack;

    public uinode mNode;

    public bool mChange = false;

    public ui_start()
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

    /// <summary>
    /// Each button hides this screen first. The gallery and growth screens have mFromNotice cleared
    /// before they are shown.
    /// </summary>
    public void CallBack(int id, ref uinode node)
    {
        if (id == 3)//开始游戏
        {
            Show(false);
            gDefine.mMainUI.Show(true);
        }
        else if (id == 4)//卡牌图鉴
        {
            Show(false);
            gDefine.gChooseCardUI.mFromNotice = false;
            gDefine.gChooseCardUI.Show(true);
        }
        else if (id == 7)//已经升级提示
        {
            Show(false);
            gDefine.gGrowUpUI.mFromNotice = false;
            gDefine.gGrowUpUI.Show(true);
        }
    }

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
            ReSetParam();
            ResetPos();
            mBack.UpdateState();

            uinode n = mNode.FindById(3);
            n.mSelectImageId = n.mComImageId;
            n.mIsButtonBreath = true;
        }

        mBack.mVisible = visible;
    }

    private void InitGirdButton()
    {
        uinode n = mNode.FindById(3);
        n.mCallBack = new CallBack(this.CallBack);
        n.mIsButton = true;

        n = mNode.FindById(4);
        n.mCallBack = new CallBack(this.CallBack);
        n.mIsButton = true;

        n = mNode.FindById(7);
        n.mCallBack = new CallBack(this.CallBack);
        n.mIsButton = true;

        //loadingbar
        n = mNode.FindById(2);
        n.mIsRotting = true;
        n.mRotV = 13000f;
        n.mSumRot = 0f;
        n.mIsButton = true;
    }

    /// <summary>
    /// Empty, since the title screen has no data-driven content; Show only lays it out.
    /// </summary>
    private void ReSetParam()
    {

    }

    /// <summary>
    /// Loads the layout with its own background removed, puts it over backdrop image 75, and
    /// registers the backdrop once with the UI manager.
    /// </summary>
    public void Load()
    {

        mNode = gDefine.gUIManager.LoadInGame("ui_start");
        mNode.mComImageId = -1;

        mBack = new uinode();

        mBack.mComImageId = 75;
        mBack.AddChild(mNode);
        gDefine.gUIManager.AddUinode(mBack);

        InitGirdButton();
    }

    /// <summary>
    /// Full-screen backdrop first, then the layout scaled and placed with the shared UI helpers.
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

        mBack.UpdateState();
    }

    public void ChangeResolution()
    {

        if (mBack != null && mBack.mVisible == true)
        {
            this.Show(true);

        }
    }

    /// <summary>
    /// No input handling here; buttons act through CallBack, so this only applies a pending redraw
    /// while visible.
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
    }

}
