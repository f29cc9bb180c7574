/*
 * Plays the card reveal that follows a paid draw. The caller clears the screen, queues card ids
 * with SetNewCard, shows it and calls Begin. Update then drives a step machine gated by mWaitTime,
 * so each step waits out the previous animation. For each queued card the player presses one of
 * the face-down nodes 21 to 40 and swipes up. The card flies to center node 2, an effect plays and
 * the card's face is filled in; if more cards are waiting, the face moves into the first free top
 * slot 11, 12 or 13. When the queue empties, the screen hides, releases its button lock and opens
 * the card map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Object = UnityEngine.Object;

public class ui_ChooseCardStep1
{
	/// <summary>
	/// Full-screen backdrop that owns mNode; null until Load, which IsVisible and Update treat as
	/// hidden.
	/// </summary>
	uinode mBack;

	public uinode mNode;

    public bool mChange = false;

    /// <summary>
    /// Seconds before the step machine may act again. Update lowers it by the frame time and acts
    /// only once it is zero or below.
    /// </summary>
    private float mWaitTime;
    /// <summary>
    /// Held-button state, updated only while mWaitTime has run out, so presses during an animation
    /// go unseen.
    /// </summary>
    private bool mMouseDown;

    /// <summary>
    /// Unraised rect of the currently picked card, restored when another card is picked or the pick
    /// is consumed.
    /// </summary>
    private Rect mCurSelectCardOriPos;

    /// <summary>
    /// Center node 2's rect before it flies to a top slot; flyToTopEnd puts it back.
    /// </summary>
    private Rect mMidNodePos;

    CShoushi mshoushi = new CShoushi();

    /// <summary>
    /// Per-card steps in order: Begin, ChooseCard, FlyToCenter, SE0, then either FlyTotop and
    /// flyToTopEnd or straight to End. End loops back to Begin while cards remain, and Null means
    /// idle.
    /// </summary>
    enum eStep
    {
        Null = 0,
        Begin,
        ChooseCard,
        FlyToCenter,
        SE0,
        FlyTotop,
        flyToTopEnd,
        End

    }

    private ui_ChooseCardStep1.eStep mCurStep = eStep.Null;

    /// <summary>
    /// Queue of drawn card ids. Index 0 is the card being revealed, and End removes it.
    /// </summary>
    private List<int> mCardDict = new List<int>();
    
    /// <summary>
    /// Node id 21 to 40 of the raised card, or -1 for none.
    /// </summary>
    private int mCurSelectCardIndex = -1;

    public ui_ChooseCardStep1()
    {

    }

    /// <summary>
    /// Empties the queue, hides top slots 11 to 13 and center node 2, clears the layout's image,
    /// and shows all twenty face-down nodes 21 to 40 again. It reads mNode, so Load must have run
    /// first.
    /// </summary>
    public void Clear()
    {
        mCardDict.Clear();
        mWaitTime = 0;
        mMouseDown = false;
        uinode node = mNode.FindById(11);
        node.mVisible = false;
        node = mNode.FindById(12);
        node.mVisible = false;
        node = mNode.FindById(13);
        node.mVisible = false;
        node = mNode.FindById(2);
        node.mVisible = false;

        mNode.mComImageId = -1;

        for (int i = 40; i >= 21; i--)
        {
            node = mNode.FindById(i);
            node.mVisible = true;
        }

    }

    /// <summary>
    /// Cards queue in call order and are revealed first in, first out.
    /// </summary>
    public void SetNewCard(int cardid)
    {
        mCardDict.Add(cardid);
    }

    /// <summary>
    /// Starts the machine with no wait. The gesture reader is reinitialised here and again when
    /// Begin passes to ChooseCard.
    /// </summary>
    public void Begin()
    {
        mCurStep = eStep.Begin;
        mWaitTime = 0;
        mMouseDown = false;
        mshoushi.ReInit(16f);
    }

    /////////////////////////////////////////////////////////////////////////////////////
    public bool IsVisible()
    {
        if (mBack == null)
        {
            return false;
        }
        return mBack.mVisible;
    }
    /////////////////////////////////////////////////////////////////////////////////////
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
        // While the screen is shown, the UI manager's button lock level 1 is set; hiding releases
        // it.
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
        // Builds one card face from "ui_sel_card_1" under each of slots 11, 12, 13 and center 2,
        // placed at its parent's origin. The scale is slot 11's width over the face's width and is
        // reused for the other three; for example, a 120-wide slot and a 240-wide face give 0.5.
        uinode signnode = mNode.FindById(11);

        uinode gridnode = GetItemNode();
        float scale = signnode.mRect.width / gridnode.mRect.width;
        gridnode.mScale = scale;
        gridnode.mIsDrySon = true;
        gridnode.mRect.x = gridnode.mRect.y = 0;
        signnode.AddChild(gridnode);


        signnode = mNode.FindById(12);

        gridnode = GetItemNode();
        gridnode.mIsDrySon = true;
        gridnode.mScale = scale;
        gridnode.mRect.x = gridnode.mRect.y = 0;
        signnode.AddChild(gridnode);



        signnode = mNode.FindById(13);

        gridnode = GetItemNode();
        gridnode.mIsDrySon = true;
        gridnode.mScale = scale;
        gridnode.mRect.x = gridnode.mRect.y = 0;
        signnode.AddChild(gridnode);


        signnode = mNode.FindById(2);

        gridnode = GetItemNode();
        gridnode.mIsDrySon = true;
        gridnode.mScale = scale;
        gridnode.mRect.x = gridnode.mRect.y = 0;
        signnode.AddChild(gridnode);
    }

    uinode GetItemNode()
    {
        uinode node = gDefine.gUIManager.LoadInGame("ui_sel_card_1");

        return node;
    }

    /// <summary>
    /// Fills a card face with the first queued card: a frame by pinzhi, the star icon for 0 stars,
    /// the card icon, the name tinted RGB (255, 248, 136), and child 5 hidden. mIsDrySon is off
    /// during the edits and set on again after the state update and repositioning.
    /// </summary>
    void ReInitCard(uinode n)
    {
        n.mIsDrySon = false;
        // mCardDict must not be empty here; each caller runs before End removes the card.
        int cardid = mCardDict[0];
        CResCard card = gDefine.gResCard.GetCard(cardid);

        uinode node = n.FindById(1,true);
        node.mComImageId = gDefine.GetCardFrontByPinZhi(card.pinzhi);
        node.mVisible = true;


        node = n.FindById(2, true);//图标 星级
        node.mComImageId = gDefine.GetStarIconByStarNum(0);
        node.mVisible = true;

        node = n.FindById(3, true);//图标 图像
        node.mComImageId = card.icon;
        node.mVisible = true;

        node = n.FindById(4, true);
        node.mText = card.name;
        node.mColorR = 1.0f;
        node.mColorG = 248.0f / 255.0f;
        node.mColorB = 136.0f / 255.0f;
        node.mVisible = true;

        node = n.FindById(5, true);
        node.mVisible = false;


        n.UpdateState();

        n.ReClcPos(gDefine.CalcUIScale(), true, true);

        n.mIsDrySon = true;
    }

    void ReSetParam()
    {

    }

    public void Load()
    {
        // Loads the layout under a new half-black backdrop, registers the backdrop with the UI
        // manager, then builds the card faces. Show calls this only while mNode is null.
        mNode = gDefine.gUIManager.LoadInGame("ui_show_card");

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

        Rect newR = gDefine.CalcUIPos(mNode.mRect, true, false);
        float newScale = gDefine.CalcUIScale();
        mNode.mCurRect = newR;
        mNode.ReClcPos(newScale, true);


        mBack.UpdateState();
    }

    /////////////////////////////////////////////////////////////////////////////////////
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
        {
            return;
        }

        if (mChange)
        {
            mChange = false;
            Show();
        }

        // The timer counts down every visible frame, even while the machine is idle.
        mWaitTime -= Time.deltaTime;

        if (mCurStep != eStep.Null)
        {
            if (mWaitTime <= 0)
            {
                if (Input.GetMouseButtonDown(0))
                {
                    mMouseDown = true;
                }
                if (Input.GetMouseButtonUp(0))
                {
                    mMouseDown = false;
                }
                // Begin passes straight to ChooseCard, clearing any earlier gesture.
                if (mCurStep == eStep.Begin)
                {
                    mCurStep = eStep.ChooseCard;

                    mWaitTime = 0;

                    mshoushi.ClearClick();
                    mshoushi.ReInit(12f);

                }
                else if (mCurStep == eStep.ChooseCard)
                {
                    // The gesture reader is fed each frame of the choosing step.
                    mshoushi.Update(null);

                    if (mMouseDown)
                    {
                        // Unity's mouse position has its origin at the bottom left and node rects
                        // at the top left, so y is flipped.
                        Vector3 pos = Input.mousePosition;
                        pos.y = Screen.height - pos.y;
                        // Hit testing runs from 40 down to 21 and stops at the first visible card
                        // that contains the point, so where rects overlap the higher id wins.
                        for (int i = 40; i >= 21; i--)
                        {
                            uinode node = mNode.FindById(i);
                            if (!node.mVisible)
                            {
                                continue;
                            }

                            if (node.mCurRect.Contains(new Vector2(pos.x, pos.y)))
                            {
                                // Picking a new card puts the old one back at its saved rect,
                                // remembers the new one's rect, then raises it by 20 scaled units.
                                // Pressing the same card again changes nothing.
                                if (mCurSelectCardIndex != i)
                                {
                                    if (mCurSelectCardIndex >= 21 && mCurSelectCardIndex <= 40)
                                    {
                                        uinode previous = mNode.FindById(mCurSelectCardIndex);
                                        previous.mCurRect = this.mCurSelectCardOriPos;
                                    }

                                    mCurSelectCardIndex = i;

                                    mCurSelectCardOriPos = node.mCurRect;

                                    node.mCurRect.y -= 20 * gDefine.CalcUIScale();
                                }
                                break;
                            }
                        }
                    }

                    // An upward swipe with a card picked starts the flight; the > 0 test filters
                    // out the -1 of no pick.
                    if (mCurSelectCardIndex > 0 && mshoushi.GetLastShouShi() == CShoushi.eShouShi.eShouShi_Up)
                    {
                        mCurStep = eStep.FlyToCenter;

                        //飞到中心位置
                        uinode card = mNode.FindById(mCurSelectCardIndex);
                        uinode middle = mNode.FindById(2);


                        // The card is placed at the center rect at once, and the move effect gets
                        // the offset back to where it started. For example, a card at x 300 with
                        // the center at x 500 gives rectX -200.
                        float rectX = card.mCurRect.x - middle.mCurRect.x;
                        float rectY = card.mCurRect.y - middle.mCurRect.y;

                        card.mCurRect = middle.mCurRect;

                        gDefine.gUIManager.mUIAction.AddEffectMove(card, 0.5f, rectX, rectY);

                        // Waits just under the 0.5-second flight before FlyToCenter runs.
                        mWaitTime = 0.5f - 0.01f;
                    }

                }
                else if (mCurStep == eStep.FlyToCenter)
                {
                    //移除选中的卡牌
                    uinode node = mNode.FindById(1);
                    // Node 1 gets image 128 and redraws while the effect plays; FlyTotop and
                    // flyToTopEnd set it back to -1.
                    node.mComImageId = 128;
                    node.UpdateState();

                    mWaitTime = 0.5f;
                    mCurStep = eStep.SE0;

                    // The picked face-down card returns to its original rect and is hidden, so the
                    // hit test skips it from now on; Clear shows it again.
                    uinode currentNode = mNode.FindById(mCurSelectCardIndex);

                    currentNode.mCurRect = this.mCurSelectCardOriPos;
                    currentNode.mVisible = false;
                    mCurSelectCardIndex = -1;

                    //显示特效
                    uinode playse = mNode.FindById(2);

                    // The center face is blanked: children 2 to 5 lose their image and text, so
                    // only the effect shows until SE0 fills them.
                    playse.mVisible = true;

                    playse.child.mIsDrySon = false;
                    uinode se = playse.child.FindById(2, true);
                    se.mComImageId = -1;
                    se.mText = string.Empty;
                    se.mVisible = true;

                    se = playse.child.FindById(3, true);
                    se.mComImageId = -1;
                    se.mText = string.Empty;
                    se.mVisible = true;

                    se = playse.child.FindById(4, true);
                    se.mComImageId = -1;
                    se.mText = string.Empty;
                    se.mVisible = true;

                    se = playse.child.FindById(5, true);
                    se.mComImageId = -1;
                    se.mText = string.Empty;
                    se.mVisible = true;

                    Rect tmpRect = new Rect();

                    // The face background is the level-0 card image for pinzhi 1, fetched together
                    // with its texture rect.
                    playse.child.mComImageId = gDefine.GetCardLvL0ByPinZhi(1);
                    playse.child.mCurTex = gDefine.gCImage.GetTex(playse.child.mComImageId, ref tmpRect);
                    playse.child.mImageRect = tmpRect;

                    // se is child 5 here. It gets the gCardBrowSE effect texture and a new
                    // animation started with Begin(false).
                    se.mFrameImageId = gDefine.gCardBrowSE;
                    se.mFrameTex = gDefine.gCImage.GetTex(se.mFrameImageId, ref tmpRect);
                    se.mFrameTexRect = tmpRect;
                    se.mFrameAnim = gDefine.gAnim.CreateAnim(gDefine.gCardBrowSE, true);
                    se.mFrameAnim.Begin(false);
                    

                    playse.child.mIsDrySon = true;

                }
                else if (mCurStep == eStep.SE0)
                {
                    // After the effect, the center face gets the real card data.
                    uinode playse = mNode.FindById(2);

                    ReInitCard(playse.child);

                    // With more cards queued and a top slot still free, the revealed card flies to
                    // it. The last card, or one that finds slots 11 to 13 all taken, ends without
                    // flying.
                    if (this.mCardDict.Count > 1 && !mNode.FindById(13).mVisible)
                    {
                        mWaitTime = 1.2f;
                        mCurStep = eStep.FlyTotop;
                    }
                    else
                    {
                        mWaitTime = 1.2f;
                        mCurStep = eStep.End;
                    }
                }
                else if (mCurStep == eStep.FlyTotop)
                {
                    // The center node's rect is saved so that flyToTopEnd can restore it. The node
                    // then jumps to the chosen slot, and the move effect animates it from the
                    // center.
                    uinode tmpnode = mNode.FindById(1);
                    tmpnode.mComImageId = -1;
                    tmpnode.UpdateState();

                    mWaitTime = 0.6f;
                    mCurStep = eStep.flyToTopEnd;
                    uinode playse = mNode.FindById(2);
                    mMidNodePos = playse.mCurRect;
                    uinode gridnode = null;

                    // First hidden slot in order 11, 12, 13; SE0 comes here only while slot 13,
                    // the last to fill, is free. This lookup must give the same slot as the one in
                    // flyToTopEnd.
                    uinode tmpNode = mNode.FindById(11);
                    if (!tmpNode.mVisible)
                    {
                        gridnode = tmpNode;
                    }

                    if (gridnode == null)
                    {
                        tmpNode = mNode.FindById(12);
                        if (!tmpNode.mVisible)
                        {
                            gridnode = tmpNode;
                        }
                    }
                    if (gridnode == null)
                    {
                        tmpNode = mNode.FindById(13);
                        if (!tmpNode.mVisible)
                        {
                            gridnode = tmpNode;
                        }
                    }

                    // The offset is center minus slot, which is the start relative to the
                    // destination, as in the flight to the center.
                    float rectX = playse.mCurRect.x - gridnode.mCurRect.x;
                    float rectY = playse.mCurRect.y - gridnode.mCurRect.y;

                    playse.mCurRect = gridnode.mCurRect;

                    gDefine.gUIManager.mUIAction.AddEffectMove(playse, 0.5f, rectX, rectY);

                }
                else if (mCurStep == eStep.flyToTopEnd)
                {
                    //动画完毕
                    uinode tmpnode = mNode.FindById(1);
                    tmpnode.mComImageId = -1;
                    tmpnode.UpdateState();

                    // The center node returns to its saved rect and is hidden. The slot's face is
                    // filled by ReInitCard rather than receiving the moved node.
                    uinode playse = mNode.FindById(2);
                    playse.mCurRect = mMidNodePos;
                    playse.ReClcPos(gDefine.CalcUIScale(), true, true);
                    playse.mVisible = false;


                    uinode gridnode = null;

                    // Same first-hidden-slot search as in FlyTotop. The slot is still hidden at
                    // this point, so both searches find the same one.
                    uinode tmpNode = mNode.FindById(11);
                    if (!tmpNode.mVisible)
                    {
                        gridnode = tmpNode;
                    }

                    if (gridnode == null)
                    {
                        tmpNode = mNode.FindById(12);
                        if (!tmpNode.mVisible)
                        {
                            gridnode = tmpNode;
                        }
                    }
                    if (gridnode == null)
                    {
                        tmpNode = mNode.FindById(13);
                        if (!tmpNode.mVisible)
                        {
                            gridnode = tmpNode;
                        }
                    }

                    // The slot's face gets the card, and showing the slot marks it as taken for
                    // later searches.
                    ReInitCard(gridnode.child);

                    gridnode.mVisible = true;

                    mCurStep = eStep.End;
                }
                else if (mCurStep == eStep.End)
                {
                    // Drops the revealed card. The next card restarts at Begin with the remaining
                    // face-down cards; an empty queue hides the screen, releasing the button lock,
                    // and opens the card map.
                    mCardDict.RemoveAt(0);

                    if (mCardDict.Count > 0)
                    {
                        mCurStep = eStep.Begin;
                    }
                    else
                    {
                        Show(false);
                        gDefine.gCardmapUI.Show();
                    }
                }
            }
        }
    }

}
