/*
 * Runs a chapter's stage picker: a strip of ten stage cards that slides one card per swipe,
 * details for the selected stage, one dot per chapter stage, the player's stamina, and a
 * horizontal list of the stage's NPCs. mStageIndex and mStageId hold the selection. The navigation
 * methods move it and animate the strip, and the animation callback sets mChange so Update
 * rebuilds through Show(true). Show refills every panel with pooled NPC nodes, and ResetPos places
 * the strip so the selected card sits at the anchor node. The start button spends one stamina and
 * passes the stage id to the prepare screen.
 */
using System;
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

public class ui_stage
{
    uinode mBack;
    public uinode mNode;
    public bool mChange = false;

    /// <summary>
    /// Position of the selection in gDefine.gCurChapter. mStageId holds the matching stage id, and
    /// each method that moves the selection updates both.
    /// </summary>
    int mStageIndex = 0;
    int mStageId = -1;

    Rect pos0;
    Rect Pos1;
    Rect Pos2;

    /// <summary>
    /// Anchor node (id 10); its x marks where the selected stage card sits.
    /// </summary>
    uinode mMotherNode;
    uinode[] mChildNode = new uinode[10];
    /// <summary>
    /// Horizontal distance between neighbouring stage cards in layout units, measured in
    /// InitGirdButton.
    /// </summary>
    float mChildSize = 1f;
    /// <summary>
    /// Swipe detector; Update reads its last gesture to step the selection.
    /// </summary>
    CShoushi mShouShi = new CShoushi();

    public uinode mScrollCtl;
    public int mItemNum = 0;
    public ArrayList mItemUsed = new ArrayList();
    ArrayList mItemUnUsed = new ArrayList();
    Rect mOriPos;
    bool mMouseDown = false;
    /// <summary>
    /// Seconds the left button has been held, used for the NPC long press.
    /// </summary>
    float mMouseT = 0;
    public float mItemUIScale = 1f;

    public ui_stage()
    {

    }

    /// <summary>
    /// Runs when a card's slide ends. It only marks the screen for a rebuild, and ResetPos then
    /// sets the strip's positions afresh.
    /// </summary>
    public void ActionCallBack(uinode n)
    {
        mChange = true;
    }


    /// <summary>
    /// Moves to the next stage, if there is one, and slides all ten cards one spacing to the left
    /// over 0.4 s. The move distance is mChildSize times the UI scale.
    /// </summary>
    public void FindNextStage()
    {
        if (mStageIndex < gDefine.gCurChapter.Length - 1)
        {
            mStageIndex++;
            mStageId = gDefine.gCurChapter[mStageIndex].id;
            gDefine.gCurStage = gDefine.gStage.Get(mStageId);

            for (int i = 0; i < mChildNode.Length; i++)
            { 
                gDefine.gUIManager.mUIAction.AddEffectMoveTo(mChildNode[i], -mChildSize * gDefine.CalcUIScale(), 0, 0.4f, new UIActionCallBack(this.ActionCallBack));
            }
        }
    }

    public void FindPerStage()
    {
        if (mStageIndex > 0)
        {
            mStageIndex--;
            mStageId = gDefine.gCurChapter[mStageIndex].id;
            gDefine.gCurStage = gDefine.gStage.Get(mStageId);

            for (int i = 0; i < mChildNode.Length; i++)
            {
                gDefine.gUIManager.mUIAction.AddEffectMoveTo(mChildNode[i], mChildSize * gDefine.CalcUIScale(), 0, 0.4f, new UIActionCallBack(this.ActionCallBack));
            }
        }
    }

    /// <summary>
    /// Advances one stage only when save data exists for id mStageId+1 and shows no stars. With no
    /// data, or any stars, the selection stays. Unlike the swipe methods, this step has no
    /// animation and redraws through mChange.
    /// </summary>
    public void AutoFindStage()
    {
        if (mStageIndex < gDefine.gCurChapter.Length - 1)
        {
            StageSaveData pd = gDefine.gPlayerData.GetStageSaveData(mStageId + 1);
            if (pd != null)
            {                
                if (pd.starNum <= 0)//not complete
                {
                    mStageIndex++;
                    mStageId = gDefine.gCurChapter[mStageIndex].id;
                    gDefine.gCurStage = gDefine.gStage.Get(mStageId);

                    mChange = true;
                }
            }
        }
    }

