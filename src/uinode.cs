/*
 * Holds a tree of immediate-mode GUI elements that lay themselves out, draw themselves each frame
 * and read and write themselves as nested XML. Nodes are linked first-child/next-sibling, and most
 * operations recurse over brother and child, so a call on the first child of a list covers that
 * whole list and everything below it. ReClcPos turns each node's parent-relative mRect into the
 * mCurRect used for drawing and hit tests, and SetState picks textures from image ids through
 * gDefine.gCImage. OnGUI runs per-frame effects, draws texture, icon, frame and text, then
 * children and later siblings, and fires button handlers. Load builds a subtree from XML, laying
 * it out as it goes, and Save writes the same attributes back.
 */
using UnityEngine;
using System.Globalization;

/// <summary>
/// Siblings form a doubly linked list through brother and perBrother; parent.child points at the
/// first one, whose perBrother is null, and each node added by AddChild gets parent set.
/// </summary>
public class uinode
{
    /// <summary>
    /// With common=true, SetState shows the select image instead of the normal one when this is set
    /// and mSelectImageId is positive.
    /// </summary>
    public bool mIsSelect;
    public uinode brother;
    public uinode child;
    public uinode perBrother;
    /// <summary>
    /// Handler for a press, given mId and this node; a node without one neither reacts in OnClick
    /// nor gets a GUI.Button in OnGUI, even with mIsButton set.
    /// </summary>
    public CallBack mCallBack;
    /// <summary>
    /// One-shot action run right after mCallBack; it is cleared before being called so it fires
    /// once, and while it is pending the button ignores the lock level in OnGUI.
    /// </summary>
    public CallBackTmp mCallBackTmp;
    /// <summary>
    /// Body texture chosen by SetState; null means OnGUI draws no body image.
    /// </summary>
    public Texture mCurTex;
    public Texture mIconTex;
    public Texture mFrameTex;
    public bool mIsButton;
    public bool mIsScroll;
    /// <summary>
    /// The lock flags reset that scroll axis to 0 every frame in OnGUI.
    /// </summary>
    public bool mIsScrollLockX;
    public bool mIsScrollLockY;
    public bool mIsRotting;
    public float mRotV;
    /// <summary>
    /// Angle accumulated from mRotV times frame time while the node is drawn rotating.
    /// </summary>
    public float mSumRot;
    public bool mIsPassword;
    public bool mIsAnim;
    /// <summary>
    /// Created on the first draw with mIsAnim set, from mComImageId; mFrameAnim is created the same
    /// way from mFrameImageId.
    /// </summary>
    public CAnim mAnim;
    public CAnim mFrameAnim;
    /// <summary>
    /// Stretch modes that keep the outer 40% slices of the image at a fixed size and stretch only
    /// the middle 20%; 9-piece does this in both axes, 3-piece only across.
    /// </summary>
    public bool mIs9Piece;
    public bool mIs3Piece;
    /// <summary>
    /// Makes ReClcPos enlarge the button's hit rectangle around its centre; the drawn image keeps
    /// mCurRect.
    /// </summary>
    public bool mIsBigButton;
    public bool mIsInput;
    /// <summary>
    /// Set by AddChild, and by Load before a child loads; ReClcPos positions this node from
    /// parent's mCurRect.
    /// </summary>
    public uinode parent;
    /// <summary>
    /// When set, OnGUI draws with alpha mColorA; mColorA is read nowhere else.
    /// </summary>
    public bool mNeedChangeTexColor;
    public int mParamValue;
    /// <summary>
    /// When set, FindById returns null for this node and its subtree, though later siblings are
    /// still searched first.
    /// </summary>
    public bool mIsDrySon;
    /// <summary>
    /// The button accepts presses only when this is at least the buttonLVL passed to OnGUI, apart
    /// from a pending one-shot action.
    /// </summary>
    public int mButtonLockLVL;
    /// <summary>
    /// Press-feedback timer: a press on a button with a select image sets it to 1.4 and OnGUI
    /// counts it down, firing mCallBack once it drops below 1, so the pressed image shows for about
    /// 0.4 s. While it is 1 or more SetState keeps the current texture.
    /// </summary>
    public float mButtonFlashT;
    public bool mIsActionX;
    public bool mIsActionY;
    /// <summary>
    /// Current wobble offset in pixels, moved by UpdateAction and added to the drawn x (mIsActionX)
    /// or y (mIsActionY).
    /// </summary>
    public float mActionOff;
    /// <summary>
    /// When set, the drawn rect is moved by a random offset in each axis every frame.
    /// </summary>
    public bool mIsZhenDong;
    /// <summary>
    /// Show/hide state set by BeginShowAct: OnGUI moves mCurRect.y from mShowBeginY to mShowEndY
    /// while mShowT runs up to mShowLastT.
    /// </summary>
    public bool mIsShowBegin;
    public float mShowBeginY;
    public float mShowEndY;
    public float mShowT;
    public bool mShowIsOpen;
    /// <summary>
    /// Called in OnGUI only when a hide (isOpen false) completes, then cleared.
    /// </summary>
    public CallBackTmp mShowEndCallBack;
    /// <summary>
    /// Makes OnGUI pulse the alpha between 0 and 1 with a 2-second period, timed by mFlashT.
    /// </summary>
    public bool mIsFlash;
    public float mFlashT;
    public bool mIsRichText;
    public bool mIsFlipX;
    /// <summary>
    /// Partial-fill modes that draw only mCurPercWidth of the image: PercX keeps the left part,
    /// PercY the bottom part.
    /// </summary>
    public bool mIsPercX;
    public bool mIsPercY;
    /// <summary>
    /// Adds a zoom effect through the UI action system when a button with a select image is
    /// pressed.
    /// </summary>
    public bool mIsButtonBreath;
    /// <summary>
    /// Lookup key for FindById and the first argument given to mCallBack; -1 until loaded.
    /// </summary>
    public int mId = -1;
    /// <summary>
    /// Layout rectangle relative to the parent, before scaling; the only geometry Save writes.
    /// </summary>
    public Rect mRect = new Rect();
    /// <summary>
    /// Texture coordinates into mCurTex, filled by the image lookup or by the current animation
    /// frame.
    /// </summary>
    public Rect mImageRect = new Rect();
    /// <summary>
    /// Scaled rectangle computed by ReClcPos: absolute coordinates, or coordinates inside the
    /// scroll content when the parent scrolls.
    /// </summary>
    public Rect mCurRect = new Rect();
    /// <summary>
    /// Hit area of the GUI.Button, copied from mCurRect in ReClcPos and enlarged for big buttons.
    /// </summary>
    public Rect mBtRect = new Rect();
    public Rect mIconTexRect = new Rect();
    public Rect mFrameTexRect = new Rect();
    /// <summary>
    /// Image ids; only positive values are looked up, so -1 or 0 means no image.
    /// </summary>
    public int mComImageId = -1;
    public int mSelectImageId = -1;
    public int mIconImageId = -1;
    public int mFrameImageId = -1;
    /// <summary>
    /// Content area passed to GUI.BeginScrollView; children are laid out in its coordinates.
    /// </summary>
    public Rect mScrollViewRect = new Rect();
    public Vector2 mScrollPos = new Vector2();
    public string mText = "";
    /// <summary>
    /// Base font size; ReClcPos stores mFontSize times the accumulated scale, truncated, in
    /// mCurFontSize and the style.
    /// </summary>
    public int mFontSize = 14;
    public int mCurFontSize = 14;
    /// <summary>
    /// Per-node style; ReClcPos sets its font, alignment and colour and strips its backgrounds.
    /// </summary>
    public GUIStyle mStyle = new GUIStyle();
    public float mColorR = 1;
    public float mColorG = 1;
    public float mColorB = 1;
    public float mColorA = 1;
    /// <summary>
    /// A hidden node skips itself and its children in OnGUI, but later siblings are still drawn.
    /// </summary>
    public bool mVisible = true;
    /// <summary>
    /// Multiplies the scale handed down from the parent; it affects this node and its subtree, not
    /// its siblings.
    /// </summary>
    public float mScale = 1;
    /// <summary>
    /// Cast to TextAnchor for text alignment; 4 is MiddleCenter.
    /// </summary>
    public int mAnchor = 4;
    /// <summary>
    /// Wobble speed in pixels per second; UpdateAction flips its sign at each end of the range.
    /// </summary>
    public float mActionV = 50;
    /// <summary>
    /// Full wobble range; the offset stays within plus or minus half of it, 14 px by default.
    /// </summary>
    public float mActionSize = 28;
    /// <summary>
    /// Length of the show/hide animation in seconds.
    /// </summary>
    public float mShowLastT = 0.6f;
    /// <summary>
    /// Starting scale used to relay out children while the show animation runs.
    /// </summary>
    public float mShowScale = 1;
    /// <summary>
    /// Only read by Load and written by Save here.
    /// </summary>
    public int mStrId = -1;
    /// <summary>
    /// Fraction from 0 to 1 of the image drawn by the PercX and PercY modes.
    /// </summary>
    public float mCurPercWidth = 1;
    /// <summary>
    /// Draws a four-way 1-pixel outline behind plain text that isn't black.
    /// </summary>
    public bool mIsNeedTextBlackFrame = true;
    public uinode()
    {
    }
    /// <summary>
    /// Starts a slide-and-fade: opening fades in while rising 80 px into the current y; closing
    /// fades out while dropping 80 px, then hides. Both set mVisible, so the node is drawn during
    /// the animation even if it was hidden. OnGUI drives the rest.
    /// </summary>
    public void BeginShowAct(float scale, bool isOpen, CallBackTmp callback)
    {
        mIsShowBegin = true;
        mShowIsOpen = isOpen;
        mShowEndCallBack = callback;
        mVisible = true;
        if (mShowIsOpen)
        {
            mShowBeginY = mCurRect.y + 80;
            mShowEndY = mCurRect.y;
        }
        else
        {
            mShowBeginY = mCurRect.y;
            mShowEndY = mCurRect.y + 80;
        }
        mShowT = 0;
        mShowScale = scale;
    }

