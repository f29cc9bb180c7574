/*
 * Runs the end-of-stage win panel. ReClear rates the run from the fight timer, records the stars
 * and opens the next stage, then sets a step machine that Update advances whenever its countdown
 * runs out. The steps reveal the stars one by one, fly drop icons into cells of the drop area,
 * build a scrolling list of result rows, and finally show button 3, after which touch drags scroll
 * that list. Row and drop nodes are pooled in used and unused lists, so later showings reuse nodes
 * that were already loaded. The panel loads on the first Show, sits under the mBack node, and
 * button 3 saves the drops and returns to the stage screen.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ui_win
{
	public ui_win() {
	}

    /// <summary>
    /// Backdrop node that parents mNode and fills the screen; its visibility is the panel's
    /// visibility for IsVisible, Update and ChangeResolution.
    /// </summary>
    private uinode mBack; 
	public uinode mNode;
	/// <summary>
	/// Set by CallBack for any id other than 3; the next Update clears it and re-runs Show(true).
	/// </summary>
	public bool mChange;


    /// <summary>
    /// Result rows currently attached to the scroll control; ClearItemNode detaches them into
    /// mItemUnUsed, and GetItemNode takes the last one back out before it loads a new node.
    /// </summary>
    public ArrayList mItemUsed= new ArrayList();
    private ArrayList mItemUnUsed = new  ArrayList() ;

	//掉落道具,随机出现掉落空间里道具用
	public ArrayList mDropUsed= new ArrayList(); //使用掉落道具
	private ArrayList mDropUnUsed= new ArrayList(); //回收掉落道具
	public uinode mDropBack = null;
    public uinode mScrollCtl = null;
    /// <summary>
    /// Count of result rows placed so far; Show and the ResultFlyIn step size the scroll view as
    /// one row height times (mItemNum + 1).
    /// </summary>
    public int mItemNum = 0;

    public float mItemUIScale = 1f;
    /// <summary>
    /// Shared counter, reset to 0 at each step change: it counts stars revealed, then drops flown
    /// in, then result rows added.
    /// </summary>
    private int mStarshowIndex = 0;
    private int mStarNum = 0;

    /// <summary>
    /// Countdown in seconds; Update subtracts the frame time and runs a step only once the
    /// countdown is zero or below.
    /// </summary>
    private float t = 0;
    private int mcomIndex = 0;
    private eStep mCurStep = eStep.eStep_Null;
    /// <summary>
    /// Free cell indexes for drop icons in a five-column grid, where row = index / 5 and column =
    /// index % 5; the Begin step fills it and the DropFlyIn step uses up its entries at random.
    /// </summary>
    private List<int> mDropPosArr = new List<int>();

    /// <summary>
    /// Prepares a fresh result. It calls mNode.FindById without a null check, so the panel must
    /// already have been loaded through Show or Load.
    /// </summary>
    public void ReClear()
    {
        this.mCurStep = eStep.eStep_Null;
        this.ClearItemNode();
        // Hides the three star nodes (11–13) and button 3 so that Update can reveal them in order.
        uinode _node = this.mNode.FindById(11, false);
        _node.mVisible = false;
        _node = this.mNode.FindById(12, false);
        _node.mVisible = false;
        _node = this.mNode.FindById(13, false);
        _node.mVisible = false;
        _node = this.mNode.FindById(3, false);
        _node.mVisible = false;

        this.mStarshowIndex = 0;
        float time = gDefine.gFightUpUI.GetCurTime();

        // Example: with star2 = 60 and star3 = 90, a time of 75 gives 2 stars. Any time below
        // star2 still gives 1 star.
        if (time >= gDefine.gCurStage.star3)
        {
            this.mStarNum = 3;
        }
        else if (time >= gDefine.gCurStage.star2)
        {
            this.mStarNum = 2;
        }
        else
        {
            this.mStarNum = 1;
        }
        gDefine.gPlayerData.AddStageStar(gDefine.gCurStage.id, this.mStarNum);

        // If the current stage is in the chapter and is not its last entry, the stage with id + 1
        // is registered with 0 stars.
        for (int i = 0; i < gDefine.gCurChapter.Length; i++)
        {
            if (gDefine.gCurChapter[i].id == gDefine.gCurStage.id)
            {
                if (i < (gDefine.gCurChapter.Length - 1))
                {
                    gDefine.gPlayerData.AddStageStar(gDefine.gCurStage.id + 1, 0);
                    break;
                }
            }
        }

        this.mcomIndex = 0;
        time = -1f;
        // Begin makes the next Update that passes the timer check choose drop positions and start
        // the star reveal.
        this.mCurStep = eStep.eStep_Begin;

        this.ClearItemNode();
        this.ClearDropItemNode();
        // The old scroll control is removed here because the ResultFlyInBegin step creates a new
        // one.
        if (this.mScrollCtl != null)
        {
            this.mScrollCtl.DelSelf();
        }
        // Called last, before later frames of Update read gGameDropUI.mDict and mItemResult.
        gDefine.gGameDropUI.CalcResult();
    }

    public bool IsVisible()
    {
        if (this.mBack == null)
            return false;
        return this.mBack.mVisible;
    }
    
    /// <summary>
    /// Id 3 leaves the game and opens the stage screen. Drops are saved to the player before the
    /// stage UI is shown. Any other id only marks the panel for a re-show.
    /// </summary>
    public void CallBack( int id,ref uinode node)
    {
        if( id ==  3)
        {
            gDefine.mGame.mIsInGame = false;
            this.Show(false);
            gDefine.mGame.CloseAll();
            gDefine.gFightUpUI.Show(false);
            gDefine.gGameDropUI.SaveItemToPlayer();
            
            gDefine.gStageUI.AutoFindStage();
            gDefine.gStageUI.Show(true);
            return;
        }
        
        this.mChange = true;
    }
    
	/// <summary>
	/// Loads the panel on first use. Showing it detaches all placed rows and drops, repositions the
	/// panel and locks buttons at level 1. Hiding it unlocks that level.
	/// </summary>
	public void Show( bool visible = true)
	{
		if( this.mNode == null)
		{
			this.Load();
		}
		if(this.mNode == null)
			return;

        if (visible == true)
        {
            this.ClearItemNode();
			this.ClearDropItemNode ();
            this.ReSetParam();

            this.ResetPos();
            if (this.mScrollCtl != null)
            {
                if (this.mScrollCtl.child != null)
                {
                    // The view height allows one row more than mItemNum, which is the same rule
                    // the ResultFlyIn step uses.
                    this.mScrollCtl.mScrollViewRect = new Rect(0, 0, this.mScrollCtl.mCurRect.width,
                        this.mScrollCtl.child.mCurRect.height * (this.mItemNum + 1));
                }
            }
            this.mBack.UpdateState();
            gDefine.gUIManager.SetLockButtonLvL(1);
        }
        else
        {
            gDefine.gUIManager.UnLockButtonLvl(1);
        }
        mBack.mVisible = visible;
    }

   /// <summary>
   /// Makes node 3 a button at lock level 1, which matches the level Show locks, and caches node 2
   /// as the drop area.
   /// </summary>
   private void InitGirdButton()
    {
        uinode node = this.mNode.FindById(3, false);
        node.mCallBack = this.CallBack;
        node.mIsButton = true;
        node.mButtonLockLVL = 1;

		this.mDropBack = this.mNode.FindById (2, false);
    }

    /// <summary>
    /// Each node is detached and has mIsDrySon cleared before it goes back to the pool, so a reused
    /// node starts without it set.
    /// </summary>
    private void ClearItemNode()
    {
        foreach (uinode node in this.mItemUsed)
        {
            node.DelSelf();
            node.mIsDrySon = false;
            mItemUnUsed.Add(node);
        }
        mItemUsed.Clear();
    }

	//清除显示过的掉落的DropNode
	private void ClearDropItemNode()
	{
		foreach (uinode node in this.mDropUsed)
		{
			node.DelSelf();
            node.mIsDrySon = false;
			mDropUnUsed.Add(node);
		}
		mDropUsed.Clear();
	}

    
    /// <summary>
    /// Pops from the end of the pool. A new "ui_game_win2_1" node is loaded only when the pool is
    /// empty.
    /// </summary>
    private uinode GetItemNode()
    {
        if (this.mItemUnUsed.Count > 0)
        {
            uinode itemNode = (uinode)this.mItemUnUsed[this.mItemUnUsed.Count-1];
            this.mItemUnUsed.RemoveAt(this.mItemUnUsed.Count - 1);
            return itemNode;
        }

        uinode node = gDefine.gUIManager.LoadInGame("ui_game_win2_1");
        return node;
    }

	private uinode GetDropNode()
	{
		if (this.mDropUnUsed.Count > 0)
		{
			uinode itemNode = (uinode)this.mDropUnUsed[this.mDropUnUsed.Count-1];
			this.mDropUnUsed.RemoveAt(this.mDropUnUsed.Count - 1);
			return itemNode;
		}
		
		// Only newly loaded drop nodes get scale 1; pooled nodes keep the scale they already have.
		uinode node = gDefine.gUIManager.LoadInGame("ui_game_win1_1");
		node.mScale = 1f;
		return node;
	}

    //重新设置任务面板
    private void ReInitQuest(uinode n, int itemId, int itemnum)
    {
		n.mIsDrySon = false;
		if (itemId == 251 || itemId == 252 || itemId == 253)
		{
			itemId = 100;
		}
        uinode node = n.FindById(1, true);
        CItemData item = gDefine.gItem.Get(itemId);
        if (item != null)
        {
            node.mComImageId = item.icon;
        }
        node = n.FindById(2, true);
		if (item != null)
		{
			node.mText = item.name;
		}
        node = n.FindById(3, true);
        node.mText = "x" + itemnum.ToString();
		n.mIsDrySon = true;
    }

    private void ReSetParam()
    {
    }
    
    public void Load()
    {
        // Load has no guard of its own; Show calls it only while mNode is null.
        this.mNode = gDefine.gUIManager.LoadInGame("ui_game_win2");
        
        this.mBack = new uinode();
        this.mBack.mComImageId = gDefine.halfBlackTexId;
        
        mBack.AddChild(this.mNode);
        
        gDefine.gUIManager.AddUinode(mBack);
        this.InitGirdButton();

    }
    
    /// <summary>
    /// Stretches the backdrop over the whole screen, then places mNode with CalcUIPos and rescales
    /// its children. Drops and rows call this after each placement.
    /// </summary>
    private void ResetPos()
    {
        mBack.mRect.x = 0;
        mBack.mRect.y = 0;
        mBack.mRect.width = Screen.width;
        mBack.mRect.height = Screen.height;
        mBack.mCurRect = mBack.mRect;
        
        
        Rect rt = gDefine.CalcUIPos(this.mNode.mRect, true, true, 1.0f);
        float scale = gDefine.CalcUIScale();

        
        mNode.mCurRect = rt;
        mNode.ReClcPos(scale, true);
        this.mBack.UpdateState();
    }

	//设置随机出现的掉落的DropNode
	public void ReInitDrop(uinode n, int itemid, int itemnum)
	{
		n.mIsDrySon = false;
		CItemData item = gDefine.gItem.Get(itemid);
		if(item == null)
		{
			n.mIsDrySon = true;
			return;
		}
		uinode node = n.FindById(1, true);
		if (itemid == 100)
        {
			node.mComImageId = 56;
		}
        else
		{
			if(item.value1 == 3)
			{
				node.mComImageId = 61;
			}
			else
			{
				node.mComImageId = 59;
			}
		}


        node = n.FindById(2, true);
        node.mComImageId = item.icon;

        node.mVisible = false;
		node = n.FindById(3, true);
        node.mText = "x" + itemnum.ToString();
        node.mVisible = false;

		n.mIsDrySon = true;
	}

    /// <summary>
    /// Lays the panel out again only while it is showing.
    /// </summary>
    public void ChangeResolution()
    {
        if (mBack != null)
        {
            if (mBack.mVisible == true)
            {
                this.ResetPos();
            }
        }
    }
    
    /// <summary>
    /// Runs when a drop finishes flying in: it advances the frame image with GetNextTex, then shows
    /// the icon and count and starts their Y action at a tenth of the previous speed.
    /// </summary>
    public void MoveEndCallBack( uinode n)
    {
        n.mIsDrySon = false;
        uinode nd = n.FindById(1, true);
        nd.mComImageId = gDefine.GetNextTex(nd.mComImageId);
        
        
        nd = n.FindById(2, true);
        nd.mVisible = true;
        nd.mIsActionY = true;
        nd.mActionV *= 0.1f;
        nd = n.FindById(3, true);
        nd.mVisible = true;
        nd.mIsActionY = true;
        nd.mActionV  *= 0.1f;
    }

    /// <summary>
    /// Step machine: each call runs at most one step, then waits for the countdown in t.
    /// </summary>
    public void Update()
    {
        if (this.mBack == null)
            return;
        if( this.mBack.mVisible == false)
            return;
        if( this.mChange == true)
        {
            this.mChange = false;
            this.Show(true);
        }
        
        t -= Time.deltaTime;
        if( t > 0)
            return;

        
        if(this.mCurStep == eStep.eStep_Begin)
        {
            t = 0;
            this.mCurStep = eStep.eStep_Star;
			mDropPosArr.Clear();
			// Preset cell layouts exist for 1 to 9 drops. Any other count leaves the list empty,
			// and the drops then get random positions.
			if(gDefine.gGameDropUI.mDict.Count == 1)
			{
				mDropPosArr.Add(12);
			}
			else if(gDefine.gGameDropUI.mDict.Count == 2)
			{
				mDropPosArr.Add(11);
				mDropPosArr.Add(13);
			}
			else if(gDefine.gGameDropUI.mDict.Count == 3)
			{
				mDropPosArr.Add(11);
				mDropPosArr.Add(7);
				mDropPosArr.Add(13);
			}
			else if(gDefine.gGameDropUI.mDict.Count == 4)
			{
				mDropPosArr.Add(16);
				mDropPosArr.Add(12);
				mDropPosArr.Add(18);
				mDropPosArr.Add(6);
			}
			else if(gDefine.gGameDropUI.mDict.Count == 5)
			{
				mDropPosArr.Add(16);
				mDropPosArr.Add(12);
				mDropPosArr.Add(18);
				mDropPosArr.Add(6);
				mDropPosArr.Add(8);
			}
			else if(gDefine.gGameDropUI.mDict.Count == 6)
			{
				mDropPosArr.Add(5);
				mDropPosArr.Add(11);
				mDropPosArr.Add(17);
				mDropPosArr.Add(13);
				mDropPosArr.Add(9);
				mDropPosArr.Add(7);
			}
			else if(gDefine.gGameDropUI.mDict.Count == 7)
			{
				mDropPosArr.Add(5);
				mDropPosArr.Add(11);
				mDropPosArr.Add(17);
				mDropPosArr.Add(13);
				mDropPosArr.Add(9);
				mDropPosArr.Add(7);
				mDropPosArr.Add(15);
			}
			else if(gDefine.gGameDropUI.mDict.Count == 8)
			{
				mDropPosArr.Add(5);
				mDropPosArr.Add(11);
				mDropPosArr.Add(17);
				mDropPosArr.Add(13);
				mDropPosArr.Add(9);
				mDropPosArr.Add(7);
				mDropPosArr.Add(15);
				mDropPosArr.Add(19);
			}
			else if(gDefine.gGameDropUI.mDict.Count == 9)
			{
				mDropPosArr.Add(5);
				mDropPosArr.Add(11);
				mDropPosArr.Add(17);
				mDropPosArr.Add(13);
				mDropPosArr.Add(9);
				mDropPosArr.Add(7);
				mDropPosArr.Add(15);
				mDropPosArr.Add(19);
				mDropPosArr.Add(1);
				mDropPosArr.Add(3);
			}

        }
        else
        if(this.mCurStep == eStep.eStep_Star)
        {
            // Each star node (11 + index) zooms in, with 0.5 s between stars.
            if (this.mStarshowIndex < this.mStarNum)
            {
                uinode node = this.mNode.FindById(11 + (this.mStarshowIndex++), false);
                node.mVisible = true;
                gDefine.gUIManager.mUIAction.AddEffectZoomIn(node, 0.5f, 8);
                this.t = 0.5f;
            }
            else
            {
                this.mCurStep = eStep.eStep_DropFlyIn;
                this.mStarshowIndex = 0;
            }
        }
        else
        if( this.mCurStep == eStep.eStep_DropFlyIn)
        {
			if(this.mStarshowIndex < gDefine.gGameDropUI.mDict.Count)
			{
				uinode node = GetDropNode();
				// Drop data is looked up by its position index, from 0 up to Count - 1.
				ui_GameDropData data = gDefine.gGameDropUI.mDict[this.mStarshowIndex];
				ReInitDrop(node, data.itemid, data.itemNum);
				if(mDropPosArr.Count > 0)
				{
					// Picks a random free cell and removes every entry equal to it, so no other
					// drop can use that cell.
					int i = UnityEngine.Random.Range(0, this.mDropPosArr.Count);
					int aa = this.mDropPosArr[i];
					for(int j = 0; j < this.mDropPosArr.Count; j++)
					{
						if(this.mDropPosArr[j] == aa)
						{
							this.mDropPosArr.RemoveAt(j);
							j--;
						}
					}

					// Example: cell 17 gives row 3 and column 2, so x = w·0.05 + 2·w·0.8/5 = 0.37w
					// and y = h·0.05 + 3·h·0.16 = 0.53h.
					int aaa = aa / 5;
					aa = aa - aaa * 5;

					node.mRect.x = this.mDropBack.mRect.width * 0.05f + aa * this.mDropBack.mRect.width * 0.8f / 5f;
					node.mRect.y = this.mDropBack.mRect.height * 0.05f + aaa * this.mDropBack.mRect.height * 0.8f / 5f;
				}
				else
				{
					// With no cells left, the drop is placed at a random point kept at least one
					// node size away from the edges of the drop area.
					node.mRect.x = UnityEngine.Random.Range( node.mRect.width, this.mDropBack.mRect.width - node.mRect.width);
					node.mRect.y = UnityEngine.Random.Range( node.mRect.height, this.mDropBack.mRect.height - node.mRect.height);
				}
				node.ReClcPos( gDefine.CalcUIScale ());
                node.UpdateState();
                node.mVisible = true;
                this.mDropBack.AddChild( node);
                t = 0.6f;
                this.mStarshowIndex++;
                this.ResetPos();
                this.mNode.UpdateState();
                this.mDropUsed.Add(node);



				// Moves the node by -6 node heights on y over 0.8 s, then calls MoveEndCallBack.
				gDefine.gUIManager.mUIAction.AddEffectMove( node, 0.8f, 0, 
                  -6 * node.mCurRect.height,
                  this.MoveEndCallBack); 
			}
			else
			{
				this.mCurStep = eStep.eStep_ResultFlyInBegin;
			}
        }
        else 
        if( this.mCurStep == eStep.eStep_ResultFlyInBegin)
        {
            this.mCurStep = eStep.eStep_ResultFlyIn;
            this.mScrollCtl = new uinode();
            this.mScrollCtl.mComImageId = gDefine.halfBlackTexId;
            this.mScrollCtl.mCurRect = this.mDropBack.mCurRect;
            this.mScrollCtl.mCurRect.x = 0;
            this.mScrollCtl.mCurRect.y = 0;
            this.mScrollCtl.mIsScroll = true;
            this.mScrollCtl.mRect = this.mDropBack.mRect;
            this.mScrollCtl.mRect.x = 0;
            this.mScrollCtl.mRect.y = 0;
            this.mDropBack.AddChild(this.mScrollCtl);
            this.mCurStep = eStep.eStep_ResultFlyIn;
            this.mStarshowIndex = 0;
        }
        else
        if (this.mCurStep == eStep.eStep_ResultFlyIn)
        {
                if (this.mStarshowIndex < gDefine.gGameDropUI.mItemResult.Count)
                {
                    uinode node = this.GetItemNode();

                    ui_GameDropData po = gDefine.gGameDropUI.mItemResult[this.mStarshowIndex];
                    this.ReInitQuest(node, po.itemid, po.itemNum);
                    node.mRect.x = 0;
                    // Rows stack at one row height per index, plus a 10-unit margin that is
                    // scaled.
                    node.mRect.y = node.mRect.height * this.mStarshowIndex + 10 * gDefine.CalcUIScale();
                    node.ReClcPos(gDefine.CalcUIScale());
					node.UpdateState();
                    node.mVisible = true;
                    this.mScrollCtl.AddChild(node);
                    this.t = 0.6f;
                    this.mStarshowIndex++;
                    this.mItemNum = this.mStarshowIndex;
                    this.ResetPos();
                    this.mNode.UpdateState();
                    // Grows the view to the first child's height times (rows + 1), then scrolls to
                    // the bottom so the newest row stays in view.
                    this.mScrollCtl.mScrollViewRect.height = this.mScrollCtl.child.mCurRect.height * (this.mItemNum + 1);
                    this.mScrollCtl.mScrollPos.y = this.mScrollCtl.mScrollViewRect.height;
                    gDefine.gUIManager.mUIAction.AddEffectMove(node, 0.8f, 0, 5 * node.mCurRect.height, null);
                }
                else
                {
                    this.mCurStep = eStep.eStep_Next;
                    this.mStarshowIndex = 0;
                }
        }
        else
            if (this.mCurStep == eStep.eStep_Next)
            {
                uinode node = this.mNode.FindById(3, false);
                node.mVisible = true;
                gDefine.gUIManager.mUIAction.AddEffectZoomIn(node, 0.5f, 8);
                this.mCurStep = eStep.eStep_End;
                this.t = 1f;
                this.mCurStep = eStep.eStep_End;
            }
            else
                if (this.mCurStep == eStep.eStep_End)
                {
                    if (Input.touchCount > 0)
                    {
                        if (Input.touches[0].phase == TouchPhase.Moved)
                        {
                            Vector2 point = Input.touches[0].position;
                            point.y = Screen.height - point.y;
                            if ((this.mScrollCtl != null) && this.mScrollCtl.mCurRect.Contains(point))
                            {
                                this.mScrollCtl.mScrollPos.y += Input.touches[0].deltaPosition.y;
                                if (this.mScrollCtl.mScrollPos.y < 0)
                                {
                                    this.mScrollCtl.mScrollPos.y = 0;
                                }
                                if (this.mScrollCtl.mScrollPos.y > this.mScrollCtl.mScrollViewRect.height)
                                {
                                    this.mScrollCtl.mScrollPos.y = this.mScrollCtl.mScrollViewRect.height;
                                }
                            }
                        }
                    }
                }
    }

    /// <summary>
    /// Steps run in the order listed. ReClear sets Begin, and End remains in place until the next
    /// ReClear.
    /// </summary>
    private enum eStep
    {
        eStep_Null,
        eStep_Begin,
        eStep_Star,
        eStep_DropFlyIn,
        eStep_ResultFlyInBegin,
        eStep_ResultFlyIn,
        eStep_Next,
        eStep_End
    }
    
    
}