    /// <summary>
    /// Selects a stage by id, finding its chapter index with a linear search. If the id is not in
    /// the chapter, mStageIndex keeps its old value while mStageId still changes. The swipe
    /// detector is reset with 40, as before each new gesture.
    /// </summary>
    public void ReInit(int stageId)
    {
        gDefine.gCurStage = gDefine.gStage.Get(stageId);
        for(int i=0; i < gDefine.gCurChapter.Length; i++)
        {
            if (stageId == gDefine.gCurChapter[i].id)
            {
                mStageIndex = i;
                break;
            }
        }
        mStageId = stageId;
        mShouShi.ReInit(40f);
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
    /// Id 1 clears mGame.mIsInGame and returns to the chapter list; id 5 is the start button.
    /// </summary>
    public void CallBack(int id, ref uinode node)
    {
        if (id == 1)//关闭
        {
            gDefine.mGame.mIsInGame = false;
            Show(false);
            gDefine.gChapterUI.Show(true);
        }   
        else if (id == 5)
        {

            // Stamina is spent only when some is left. With none, the food-buying screen opens and
            // this screen stays up.
            if (gDefine.gPlayerData.GetPlayerTiLi() >0)
            {
                Show(false);
                gDefine.gPlayerData.SpendTiLi(1);
                gDefine.gPrepareUI.SetStageId(mStageId);
                gDefine.gPrepareUI.Show(true);
            }
            else
            {
                gDefine.mBuyFoodUI.Show(true);
            }
        }        
    }

    /// <summary>
    /// Loads on first use. Showing refills and repositions everything, then sizes the NPC scroll
    /// content.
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
            ReSetParam();
            ResetPos();
            mBack.UpdateState();

            if (mScrollCtl !=null && mScrollCtl.child!=null)
            {
                mScrollCtl.mScrollViewRect.x = 0f;
                mScrollCtl.mScrollViewRect.y = 0f;
                // Content width is the scroll node's child width times (count+1) times 1.1. For
                // example, 4 NPCs 100 wide give 550, a little past the last item's right edge at
                // 430.
                mScrollCtl.mScrollViewRect.width = mScrollCtl.child.mCurRect.width * (mItemNum + 1) * 1.1f;
                mScrollCtl.mScrollViewRect.height = mScrollCtl.mCurRect.height;
            }

            uinode b = mNode.FindById(5);
            gDefine.gUIManager.mUIAction.Clear(b);
            gDefine.gUIManager.mUIAction.AddEffectBreath(b, 2f, 4f * gDefine.CalcUIScale(), 4f * gDefine.CalcUIScale());
        }