    /// <summary>
    /// Same as BeginShowAct, but begin and end y are equal, so only the fade runs.
    /// </summary>
    public void BeginShowNoMoveAct(float scale, bool isOpen, CallBackTmp callback)
    {
        mIsShowBegin = true;
        mShowIsOpen = isOpen;
        mShowEndCallBack = callback;
        mVisible = true;
        if (mShowIsOpen)
        {
            mShowBeginY = mCurRect.y;
            mShowEndY = mCurRect.y;
        }
        else
        {
            mShowBeginY = mCurRect.y;
            mShowEndY = mCurRect.y;
        }
        mShowT = 0;
        mShowScale = scale;
    }

    /// <summary>
    /// Hit-tests a click in the same coordinates as mCurRect and returns true once a button with a
    /// handler takes it. Later siblings are tested first and children before this node, the reverse
    /// of drawing order, so whatever is drawn on top wins. onlyChild limits the search to this node
    /// and its subtree.
    /// </summary>
    public bool OnClick(float x, float y, bool onlyChild = false)
    {
        if (brother != null && !onlyChild)
        {
            if (brother.OnClick(x, y, false))
                return true;
        }
        if (mCurRect.Contains(new Vector2(x, y)))
        {
            // Children are only tested when the point lies inside this node.
            if (child != null)
            {
                float ix = x;
                float iy = y;
                // Children of a scroll node are laid out in content coordinates, so the click is
                // moved into them: a node at x 100 scrolled by 30, clicked at x 150, gives 150 -
                // 100 + 30 = 80.
                if (mIsScroll)
                {
                    ix -= mCurRect.x;
                    iy -= mCurRect.y;

                    ix += mScrollPos.x;
                    iy += mScrollPos.y;
                }
                if (child.OnClick(ix, iy, false))
                    return true;
            }
            if (mIsButton && (mCallBack != null))
            {
                // With a select image the handler is deferred: the pressed image is shown and
                // OnGUI fires mCallBack after the flash timer runs down.
                if (mSelectImageId > 0)
                {
                    SetState(false);
                    mButtonFlashT = 1.4f;
                }
                else
                {
                    uinode tmp = this;
                    mCallBack(mId, ref tmp);
                    if (mCallBackTmp != null)
                    {
                        var tmpCallBack = mCallBackTmp;
                        mCallBackTmp = null;
                        tmpCallBack();
                    }
                }
                // A button consumes the click even when its handler is deferred; non-button nodes
                // let it fall through to the caller.
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Moves mActionOff back and forth between the two ends at mActionV per second; with 50 and 28
    /// it goes from -14 to 14 and back every 1.12 s. Clamping at each end keeps a long frame from
    /// overshooting.
    /// </summary>
    public void UpdateAction()
    {
        if (mIsActionX || mIsActionY)
        {
            mActionOff += mActionV * Time.deltaTime;
            if (mActionOff > mActionSize/2)
            {
                mActionV = -mActionV;
                mActionOff = mActionSize/2;
            }
            else if (mActionOff < -mActionSize / 2)
            {
                mActionV = -mActionV;
                mActionOff = -mActionSize / 2;
            }
        }
    }
    /// <summary>
    /// Refreshes textures for this node, all later siblings and all descendants.
    /// </summary>
    public void UpdateState()
    {
        SetState();
        if (brother != null)
            brother.UpdateState();
        if (child != null)
            child.UpdateState();
    }
    /// <summary>
    /// Depth-first search: later siblings, then this node, then children. With duplicate ids among
    /// siblings the last in the list wins, since each sibling asks its brother before itself.
    /// Scroll nodes match themselves but hide their children. onlySelf skips the siblings.
    /// </summary>
    public uinode FindById(int id, bool onlySelf = false)
    {
        if (!onlySelf)
            if (brother != null)
            {
                uinode tmp = brother.FindById(id);
                if (tmp != null)
                    return tmp;
            }
        if (mIsDrySon)
            return null;
        if (mId == id)
        {
            uinode tmp = this;
            return tmp;
        }
        if (mIsScroll)
        {
            return null;
        }
        if (child != null)
        {
            uinode tmp = child.FindById(id);
            if (tmp != null)
                return tmp;
        }
        return null;
    }

    /// <summary>
    /// Unlinks this node from its sibling list and parent, joining its neighbours; its own children
    /// stay attached. If this is the first child, parent must be set so parent.child can move to
    /// the next sibling. Example: in A-B-C, removing B sets A.brother to C and C.perBrother to A.
    /// </summary>
    public void DelSelf()
    {
        if (perBrother != null && brother != null)
        {
            brother.perBrother = perBrother;
            perBrother.brother = brother;
        }
        else if (perBrother != null)
        {
            perBrother.brother = null;
        }
        else if (brother != null)
        {
            brother.perBrother = null;
            parent.child = brother;
        }
        else
        {
            parent.child = null;
        }
        parent = null;
        perBrother = null;
        brother = null;
    }
    /// <summary>
    /// Appends n at the end of this node's children. parent is set first because ReClcPos needs it;
    /// the layout starts from a scale of 1, so mScale of this node and its ancestors is not applied
    /// to n until a ReClcPos from higher up.
    /// </summary>
    public void AddChild(uinode n)
    {
        n.parent = this;
        n.ReClcPos();
        if (child == null)
            child = n;
        else
        {
            child.AddBrother(n);
        }
    }

    /// <summary>
    /// Walks to the end of the sibling list and links n there in both directions; parent is not set
    /// here, which AddChild does.
    /// </summary>
    public void AddBrother(uinode n)
    {
        if (brother == null)
        {
            n.perBrother = this;
            brother = n;
        }
        else
        {
            brother.AddBrother(n);
        }
    }

    /// <summary>
    /// Computes mCurRect from mRect and the scale handed down, for later siblings and the subtree
    /// too. Siblings get the incoming scale, children get it times mScale. isRoot keeps mCurRect as
    /// is (used while the show animation moves it), and onlyself skips siblings. Example: parent at
    /// (100, 50), mRect (10, 20, 30, 40) and a combined scale of 2 give (120, 90, 60, 80).
    /// </summary>
    public void ReClcPos(float scale = 1.0f, bool isRoot = false, bool onlyself = false)
    {
        if (brother != null && !onlyself)
            brother.ReClcPos(scale);
        scale *= mScale;
        if (parent != null && !isRoot)
        {
            if (!parent.mIsScroll)
            {
                mCurRect.x = parent.mCurRect.x + mRect.x * scale;
                mCurRect.y = parent.mCurRect.y + mRect.y * scale;
                mCurRect.width = mRect.width * scale;
                mCurRect.height = mRect.height * scale;
            }
            else
            {
                // Inside a scroll parent the rect is relative to the scroll content, so the
                // parent's position is not added; OnClick and OnGUI rely on this.
                mCurRect = mRect;
                mCurRect.x *= scale;
                mCurRect.y *= scale;
                mCurRect.width *= scale;
                mCurRect.height *= scale;
            }
        }
        if (mIsButton)
        {
            mBtRect = mCurRect;
            // Grows the hit area to 1.5 times the width and twice the height, shifted to stay
            // centred: 100 x 40 at (0, 0) becomes (-25, -20, 150, 80).
            if (mIsBigButton)
            {
                mBtRect.x -= mBtRect.width/4.0f;
                mBtRect.y -= mBtRect.height/2.0f;
                mBtRect.width *= 1.5f;
                mBtRect.height *= 2;
            }
        }
        // Truncated: size 14 at scale 0.9 gives 12.
        mCurFontSize = (int)(mFontSize * scale);
        mStyle.fontSize = mCurFontSize;
        mStyle.alignment = (TextAnchor)mAnchor;
        mStyle.wordWrap = true;
        mStyle.fontStyle = FontStyle.Normal;
        // Alpha is left at 1 here; mColorA reaches textures only through mNeedChangeTexColor.
        mStyle.normal.textColor = new Color(mColorR, mColorG, mColorB);
        mStyle.normal.background = null;
        mStyle.hover.background = null;
        mStyle.active.background = null;
        mStyle.focused.background = null;
        if (child != null)
            child.ReClcPos(scale);
    }
    /// <summary>
    /// Picks the body texture: with common=true the select image if selected, otherwise the normal
    /// image; with common=false the select image, used while a press shows. The body is left
    /// unchanged while the flash timer is at least 1 and a texture exists, so the pressed image
    /// stays until the deferred handler runs. Icon and frame textures are refreshed on each call;
    /// each lookup also fills the matching UV rect.
    /// </summary>
    public void SetState(bool common = true)
	{
        if ((mButtonFlashT < 1) || (mCurTex == null))
        {
            if (common && mIsSelect && mSelectImageId > 0)
            {
                mCurTex = gDefine.gCImage.GetTex(mSelectImageId, ref mImageRect);
            }
            else if (common && mComImageId > 0)
            {
                mCurTex = gDefine.gCImage.GetTex(mComImageId, ref mImageRect);
            }
            else if (!common && mSelectImageId > 0)
            {
                mCurTex = gDefine.gCImage.GetTex(mSelectImageId, ref mImageRect);
            }
            else
                mCurTex = null;
        }
        if (mIconImageId > 0)
            mIconTex = gDefine.gCImage.GetTex(mIconImageId, ref mIconTexRect);
        else
            mIconTex = null;
        if (mFrameImageId > 0)
            mFrameTex = gDefine.gCImage.GetTex(mFrameImageId, ref mFrameTexRect);
        else
            mFrameTex = null;
	}
    /// <summary>
    /// Draws this node, its children and then its later siblings for one frame, running effects and
    /// firing button handlers. buttonLVL is passed down unchanged; onlyChild skips siblings. GUI
    /// colours are saved at the start so an effect here does not tint siblings.
    /// </summary>
    public void OnGUI(int buttonLVL = 0, bool onlyChild = false)
    {
        Color stColor = GUI.color;
        Color stConColoro = GUI.contentColor; 
        if (mVisible)
        {
            if (mNeedChangeTexColor)
                GUI.color = new Color(1, 1, 1, mColorA);

            #region falsh act
            // Triangle wave on alpha with a 2-second period: mFlashT 0.5 gives 0.5, 1.5 gives 2 -
            // 1.5 = 0.5, and 1 gives full alpha. It replaces any mColorA tint.
            if (mIsFlash)
            {
                mFlashT += Time.deltaTime;
                mFlashT %= 2.0f;
                float at = 1;
                if (mFlashT <= 1.0f)
                {
                    at = mFlashT;
                }
                else
                {
                    at = 2.0f - mFlashT;
                }
                GUI.color = new Color(1, 1, 1, at);
                GUI.contentColor = new Color(1, 1, 1, at);
            }
            #endregion

            #region show act
            // Once mShowT reaches mShowLastT, y snaps to the end; a finished close hides the node
            // and returns, drawing later siblings only when an end callback was set.
            if (mIsShowBegin)
			{
				mShowT += Time.deltaTime;
                if (mShowT >= mShowLastT)
				{
					mIsShowBegin = false;
					mCurRect.y = mShowEndY;
					if ((!mShowIsOpen) && (mShowEndCallBack != null))
					{
						mShowEndCallBack();
						mShowEndCallBack = null;
						mVisible = false;
						if (brother != null && !onlyChild)
							brother.OnGUI(buttonLVL, false);
						GUI.color = stColor;
                        GUI.contentColor = stConColoro;
                        return;
					}
					GUI.color = stColor;
                    GUI.contentColor = stConColoro;
                    if (!mShowIsOpen)
					{
						mVisible = false;
						return;
					}
				}
				else
				{
					// Before the end, alpha goes linearly from 0 to 1 for an open and from 1 to 0
					// for a close.
					if (mShowIsOpen)
					{
						GUI.color = new Color(1, 1, 1, mShowT / mShowLastT);
                        GUI.contentColor = new Color(1, 1, 1, mShowT / mShowLastT);
                    }
					else
					{
						GUI.color = new Color(1, 1.0f, 1.0f, 1 - mShowT / mShowLastT);
                        GUI.contentColor = new Color(1, 1.0f, 1.0f, 1 - mShowT / mShowLastT);
                        // A fade-out can end here before the timer reaches its length. As at
                        // the end of the timer, the colour is restored and the brother drawn
                        // before returning.
                        if (1.0f - mShowT/mShowLastT < 0.01f)
						{
							mVisible = false;
							if ((!mShowIsOpen) && (mShowEndCallBack != null))
							{
								mShowEndCallBack();
								mShowEndCallBack = null;
							}
							GUI.color = stColor;
							GUI.contentColor = stConColoro;
							if (brother != null && !onlyChild)
								brother.OnGUI(buttonLVL, false);
							return;
						}
					}
					// Linear interpolation of y: an open from 180 to 100 over 0.6 s gives 140 at
					// 0.3 s.
					mCurRect.y = (mShowEndY - mShowBeginY) * mShowT / mShowLastT + mShowBeginY;
				}
				// isRoot keeps the interpolated mCurRect, while children and later siblings are
				// laid out again from it, with mShowScale as the starting scale.
				ReClcPos(mShowScale, true);
            }
            #endregion

            #region draw no button
            // Offsets below go to a copy so they don't build up in mCurRect from frame to frame.
            Rect curRect = mCurRect;

            UpdateAction();
            // X takes priority when both wobble axes are set.
            if (mIsActionX)
            {
                curRect.x += mActionOff;
            }
            else if (mIsActionY)
            {
                curRect.y += mActionOff;
            }

            if (mIsZhenDong)
            {
                // The int overload of Random.Range excludes its upper bound, so shifts run from -5
                // to 4.
                curRect.x += Random.Range(-5, 5);
                curRect.y += Random.Range(-5, 5);
            }

            // The animation's current frame supplies the UV rect; when it ends, the node is hidden
            // and the method returns without drawing children or later siblings this frame.
            if (mIsAnim)
            {
                if (mAnim == null)
                    mAnim = gDefine.mAnim.CreateAnim(mComImageId, true);
                gDefine.mAnim.UpdateAnim(mAnim);
                mImageRect = mAnim.refImageData.frame[mAnim.curFrame].uv;
                if (mAnim.actEnd)
                {
                    mVisible = false;
                    return;
                }
            }
            if (mFrameImageId > 0)
            {
                if (mFrameAnim == null)
                    mFrameAnim = gDefine.mAnim.CreateAnim(mFrameImageId, true);
                gDefine.mAnim.UpdateAnim(mFrameAnim);
                mFrameTexRect = mFrameAnim.refImageData.frame[mFrameAnim.curFrame].uv;
            }
            // Unity objects convert to false when null or destroyed.
            if (mCurTex)
            {
                if (mIs9Piece)
                {
                    Draw9Piece(curRect, mCurTex, mImageRect);
                }
                else if (mIs3Piece)
                {
                    // Receives mCurRect rather than curRect, so wobble and shake do not move
                    // 3-piece images.
                    Draw3Piece(mCurRect, mCurTex, mImageRect);
                }
                else if (mIsRotting)
                {
                    // Rotates about the centre of mCurRect: m1 moves the centre to the origin, m2
                    // rotates about Z, and m3 moves it back; the product applies m1 first. The old
                    // matrix is restored so other nodes are not rotated.
                    mSumRot += mRotV * Time.deltaTime;
                    Matrix4x4 oldGUIMatrix = GUI.matrix;
                    Matrix4x4 m1 = new Matrix4x4();
                    Matrix4x4 m2 = new Matrix4x4();
                    Matrix4x4 m3 = new Matrix4x4();
                    m1.SetTRS(new Vector3(-(mCurRect.x + mCurRect.width / 2.0f), -(mCurRect.y + mCurRect.height / 2.0f), 0), Quaternion.identity, new Vector3(1, 1, 1));
                    Quaternion q = Quaternion.AngleAxis(3.14159f * mSumRot / 180, new Vector3(0, 0, 1));
                    m2.SetTRS(new Vector3(0, 0, 0), q, new Vector3(1, 1, 1));
                    m3.SetTRS(new Vector3(mCurRect.x + mCurRect.width / 2.0f, mCurRect.y + mCurRect.height / 2.0f, 0), Quaternion.identity, new Vector3(1, 1, 1));
                    GUI.matrix = m3*m2*m1;
                    GUI.DrawTextureWithTexCoords(curRect, mCurTex, mImageRect);
                    GUI.matrix = oldGUIMatrix;
                }
                else if (mIsFlipX)
                {
                    // A negative UV width starting at the right edge mirrors the image: x 0.2 and
                    // width 0.3 become x 0.5 and width -0.3.
                    Rect imageRect = mImageRect;
                    imageRect.x = imageRect.x + imageRect.width;
                    imageRect.width = -imageRect.width;
                    GUI.DrawTextureWithTexCoords(curRect, mCurTex, imageRect);
                }
                else if (mIsPercX)
                {
                    // Keeps the left part: width 200 at 0.25 draws 50 px showing the left quarter
                    // of the image.
                    Rect curRect2 = mCurRect;
                    curRect2.width = mCurRect.width * mCurPercWidth;
                    Rect imageRect = mImageRect;
                    imageRect.width = mImageRect.width * mCurPercWidth;
                    GUI.DrawTextureWithTexCoords(curRect2, mCurTex, imageRect);
                }
                else if (mIsPercY)
                {
                    // Keeps the bottom part: height 100 at 0.3 draws 30 px starting 70 px down. UV
                    // y counts from the bottom of the texture in Unity, so scaling the UV height
                    // from imageRect.y keeps the bottom of the image.
                    Rect curRect2 = mCurRect;
                    curRect2.height = mCurRect.height * mCurPercWidth;
                    curRect2.y = mCurRect.y + mCurRect.height - curRect2.height;
                    Rect imageRect = mImageRect;
                    imageRect.height = mImageRect.height * mCurPercWidth;
                    GUI.DrawTextureWithTexCoords(curRect2, mCurTex, imageRect);
                }
                else
                    GUI.DrawTextureWithTexCoords(curRect, mCurTex, mImageRect);
            }
            // Icon and frame are drawn over the body in the same rect and share its wobble and
            // shake.
            if (mIconTex != null)
            {
                if (mIsFlipX)
                {
                    Rect imageRect = mIconTexRect;
                    imageRect.x = imageRect.x + imageRect.width;
                    imageRect.width = -imageRect.width;
                    GUI.DrawTextureWithTexCoords(curRect, mIconTex, imageRect);
                }
                else
                    GUI.DrawTextureWithTexCoords(curRect, mIconTex, mIconTexRect);
            }
            if (mFrameTex != null)
                GUI.DrawTextureWithTexCoords(curRect, mFrameTex, mFrameTexRect);
            if (mText != null && mText.Length > 0)
            {
                // The outline is skipped for input, password, rich and pure black text.
                if (!mIsInput && !mIsPassword && !mIsRichText)
                {
                    if (!(mColorB == 0 && mColorG == 0 && mColorR == 0))
                    {
                        if (mIsNeedTextBlackFrame)
                        {
                            // Draws the text four times in a fixed dark brown, shifted one pixel
                            // diagonally each way, (+1,+1), (-1,-1), (+1,-1) and (-1,+1); the real
                            // text drawn below sits on top. The style colour is restored
                            // afterwards.
                            Rect tmpRect = curRect;
                            tmpRect.x += 1;
                            tmpRect.y += 1;
                            mStyle.normal.textColor = new Color(98.0f / 255, 55.0f / 255, 36.0f / 255);
                            GUI.Label(tmpRect, mText, mStyle);
                            tmpRect.x -= 2;
                            tmpRect.y -= 2;
                            GUI.Label(tmpRect, mText, mStyle);
                            tmpRect.x += 2;
                            GUI.Label(tmpRect, mText, mStyle);
                            tmpRect.x -= 2;
                            tmpRect.y += 2;
                            GUI.Label(tmpRect, mText, mStyle);
                            tmpRect.x += 1;
                            tmpRect.y -= 1;
                            mStyle.normal.textColor = new Color(mColorR, mColorG, mColorB);
                        }
                    }
                }
                // Input fields use mCurRect and write the edited text back to mText every frame;
                // the password field masks with '*'.
                if (mIsInput)
                {
                    mStyle.normal.textColor = new Color(mColorR, mColorG, mColorB);
                    if (mIsPassword)
                    {
                        mText = GUI.PasswordField(mCurRect, mText, "*"[0], mStyle);
                    }
                    else
                    {
                        mText = GUI.TextArea(mCurRect, mText, mStyle);
                    }
                }
                else
                {
                    // Rich text is turned on for this label only, since mStyle is also used for
                    // the outline and the button.
                    mStyle.richText = mIsRichText;
                    GUI.Label(curRect, mText, mStyle);
                    mStyle.richText = false;
                }
            }
            else if (mIsInput)
            {
                // An empty input field is still drawn so text can be typed into it.
                mStyle.normal.textColor = new Color(mColorR, mColorG, mColorB);
                if (mIsPassword)
                {
                    mText = GUI.PasswordField(mCurRect, mText, "*"[0], mStyle);
                }
                else
                {
                    mText = GUI.TextArea(mCurRect, mText, mStyle);
                }
            }
            #endregion

            // The group clips drawing to mCurRect and makes its corner the origin; the view is 50
            // px taller than the node and shows the mScrollViewRect content. Children are drawn
            // inside it, which is why ReClcPos gives them content coordinates.
            if (mIsScroll)
            {
                GUI.BeginGroup(mCurRect);
                Rect oldRect = mCurRect;
                // Locking an axis zeroes its scroll position each frame.
                if (mIsScrollLockX)
                {
                    mScrollPos.x = 0;
                    oldRect.height += 50;
                }
                if (mIsScrollLockY)
                {
                    mScrollPos.y = 0;
                    oldRect.width += 50;
                }
                mScrollPos = GUI.BeginScrollView(new Rect(0, 0, mCurRect.width, mCurRect.height + 50), mScrollPos, mScrollViewRect, false, false);
            }
            // Draws the whole child list, since the first child goes on to its siblings.
            if (child != null)
                child.OnGUI(buttonLVL);
            if (mIsScroll)
            {
                // Closed in the reverse order of opening.
                GUI.EndScrollView();
                GUI.EndGroup();
            }

            #region update button act
            // Counts down a deferred press: from 1.4 the handler fires about 0.4 s later. The
            // timer is zeroed and the normal image restored before mCallBack runs.
            if (mButtonFlashT > 1.0f)
            {
                if (mCallBack != null)
                {
                    mButtonFlashT -= Time.deltaTime;
                    if (mButtonFlashT < 1.0f)
                    {
                        mButtonFlashT = 0;
                        SetState();
                        uinode tmp = this;
                        mCallBack(mId, ref tmp);
                        if (mCallBackTmp != null)
                        {
                            var tmpCallBack = mCallBackTmp;
                            mCallBackTmp = null;
                            tmpCallBack();
                        }
                    }
                }
            }
            #endregion

            #region draw button
            if (mIsButton)
            {
                // Presses are accepted when the node's lock level reaches the level passed in, or
                // while a one-shot action waits. The GUI.Button has no label and a style with no
                // backgrounds, so it only supplies the click over mBtRect.
                if ((mButtonLockLVL >= buttonLVL) || (mCallBackTmp != null))
                {
                    if (mCallBack != null)
                    {
                        if (GUI.Button(mBtRect, "", mStyle))
                        {
                            // Same split as in OnClick: with a select image the handler is
                            // deferred through mButtonFlashT; otherwise it runs at once.
                            if (mSelectImageId > 0)
                            {
                                SetState(false);
                                mButtonFlashT = 1.4f;
                                if (mIsButtonBreath)
                                {
                                    mButtonFlashT = 1.4f;
                                    gDefine.gUIManager.mUIAction.AddEffectZoom(this, 0.2f, 1.2f, null);
                                }
                            }
                            else
                            {
                                uinode tmp = this;
                                mCallBack(mId, ref tmp);
                                if (mCallBackTmp != null)
                                {
                                    var tmpCallBack = mCallBackTmp;
                                    mCallBackTmp = null;
                                    tmpCallBack();
                                }
                            }
                        }
                    }
                }
            }
            #endregion
        }
        // Restored only when one of these effects could have changed the colours.
        if (mIsShowBegin || mIsFlash || mNeedChangeTexColor)
        {
            GUI.color = stColor;
            GUI.contentColor = stConColoro;
        }
        // Later siblings are drawn after this node and its subtree, so they appear on top.
        if (brother != null && !onlyChild)
            brother.OnGUI(buttonLVL, false);
    }
    /// <summary>
    /// Cuts the image across into 40%, 20% and 40% slices and stretches only the middle. The caps
    /// are 40% of the source width in pixels, or 40% of the target width when the source is wider.
    /// Example: a UV width of 0.5 on a 256 px texture gives 128 and caps of 51, so a 300 px target
    /// draws 51, 198 and 51. Slices come from the fields mCurTex and mImageRect; tex and imageRect
    /// only size the caps, and the mCurRect parameter hides the field of that name.
    /// </summary>
    public void Draw3Piece(Rect mCurRect, Texture tex, Rect imageRect)
    {
        int imageW = (int)(tex.width * imageRect.width);
        int imageH = (int)(tex.height * imageRect.height);

        int p1 = (int)(imageW * 0.4);
        if (imageW > mCurRect.width)
        {
            p1 = (int)(mCurRect.width * 0.4f);
        }

        GUI.DrawTextureWithTexCoords(new Rect(mCurRect.x, mCurRect.y, p1, mCurRect.height), mCurTex, new Rect(mImageRect.x, mImageRect.y, mImageRect.width * 0.4f, mImageRect.height));
        GUI.DrawTextureWithTexCoords(new Rect(mCurRect.x + p1, mCurRect.y, mCurRect.width - 2 * p1, mCurRect.height), mCurTex, new Rect(mImageRect.x + mImageRect.width * 0.4f, mImageRect.y, mImageRect.width * 0.2f, mImageRect.height));
        GUI.DrawTextureWithTexCoords(new Rect(mCurRect.x + mCurRect.width - p1, mCurRect.y, p1, mCurRect.height), mCurTex, new Rect(mImageRect.x + mImageRect.width * 0.6f, mImageRect.y, mImageRect.width * 0.4f, mImageRect.height));
    }
    /// <summary>
    /// Nine-slice version of Draw3Piece: corners keep p1 by p2 pixels, edges stretch in one
    /// direction and the centre in both. The first row drawn is the bottom of the rect and reads
    /// from imageRect.y, because UV y counts from the bottom of the texture; the last row is the
    /// top and reads from y plus 0.6 of the height. Example: a 100 x 60 source in a 300 x 40 rect
    /// gives p1 40 and p2 16.
    /// </summary>
    public void Draw9Piece(Rect mCurRect, Texture tex, Rect imageRect)
    {
        int imageW = (int)(tex.width * imageRect.width);
        int imageH = (int)(tex.height * imageRect.height);

        int p1 = (int)(imageW * 0.4f);
        int p2 = (int)(imageH * 0.4f);

        if (imageW > mCurRect.width)
        {
            p1 = (int)(mCurRect.width * 0.4f);
        }
        if (imageH > mCurRect.height)
        {
            p2 = (int)(mCurRect.height * 0.4f);
        }

        GUI.DrawTextureWithTexCoords(new Rect(mCurRect.x, mCurRect.y + mCurRect.height - p2, p1, p2), mCurTex, new Rect(mImageRect.x, mImageRect.y, mImageRect.width * 0.4f, mImageRect.height * 0.4f));
        GUI.DrawTextureWithTexCoords(new Rect(mCurRect.x + p1, mCurRect.y + mCurRect.height - p2, mCurRect.width - 2 * p1, p2), mCurTex, new Rect(mImageRect.x + mImageRect.width * 0.4f, mImageRect.y, mImageRect.width * 0.2f, mImageRect.height * 0.4f));
        GUI.DrawTextureWithTexCoords(new Rect(mCurRect.x + mCurRect.width - p1, mCurRect.y + mCurRect.height - p2, p1, p2), mCurTex, new Rect(mImageRect.x + mImageRect.width * 0.6f, mImageRect.y, mImageRect.width * 0.4f, mImageRect.height * 0.4f));

        GUI.DrawTextureWithTexCoords(new Rect(mCurRect.x, mCurRect.y + p2, p1, mCurRect.height - 2 * p2), mCurTex, new Rect(mImageRect.x, mImageRect.y + mImageRect.height * 0.4f, mImageRect.width * 0.4f, mImageRect.height * 0.2f));
        GUI.DrawTextureWithTexCoords(new Rect(mCurRect.x + p1, mCurRect.y + p2, mCurRect.width - 2 * p1, mCurRect.height - 2 * p2), mCurTex, new Rect(mImageRect.x + mImageRect.width * 0.4f, mImageRect.y + mImageRect.height * 0.4f, mImageRect.width * 0.2f, mImageRect.height * 0.2f));
        GUI.DrawTextureWithTexCoords(new Rect(mCurRect.x + mCurRect.width - p1, mCurRect.y + p2, p1, mCurRect.height - 2 * p2), mCurTex, new Rect(mImageRect.x + mImageRect.width * 0.6f, mImageRect.y + mImageRect.height * 0.4f, mImageRect.width * 0.4f, mImageRect.height * 0.2f));

        GUI.DrawTextureWithTexCoords(new Rect(mCurRect.x, mCurRect.y, p1, p2), mCurTex, new Rect(mImageRect.x, mImageRect.y + mImageRect.height * 0.6f, mImageRect.width * 0.4f, mImageRect.height * 0.4f));
        GUI.DrawTextureWithTexCoords(new Rect(mCurRect.x + p1, mCurRect.y, mCurRect.width - 2 * p1, p2), mCurTex, new Rect(mImageRect.x + mImageRect.width * 0.4f, mImageRect.y + mImageRect.height * 0.6f, mImageRect.width * 0.2f, mImageRect.height * 0.4f));
        GUI.DrawTextureWithTexCoords(new Rect(mCurRect.x + mCurRect.width - p1, mCurRect.y, p1, p2), mCurTex, new Rect(mImageRect.x + mImageRect.width * 0.6f, mImageRect.y + mImageRect.height * 0.6f, mImageRect.width * 0.4f, mImageRect.height * 0.4f));
    }
    /// <summary>
    /// Reads one node element and its subtree. Id, x, y, w, h, comTexId, selTexId, isButton and
    /// isScroll must be present, since parsing the empty string returned for a missing attribute
    /// throws. Absent flags reset to false; absent font size, colours, anchor and strId keep their
    /// current values. Coordinates use the invariant culture, integers the current one. For
    /// children, parent is set before Load, so the layout here is relative to it.
    /// </summary>
    public void Load(ref System.Xml.XmlElement e)
    {
        mId = int.Parse(e.GetAttribute("Id"));
        mRect.x = float.Parse(e.GetAttribute("x"), CultureInfo.InvariantCulture);
        mRect.y = float.Parse(e.GetAttribute("y"), CultureInfo.InvariantCulture);
        mRect.width = float.Parse(e.GetAttribute("w"), CultureInfo.InvariantCulture);
        mRect.height = float.Parse(e.GetAttribute("h"), CultureInfo.InvariantCulture);
        mComImageId = int.Parse(e.GetAttribute("comTexId"));
        mSelectImageId = int.Parse(e.GetAttribute("selTexId"));
        mIsButton = bool.Parse(e.GetAttribute("isButton"));
        mIsScroll = bool.Parse(e.GetAttribute("isScroll"));
        mIs9Piece = false;
        if (e.HasAttribute("is9Piece"))
        {
            mIs9Piece = bool.Parse(e.GetAttribute("is9Piece"));
        }
        mIs3Piece = false;
        if (e.HasAttribute("is3Piece"))
        {
            mIs3Piece = bool.Parse(e.GetAttribute("is3Piece"));
        }
        mIsBigButton = false;
        if (e.HasAttribute("isBigButton"))
        {
            mIsBigButton = bool.Parse(e.GetAttribute("isBigButton"));
        }

        // Missing text gives an empty string.
        mText = e.GetAttribute("text");
        
        if (e.HasAttribute("fontSize"))
        {
            mFontSize = int.Parse(e.GetAttribute("fontSize"));
        }
        if (e.HasAttribute("fontR"))
        { 
            mColorR = float.Parse(e.GetAttribute("fontR"), CultureInfo.InvariantCulture);
        }
        if (e.HasAttribute("fontG"))
        {
            mColorG = float.Parse(e.GetAttribute("fontG"), CultureInfo.InvariantCulture);
        }
        if (e.HasAttribute("fontB"))
        {
            mColorB = float.Parse(e.GetAttribute("fontB"), CultureInfo.InvariantCulture);
        }
        if (e.HasAttribute("Anchor"))
        {
            mAnchor = int.Parse(e.GetAttribute("Anchor"));
        }

        if (e.HasAttribute("strId"))
        {
            mStrId = int.Parse(e.GetAttribute("strId"));
        }

        mStyle.fontSize = mCurFontSize;
        mStyle.alignment = TextAnchor.UpperLeft;
        mStyle.wordWrap = true;
        mStyle.fontStyle = FontStyle.Normal;
        mStyle.normal.background = null;

        // Layout and textures are resolved before the children load, since their positions build
        // on this node's mCurRect.
        ReClcPos();
        SetState();

        // Each child XML node must be an element, or the cast throws; every child is appended in
        // document order through AddChild, which lays it out again.
        System.Xml.XmlNodeList nodeList = e.ChildNodes;
        foreach (System.Xml.XmlNode node in nodeList)
        {
            System.Xml.XmlElement childEle = (System.Xml.XmlElement)node;
            uinode tmpNode = new uinode();
            tmpNode.parent = this;
            tmpNode.Load(ref childEle);
            AddChild(tmpNode);
        }
    }

    public void SaveCtlName()
    {
    }
    /// <summary>
    /// Writes this node as a node element under e, then its later siblings under the same e, then
    /// its children under the new element, so the XML nests as the tree does. It writes exactly the
    /// attributes Load reads; other fields such as mScale and the colour alpha are not saved.
    /// Booleans become True or False, which bool.Parse accepts back.
    /// </summary>
    public void Save(ref System.Xml.XmlElement e, ref System.Xml.XmlDocument doc)
	{
        System.Xml.XmlElement newNode = doc.CreateElement("node");
        newNode.SetAttribute("Id", mId.ToString());
        newNode.SetAttribute("x", mRect.x.ToString(CultureInfo.InvariantCulture));
        newNode.SetAttribute("y", mRect.y.ToString(CultureInfo.InvariantCulture));
        newNode.SetAttribute("w", mRect.width.ToString(CultureInfo.InvariantCulture));
        newNode.SetAttribute("h", mRect.height.ToString(CultureInfo.InvariantCulture));
        newNode.SetAttribute("comTexId", mComImageId.ToString());
        newNode.SetAttribute("selTexId", mSelectImageId.ToString());
        newNode.SetAttribute("isButton", mIsButton.ToString());
        newNode.SetAttribute("isScroll", mIsScroll.ToString());
        newNode.SetAttribute("is9Piece", mIs9Piece.ToString());
        newNode.SetAttribute("is3Piece", mIs3Piece.ToString());
        newNode.SetAttribute("isBigButton", mIsBigButton.ToString());
        newNode.SetAttribute("text", mText);
        newNode.SetAttribute("fontSize", mFontSize.ToString());
        newNode.SetAttribute("fontR", mColorR.ToString(CultureInfo.InvariantCulture));
        newNode.SetAttribute("fontG", mColorG.ToString(CultureInfo.InvariantCulture));
        newNode.SetAttribute("fontB", mColorB.ToString(CultureInfo.InvariantCulture));
        newNode.SetAttribute("Anchor", mAnchor.ToString());
        SaveCtlName();
        newNode.SetAttribute("strId", mStrId.ToString());
        e.AppendChild(newNode);
        if (brother != null)
            brother.Save(ref e, ref doc);
        if (child != null)
            child.Save(ref newNode, ref doc);
    }
    /// <summary>
    /// Editor hit test returning the node under pos; it checks children first, then later siblings,
    /// then this node, so a match inside a child's subtree wins. Edges count as inside. Unlike
    /// OnClick, it ignores visibility, button flags and scroll offsets, and it uses only the x and
    /// y of pos.
    /// </summary>
    public uinode Edit_Select(Vector3 pos)
    {
        if (child != null)
        {
            uinode tmp = child.Edit_Select(pos);
            if (tmp != null)
                return tmp;
        }
        if (brother != null)
        {
            uinode tmp = brother.Edit_Select(pos);
            if (tmp != null)
                return tmp;
        }
        if (pos.x >= mCurRect.x && pos.y >= mCurRect.y && 
            pos.x <= mCurRect.x + mCurRect.width && pos.y <= mCurRect.y + mCurRect.height)
        {
            return this;
        }
        return null;
    }
}