        mBack.mVisible = visible;
    }

    uinode GetChildNode()
    {
        uinode n = gDefine.gUIManager.LoadInGame("ui_stage_1");
        return n;
    }
    /// <summary>
    /// One-time setup from Load: wires the start and close buttons, measures the card spacing,
    /// creates the ten stage cards and sets up the NPC scroller.
    /// </summary>
    private void InitGirdButton()
    {
        uinode n = null;

        n = mNode.FindById(5);
        n.mCallBack = new CallBack(this.CallBack);
        n.mIsButton = true;

        n = mNode.FindById(10);
        mMotherNode = n;
        mOriPos = mMotherNode.mRect;

        n = mNode.FindById(11);
        n.mComImageId = -1;

        // With node 10 at x=400 and node 11 at x=100, the spacing is 300, so card i starts at
        // 400+300i.
        mChildSize = mMotherNode.mRect.x - n.mRect.x;


        n = mNode.FindById(12);
        n.mComImageId = -1;

        n = mNode.FindById(1);
        n.mCallBack = new CallBack(this.CallBack);
        n.mIsButton = true;

        //create child
        for (int i = 0; i < 10; i++)
        {
            uinode childnode = GetChildNode();

            childnode.mRect.x = mMotherNode.mRect.x + i * mChildSize;
            childnode.mRect.y = mMotherNode.mRect.y;

            // Cards start dry; ReInitStageChildNode clears the flag only while it fills a card.
            childnode.mIsDrySon = true;

            mChildNode[i] = childnode;
            mNode.AddChild(childnode);
        }

        mScrollCtl = mNode.FindById(50);
        mScrollCtl.mIsScroll = true;
        // The NPC list scrolls only horizontally; Update also moves it from touch drags.
        mScrollCtl.mIsScrollLockY = true;
    }

    /// <summary>
    /// Fills one stage card: its picture, three stars lit up to the saved count (2 stars light the
    /// first two), and frame node 2 with one of two images depending on whether the stage has any
    /// stars. Node 3 shows when the stage has no save data and is hidden when it has 0 or more
    /// stars.
    /// </summary>
    void ReInitStageChildNode(uinode n, int stageId)
    {
        n.mIsDrySon = false;
        StageSaveData sd = gDefine.gPlayerData.GetStageSaveData(stageId);
        uinode m = n.FindById(1, true);
        CStageData curstage = gDefine.gStage.Get(stageId);
        m.mComImageId = curstage.picture;
        m.mIs9Piece = false;
        m.mIs3Piece = false;
        //stars
        for (int i = 0; i < 3; i++)
        {
            // Stars are looked up on mNode: the card being filled is the only one not yet dry, so
            // its own star icons are found.
            m = mNode.FindById(11 + i, true);
            if (sd == null)
            {
                m.mComImageId = gDefine.gStarDarkIcon;
            }
            else if (sd.starNum > i)
            {
                m.mComImageId = gDefine.gStarLightIcon;
            }
            else
            {
                m.mComImageId = gDefine.gStarDarkIcon;
            }

            m.mVisible = true;
        }//end for

        
        m = n.FindById(2, true);
        m.mIs9Piece = true;
        if (sd!=null && sd.starNum > 0)
        {
            m.mComImageId = 105;
            m = n.FindById(3, true);
            m.mVisible = false;
        }
        else
        {
            m.mComImageId = 108;
            m = n.FindById(3, true);
            m.mVisible = true;

            if (sd != null && sd.starNum == 0)
            {
                m.mVisible = false;
            }
        }

        
        
        n.mIsDrySon = true;
        n.mVisible = true;
    }

    /// <summary>
    /// Refills the whole screen for mStageId. gCurChapter must hold at least ten stages, since the
    /// ten cards index it directly.
    /// </summary>
    private void ReSetParam()
    {
        //init 10 child
        for (int i = 0; i < 10; i++)
        {
            ReInitStageChildNode(mChildNode[i], gDefine.gCurChapter[i].id);
        }

        //info
        gDefine.gCurStage = gDefine.gStage.Get(mStageId);
        uinode n = mNode.FindById(31);
        // The stage number counts from the chapter's first id. A first id of 101 and an mStageId
        // of 104 give 4, shown before a fixed -10.
        n.mText = "关卡： " + (mStageId - gDefine.gCurChapter[0].id+1).ToString()+"-10";

        n = mNode.FindById(43);
        n.mText = "x"+ gDefine.gCurStage.coin0.ToString();

        n = mNode.FindById(45);
        n.mText = "x" + gDefine.gCurStage.exp0.ToString();

        //init chapter
        for (int i = 0; i < 10; i++)
        {
            // Dots 21 to 30 show one per chapter stage; dots past the chapter length are hidden.
            n = mNode.FindById(21 + i);
            if (i < gDefine.gCurChapter.Length)
            {
                n.mVisible = true;
                n.mComImageId = gDefine.gYellowDarkIcon;
            }
            else
            {
                n.mVisible = false;
            }
        }
        // Chapter dots are ids 21 to 30; this lights the dot of the stage's place in its chapter.
        n = mNode.FindById(21 + mStageIndex);
        n.mComImageId = gDefine.gYellowLightIcon;

        /////////////////////////////
        
        n = mNode.FindById(4);
        // Current and maximum stamina, for example 3/10.
        n.mText = gDefine.gPlayerData.GetPlayerTiLi().ToString() + "/" + gDefine.gPlayerData.GetPlayerMaxTiLi().ToString();



        // Old NPC nodes go back to the pool before the list is rebuilt. mItemNum is reset so Show
        // can size the content from it.
        ClearItemNode();

        //get Npc List
        int[] npcList = gDefine.gNpc.GetNpcList(gDefine.gCurStage.mapdata);
        mItemNum = 0;
        for (int i=0;i< npcList.Length;i++)
        {
            uinode item = GetItemNode();
            ReInitNpcNode(item, npcList[i]);


            // Items are spaced 1.1 widths apart: with width 100, item 2 sits at x=220, leaving a
            // gap of 10 between neighbours.
            item.mRect.x =  item.mRect.width *i * 1.1f;
            item.mRect.y = 0f;

            mItemUsed.Add(item);

            mScrollCtl.AddChild(item);
            mItemNum++;
        }

        //staue
        if (gDefine.gPlayerData.GetStageSaveData(mStageId)!=null)
        {
            n = mNode.FindById(5);
            n.mVisible = true;
        }
        else
        {
            n = mNode.FindById(5);
            n.mVisible = false;
        }
    }

    /// <summary>
    /// Points a pooled NPC node's picture at this NPC's image and id. Any animation left from
    /// earlier use is handed back to gDefine.gAnim and cleared.
    /// </summary>
    void ReInitNpcNode(uinode n, int npcid)
    {
        CResNpcData nd = gDefine.gResNpc.Get(npcid);

        n.mIsDrySon = false;

        uinode m = n.FindById(2, true);
                
        m.mComImageId = nd.pic1;

        m.mIsAnim = true;

        if (m.mAnim != null)
        {
            gDefine.gAnim.Reback(m.mAnim);
        }
        m.mAnim = null;

        // Update reads this id back through the item's child to open the NPC tip.
        m.mParamValue = npcid;
        n.mIsDrySon = true;
    }
    
    /// <summary>
    /// Another way to fill the details: node 4 shows the stage picture when save data exists, and
    /// gWenHaoIcon otherwise. It also sets the stars and puts stamina on node 3.
    /// </summary>
    private void ReSetParamEX()
    {
        StageSaveData sd = gDefine.gPlayerData.GetStageSaveData(mStageId);
        uinode n = mNode.FindById(4);
        if (sd != null)
        {
            n.mComImageId = gDefine.gCurStage.picture;
        }
        else
        {
            n.mComImageId = gDefine.gWenHaoIcon;
        }

        
        n.mIs9Piece = false;
        n.mIs3Piece = false;
        

        //stars
        for (int i = 0; i < 3; i++)
        {
            n = mNode.FindById(11 + i);
            if (sd == null)
            {
                n.mComImageId = gDefine.gStarDarkIcon;
            }
            else if (sd.starNum > i)
            {
                n.mComImageId = gDefine.gStarLightIcon;
            }
            else
            {
                n.mComImageId = gDefine.gStarDarkIcon;
            }
        }

        n = mNode.FindById(3);
        n.mText = gDefine.gPlayerData.GetPlayerTiLi().ToString()+ "/" + gDefine.gPlayerData.GetPlayerMaxTiLi().ToString();

        if (gDefine.gPlayerData.GetStageSaveData(mStageId) != null)
        {
            n = mNode.FindById(32);
            n.mText = "x1";

            n = mNode.FindById(5);
            n.mVisible = true;
        }
        else
        {
            n = mNode.FindById(5);
            n.mVisible = false;

        }
        
    }

    /// <summary>
    /// Same one-time build as the other screens: the layout under a half-black backdrop registered
    /// with the UI manager, then button wiring.
    /// </summary>
    public void Load()
    {

        mNode = gDefine.gUIManager.LoadInGame("ui_stage");        

        mBack = new uinode();

        mBack.mComImageId = gDefine.halfBlackTexId;
        mBack.AddChild(mNode);
        gDefine.gUIManager.AddUinode(mBack);

        InitGirdButton();
    }

    /// <summary>
    /// Places card i at the anchor x plus i spacings, shifted left by the selection's offset from
    /// the chapter's first id, so the selected card lands on the anchor. With spacing 300 and the
    /// third stage selected, s = -600 and card 2 sits at the anchor.
    /// </summary>
    void ResetPos()
    {
        //init 10 child pos
        float s = -(mStageId - gDefine.gCurChapter[0].id) * mChildSize;
        for (int i = 0; i < 10; i++)
        {
            mChildNode[i].mRect.x = mMotherNode.mRect.x + mChildSize * i + s;
        }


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
        
        //place the playinfo to top-center
        uinode n = mNode.FindById(2);
        // The player info bar (node 2) and the close button (node 1) are pinned to the top and
        // rescaled on their own.
        n.mCurRect.y = 0;
        n.ReClcPos(gDefine.CalcUIScale() , true, true);

        n = mNode.FindById(1);
        n.mCurRect.y = 0f;
        n.mIsBigButton = true;
        n.ReClcPos(gDefine.CalcUIScale(), true, true);

        mBack.UpdateState();
    }
    
    /// <summary>
    /// Detaches each NPC node and pools it for GetItemNode.
    /// </summary>
    void ClearItemNode()
    {

        foreach (object n in mItemUsed)
        {
            uinode node = (uinode)n;

            node.DelSelf();
            node.mIsDrySon = false;
            mItemUnUsed.Add(node);
        }

        mItemUsed.Clear();
    }

    /// <summary>
    /// Pops the last pooled node, or else loads a new NPC layout.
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

        n = gDefine.gUIManager.LoadInGame("ui_stage_npc");

        return n;
    }

    public void ChangeResolution()
    {
        if (mBack != null && mBack.mVisible == true)
        {
            this.Show(true);
        }
    }

    /// <summary>
    /// Applies a pending rebuild first. Then, unless buttons are locked, it handles swipes, touch
    /// scrolling and the NPC long press.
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

        if (gDefine.gUIManager.GetLockButtonLvL()> 0)
        {
            return;
        }

        mShouShi.Update(null);
        // The scroller's rect is kept out of swipe detection, so dragging the NPC list does not
        // change stage. It is assigned after Update, so it takes effect from the next frame.
        mShouShi.mForbidArea = mScrollCtl.mCurRect;
        if (mShouShi.GetLastShouShi() == CShoushi.eShouShi.eShouShi_Left)
        {
            this.FindNextStage();
            mShouShi.ReInit(40f);
            // The 0.42 s sleep is just longer than the 0.4 s slide started by FindNextStage.
            mShouShi.Sleep(0.42f);
                
        }
        else if (mShouShi.GetLastShouShi() == CShoushi.eShouShi.eShouShi_Right)
        {
            this.FindPerStage();
            mShouShi.ReInit(40f);
            mShouShi.Sleep(0.42f);
        }

        if (Input.touchCount >0 && Input.touches[0].phase == TouchPhase.Moved)
        {
            Vector2 p = Input.touches[0].position;
            p.y = Screen.height - p.y;
            if (mScrollCtl!=null&& mScrollCtl.mCurRect.Contains(p) == true)
            {
                // The drag is clamped at 0 below, and above by the content width.
                mScrollCtl.mScrollPos.x += Input.touches[0].deltaPosition.x;
                if (mScrollCtl.mScrollPos.x < 0)
                {
                    mScrollCtl.mScrollPos.x = 0;
                }
                else if (mScrollCtl.mScrollPos.x > mScrollCtl.mScrollViewRect.width)
                {
                    mScrollCtl.mScrollPos.x = mScrollCtl.mScrollViewRect.width;
                }
            }
        }
        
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


        if (GUI.changed == false && gDefine.gUIManager.mCardTip.IsVisible() == false && mMouseDown == true)
        {
            Vector3 v = Input.mouseScrollDelta;
            if (v.magnitude >5f)
            {
                mMouseT = 0f;
            }

            
            // A much shorter hold than the prepare screen's 0.3 s opens the NPC tip.
            if (mMouseT > 0.05f)
            {
                Vector3 p = Input.mousePosition;
                p.y = Screen.height - p.y;
                if (mScrollCtl != null && mScrollCtl.mCurRect.Contains(p) == true)
                {
                    // Converts the press to content coordinates: subtract the scroller's left
                    // edge, add the scroll offset. Only x is compared, since the items form a
                    // single row.
                    p.x -= mScrollCtl.mCurRect.x;
                    p.x += mScrollCtl.mScrollPos.x;
                    for (int i = 0; i < mItemUsed.Count; i++)
                    {
                        uinode n = (uinode)mItemUsed[i];

                        if (p.x >= n.mCurRect.x && p.x <= n.mCurRect.width + n.mCurRect.x)
                        {

                            // The tip is anchored at the press's x and the scroller's top y.
                            gDefine.gUIManager.mCardTip.AddNpcRef(n.child.mParamValue, new Vector2(Input.mousePosition.x, mScrollCtl.mCurRect.y));
                            gDefine.gUIManager.mCardTip.Show(true);
                            break;
                        }
                    }
                }

            }
            
        }
    }
}
