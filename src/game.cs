/*
 * Runs one stage of a grid-uncovering game and draws its visuals. Begin loads the stage, builds
 * the background, picture, frame, mask tiles and area corners, then pauses play and starts a
 * countdown. Update steps that countdown and unpauses; after that it drives the command, sprite,
 * effects, NPCs and bullets each frame and checks for a win. A mask tile counts as covered while
 * its renderer is enabled. ReCalcBodyEX hides tiles that gDefine.gArea's mask array marks -1, then
 * redraws border lines and shows progress. Line objects come from gDefine.mObjManager's pool under
 * the red texture's hash and go back there when cleared.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class game
{
    /// <summary>
    /// Countdown steps for UpdateGameBegin, which advances Three→Two→One→Begin→InGame→Null. Null is
    /// the field's default and also means the countdown has finished; Update skips gameplay while
    /// the step is anything else.
    /// </summary>
    private enum eGameBeginStep
    {
        Null,
        Three,
        Two,
        One,
        Begin,
        InGame
    }
    private Vector3 mBeginMousePos = default(Vector3);
    /// <summary>
    /// Border line objects made by AddLine; ClearFrameLine hands each back to the pool and empties
    /// this list.
    /// </summary>
    private List<GameObject> mLineObj = new List<GameObject>();
    /// <summary>
    /// Path segment objects made by AddPathLine, in path order, with the tail segment to the pin
    /// last; ChangePathLineCurPos relies on that order.
    /// </summary>
    private List<GameObject> mPathLineObj = new List<GameObject>();
    /// <summary>
    /// Scratch list reused by ReCalcBody to count tiles per connected group; it is cleared at the
    /// start of each call.
    /// </summary>
    private List<sMaskData> mTmpCount = new List<sMaskData>();
    private Vector3 mEndMousePos = default(Vector3);
    public bool mIsInGame = false;
    public Command mCommand = new Command();
    public MySprite mSprite = new MySprite();
    public bool mMouseDown = false;
    private GameObject mBackTexObj;
    private GameObject mSisterTexObj;
    /// <summary>
    /// Mask tiles in row-major order, index x + y * mPartXNum; an enabled renderer means the cell
    /// is still covered. The array is only assigned through the ref calls in Begin and ReInitMask.
    /// </summary>
    private GameObject[] mMaskObj;
    public GameObject mFingerObj;
    /// <summary>
    /// Group label per mask tile, filled by ReCalcBody, -1 for uncovered tiles; it is allocated
    /// once to the mask array's length.
    /// </summary>
    private int[] mMaskId;
    private GameObject mFrameObj;
    private Texture2D mTexRed;
    private Texture2D mTexWhit;
    private Texture2D mTexPlayerRed;
    public GameObject mDingZi0Obj;
    private GameObject mDingZi1Obj;
    private GameObject mPlayerFrame;
    private GameObject[] mPlayerFrameLine;
    private GameObject mPointObj;
    private bool mStep = false;
    private bool mGameEnd = false;
    /// <summary>
    /// Begin sets this to the total tile count; afterwards it holds gArea.GetCurMaskNum(), the
    /// covered count used by the win test and the progress tip.
    /// </summary>
    private int mMaxMaskNum = 0;
    private GameObject mBeginObj;
    /// <summary>
    /// Seconds left on the current countdown image; UpdateGameBegin counts it down with
    /// smoothDeltaTime.
    /// </summary>
    private float mBeginObjTime;
    /// <summary>
    /// Decremented every in-game frame; the win test runs only once it is at or below zero, so
    /// ReCalcBodyEX can postpone it by one second.
    /// </summary>
    public float mDelayCheckTime;
    public bool mIsHide;
    public float mIsHideTime;
    public float mGameSlowPerc;
    public float mGameSlowTime;
    private game.eGameBeginStep mGameBeginStep;
    /// <summary>
    /// Negative means no win is pending. Update sets 2 on a win, counts it down while gameplay
    /// keeps updating, and opens the win UI when it drops below zero.
    /// </summary>
    public float mWinShowtime = -1f;
    public bool mGameRelive;
    public GameObject mTimeOverObj;
    private GameObject mBloodFlash;
    private Texture mRedTex;
    private bool mIsTimeAlter;
    private float mTimeAlterT;
    /// <summary>
    /// Starts the pulsing time-over overlay. A call while it is already running leaves the phase
    /// alone, so repeated calls do not restart the pulse.
    /// </summary>
    public void BeginShowTimeAlter()
    {
        if (!this.mIsTimeAlter)
        {
            this.mIsTimeAlter = true;
            this.mTimeAlterT = 0f;
            return;
        }
    }

    /// <summary>
    /// mTimeOverObj exists only after InitPlayerFrame has run, so the null check lets this run
    /// earlier; Begin calls it to hide the overlay that InitPlayerFrame leaves enabled.
    /// </summary>
    public void CloseTimeAlter()
    {
        this.mIsTimeAlter = false;

		if( mTimeOverObj != null )
		{
			mTimeOverObj.renderer.enabled = false;
		}
    }

    /// <summary>
    /// Fades the overlay in and out with a one-second triangle wave. Example: at 0.25 s, pulse is
    /// 0.25 / 0.5 = 0.5, halved to 0.25, giving alpha 63; the peak, at 0.5 s, gives alpha 127.
    /// </summary>
    public void UpdateTimeAlter()
    {
        if (!this.mIsTimeAlter)
        {
            return;
        }
		// The renderer is enabled again each frame because CloseTimeAlter disables it.
		mTimeOverObj.renderer.enabled = true;
        this.mTimeAlterT += Time.deltaTime;
        if (this.mTimeAlterT > 1f)
        {
            // Subtracting 1 instead of resetting to zero keeps the leftover fraction, so the wave
            // stays in phase after a long frame.
            this.mTimeAlterT -= 1f;
        }
        float pulse = 0f;
        if (this.mTimeAlterT <= 0.5f)
        {
            pulse = this.mTimeAlterT / 0.5f;
        }
        else
        {
            pulse = (1f - this.mTimeAlterT) / 0.5f;
        }
        pulse *= 0.5f;
        gDefine.SetTexColor(this.mTimeOverObj, new Color32(255, 255, 255, (byte)(255f * pulse)));
    }

    /// <summary>
    /// Replaces any remaining hide time rather than adding to it; UpdateHideState blinks the pin
    /// until the time runs out.
    /// </summary>
    public void AddHideState(float t)
    {
        this.mIsHide = true;
        this.mIsHideTime = t;
    }

    /// <summary>
    /// perc is the fraction removed from the game time step in Update, e.g. 0.3 leaves 70%. The new
    /// values replace any running slow effect, and it ends when t has elapsed.
    /// </summary>
    public void AddGameSlowState(float t, float perc)
    {
        this.mGameSlowPerc = perc;
        this.mGameSlowTime = t;
    }
    /// <summary>
    /// Rebuilds the mask tiles over the play area from image 2, with 16 as the size argument.
    /// </summary>
    public void ReInitMask()
    {
        Rect rect = default(Rect);
        Texture tex = gDefine.gCImage.GetTex(2, ref rect);
        gDefine.SetObjMask(ref this.mMaskObj, new Vector2(gDefine.mArea.width, gDefine.mArea.height), rect, 16f, tex);
    }
    /// <summary>
    /// Builds the shared white and red 4×4 textures, the time-over overlay, the player frame and
    /// four red frame lines. The early return on mTexWhit means only the first call does any work,
    /// which is why Begin can call it every stage.
    /// </summary>
    public void InitPlayerFrame()
    {
        if (this.mTexWhit != null)
        {
            return;
        }
        // A half-transparent white texture, filled pixel by pixel; Apply uploads the pixels so the
        // texture can be drawn.
        this.mTexWhit = new Texture2D(4, 4);
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                this.mTexWhit.SetPixel(i, j, new Color(1f, 1f, 1f, 0.5f));
            }
        }
        this.mTexWhit.Apply();
        if (this.mTexPlayerRed != null)
        {
            return;
        }
        this.mTexPlayerRed = new Texture2D(4, 4);
        for (int k = 0; k < 4; k++)
        {
            for (int l = 0; l < 4; l++)
            {
                this.mTexPlayerRed.SetPixel(k, l, new Color(1f, 0f, 0f, 1f));
            }
        }
        this.mTexPlayerRed.Apply();

		// Full-texture UV rectangle, passed by ref to GetTex below, which receives it back as the
		// source rectangle.
		Rect tmprect = new Rect(0f, 0f, 1f, 1f);
		Vector2 sceneSize = gDefine.GetFullScreenWorldSize();

		//TimeOver
		Texture timeovertex = gDefine.gCImage.GetTex( 68, ref tmprect );
		// The overlay uses the solid red texture, sized to the full screen in world units and
		// centered on the play area at the time layer. It starts enabled; Begin hides it through
		// CloseTimeAlter.
		mTimeOverObj = gDefine.mObjManager.GetObj(mTexPlayerRed, mTexPlayerRed.GetHashCode(), 0.5f, 0.5f);
		gDefine.SetObjTexUV(mTimeOverObj, sceneSize, tmprect, 0f, false, 0.5f, 0.5f);
		mTimeOverObj.renderer.material.mainTexture = mTexPlayerRed;
		mTimeOverObj.transform.position = new Vector3(gDefine.mArea.width/2f,gDefine.mArea.height/2f,gDefine.mTimeObjZLvL);
		mTimeOverObj.transform.localScale = new Vector3(1f,1f,1f);
		mTimeOverObj.renderer.enabled = true;


        // A 24×24 half-white square parked at (100, 100) and hidden; Begin hides it again each
        // stage.
        this.mPlayerFrame = gDefine.mObjManager.GetObj(this.mTexWhit, this.mTexWhit.GetHashCode(), 0.5f, 0.5f);
        gDefine.SetObjTexUV(this.mPlayerFrame, new Vector2(24f, 24f), tmprect, 0f, false, 0.5f, 0.5f);
        this.mPlayerFrame.renderer.sharedMaterial.mainTexture = this.mTexWhit;
        this.mPlayerFrame.transform.position = new Vector3(100f, 100f, 45f);
        this.mPlayerFrame.transform.localScale = new Vector3(1f, 1f, 1f);
        this.mPlayerFrame.renderer.enabled = false;
        // Four red line objects from the same pool as the overlay, all hidden; Begin disables each
        // by index, so the array must keep four entries.
        this.mPlayerFrameLine = new GameObject[4];
        for (int m = 0; m < 4; m++)
        {
            this.mPlayerFrameLine[m] = gDefine.mObjManager.GetObj(this.mTexPlayerRed, this.mTexPlayerRed.GetHashCode(), 0.5f, 0.5f);
            this.mPlayerFrameLine[m].renderer.sharedMaterial.mainTexture = this.mTexPlayerRed;
            this.mPlayerFrameLine[m].renderer.enabled = false;
        }
    }
    /// <summary>
    /// Creates the pin, a second marker, the finger and the point sprite, all hidden and parked off
    /// to the side. Begin calls this only while mDingZi0Obj is null, so each object is created
    /// once.
    /// </summary>
    public void InitDingzi()
    {
        Rect rect = default(Rect);
        Texture tex = gDefine.gCImage.GetTex(340, ref rect);
        this.mDingZi0Obj = gDefine.mObjManager.GetObj(tex, tex.GetHashCode(), 0.5f, 0.5f);
        // The pin is 64 wide, with its height kept to the image's aspect, e.g. a rect of 0.1×0.2
        // gives 64×128. A pivot of 0.9 on y anchors it near one end rather than at its center, and
        // it is drawn at 1.4 times scale.
        gDefine.SetObjTexUV(this.mDingZi0Obj, new Vector2(64f, 64f * rect.height / rect.width), rect, 0f, false, 0.5f, 0.9f);
        this.mDingZi0Obj.renderer.sharedMaterial.mainTexture = tex;
        this.mDingZi0Obj.transform.position = new Vector3(100f, 100f, 45f);
        this.mDingZi0Obj.transform.localScale = new Vector3(1.4f, 1.4f, 1.4f);
        this.mDingZi0Obj.renderer.enabled = false;
        tex = gDefine.gCImage.GetTex(26, ref rect);
        this.mDingZi1Obj = gDefine.mObjManager.GetObj(tex, tex.GetHashCode(), 0.5f, 0.5f);
        gDefine.SetObjTexUV(this.mDingZi1Obj, new Vector2(24f, 24f), rect, 0f, false, 0.5f, 0.5f);
        this.mDingZi1Obj.renderer.sharedMaterial.mainTexture = tex;
        this.mDingZi1Obj.transform.localScale = new Vector3(1f, 1f, 1f);
        this.mDingZi1Obj.renderer.enabled = false;
        tex = gDefine.gCImage.GetTex(27, ref rect);
        this.mFingerObj = gDefine.mObjManager.GetObj(tex, tex.GetHashCode(), 0.5f, 0.5f);
        gDefine.SetObjTexUV(this.mFingerObj, new Vector2(24f, 24f * rect.height / rect.width), rect, 0f, false, 0.5f, 0.5f);
        this.mFingerObj.renderer.sharedMaterial.mainTexture = tex;
        this.mFingerObj.transform.position = new Vector3(100f, 100f, 40f);
        this.mFingerObj.transform.localScale = new Vector3(1f, 1f, 1f);
        this.mFingerObj.renderer.enabled = false;
        tex = gDefine.gCImage.GetTex(28, ref rect);
        this.mPointObj = gDefine.mObjManager.GetObj(tex, tex.GetHashCode(), 0.5f, 0.5f);
        gDefine.SetObjTexUV(this.mPointObj, new Vector2(45f, 45f), rect, 0f, false, 0.5f, 0.5f);
        this.mPointObj.renderer.sharedMaterial.mainTexture = tex;
        this.mPointObj.transform.position = new Vector3(100f, 100f, 40f);
        this.mPointObj.transform.localScale = new Vector3(1f, 1f, 1f);
        this.mPointObj.renderer.enabled = false;
    }
    /// <summary>
    /// Creates the shared orange texture for border and path lines once. Its hash is the pool key
    /// in AddLine, AddPathLine and both clear methods, so those need this to have run, as Begin
    /// ensures.
    /// </summary>
    public void InitTexRed()
    {
        if (this.mTexRed != null)
        {
            return;
        }
        this.mTexRed = new Texture2D(4, 4);
        for (int i = 0; i < 4; i++)
        {
            for (int j = 0; j < 4; j++)
            {
                this.mTexRed.SetPixel(i, j, new Color(0.99215686f, 0.37254903f, 0f, 1f));
            }
        }
        this.mTexRed.Apply();
    }

    /// <summary>
    /// Takes a pooled line object, shapes it from (x, y) to (x1, y1) with InitLine, and puts it on
    /// the body layer. It is tracked in mLineObj so that ClearFrameLine can return it.
    /// </summary>
    public void AddLine(float x, float y, float x1, float y1)
    {
        GameObject line = gDefine.mObjManager.GetObj(this.mTexRed, this.mTexRed.GetHashCode(), 0.5f, 0.5f);
        gDefine.InitLine(line, x, y, x1, y1);
        line.transform.position = new Vector3(0f, 0f, gDefine.mBodyZLvL);
        line.GetComponent<Renderer>().sharedMaterial.mainTexture = this.mTexRed;
        line.transform.localScale = new Vector3(1f, 1f, 1f);
        line.GetComponent<Renderer>().enabled = true;
        this.mLineObj.Add(line);
    }
    /// <summary>
    /// Each object is returned under the same hash it was taken with, and hidden, because pooled
    /// objects stay in the scene.
    /// </summary>
    public void ClearFrameLine()
    {
        foreach (GameObject line in this.mLineObj)
        {
            gDefine.mObjManager.RebackObj(this.mTexRed.GetHashCode(), line);
            line.GetComponent<Renderer>().enabled = false;
        }
        this.mLineObj.Clear();
    }
    /// <summary>
    /// Same as AddLine, except the line goes on the path layer and into mPathLineObj.
    /// </summary>
    public void AddPathLine(float x, float y, float x1, float y1)
    {
        GameObject line = gDefine.mObjManager.GetObj(this.mTexRed, this.mTexRed.GetHashCode(), 0.5f, 0.5f);
        gDefine.InitLine(line, x, y, x1, y1);
        line.transform.position = new Vector3(0f, 0f, gDefine.mPathZLvL);
        line.GetComponent<Renderer>().sharedMaterial.mainTexture = this.mTexRed;
        line.transform.localScale = new Vector3(1f, 1f, 1f);
        line.GetComponent<Renderer>().enabled = true;
        this.mPathLineObj.Add(line);
    }
    public void ClearPathLine()
    {
        foreach (GameObject line in this.mPathLineObj)
        {
            gDefine.mObjManager.RebackObj(this.mTexRed.GetHashCode(), line);
            line.GetComponent<Renderer>().enabled = false;
        }
        this.mPathLineObj.Clear();
    }
    /// <summary>
    /// Moves only the last path segment, so it runs from the last recorded path point to the pin's
    /// current position. ReClcPathObj always makes that segment the tail. Nothing happens when
    /// there are no segments or no path points.
    /// </summary>
    public void ChangePathLineCurPos()
    {
        if (this.mPathLineObj.Count <= 0)
        {
            return;
        }
        List<Vector3> data = gDefine.mPath.GetData();
        if (data.Count <= 0)
        {
            return;
        }
        Vector3 lastPoint = data[data.Count - 1];
        Vector3 pinPos = this.mDingZi0Obj.transform.position;
        GameObject line = this.mPathLineObj[this.mPathLineObj.Count - 1];
        gDefine.InitLine(line, lastPoint.x, lastPoint.y, pinPos.x, pinPos.y);
        line.transform.position = new Vector3(0f, 0f, gDefine.mPathZLvL);
        line.GetComponent<Renderer>().sharedMaterial.mainTexture = this.mTexRed;
        line.transform.localScale = new Vector3(1f, 1f, 1f);
        line.GetComponent<Renderer>().enabled = true;
    }
    /// <summary>
    /// Resets every subsystem for stageId and builds the stage's visuals. It must run before
    /// Update, because it creates the red texture, the pin objects and the mask array that the
    /// other methods use.
    /// </summary>
    public void Begin(int stageId)
    {
        this.mGameRelive = false;
        CSaveSprite sprite = gDefine.gPlayerData.GetSprite(gDefine.gCurSpriteId);
        CResSpriteLvLData spriteLvlData = gDefine.gResSpritelvl.Get(gDefine.gCurSpriteId, sprite.lvl);
        gDefine.gBlock.ReInit();
        gDefine.gBlock.Clear();
        // Starting at Three with the timer at 0 makes the first UpdateGameBegin expire immediately
        // and show the first countdown image.
        this.mGameBeginStep = game.eGameBeginStep.Three;
        this.mBeginObjTime = 0f;
        gDefine.gCurStage = gDefine.gStage.Get(stageId);
        gDefine.mBallV = spriteLvlData.speed;
        this.mWinShowtime = -1f;
        gDefine.gGameDropUI.Clear();
        gDefine.gLoseUI.ClearReliveNum();
        gDefine.gBombSE.ReInit(73);
        gDefine.gArea.ReInit(gDefine.mPartXNum, gDefine.mPartYNum);
        gDefine.gFightUpUI.Reset();
        // The total tile count; Update replaces it with the covered count once gameplay begins.
        this.mMaxMaskNum = gDefine.mPartXNum * gDefine.mPartYNum;
        this.InitTexRed();
        gDefine.mShouShi.ReInit(30f);
        gDefine.mPath.ReInit();
        this.mCommand.ClearCommand();
        // InitDingzi must run before mSprite.ReInit, because the sprite is bound to the pin
        // object.
        if (this.mDingZi0Obj == null)
        {
            this.InitDingzi();
        }
        this.mDingZi1Obj.renderer.enabled = false;
        this.mDingZi0Obj.renderer.enabled = false;
        // This call is a no-op after the first stage, but the hides below still reset the frame's
        // visibility every time.
        this.InitPlayerFrame();
        this.ClearFrameLine();
        this.mSprite.ReInit(this.mDingZi0Obj);
        this.mPlayerFrameLine[0].renderer.enabled = false;
        this.mPlayerFrameLine[1].renderer.enabled = false;
        this.mPlayerFrameLine[2].renderer.enabled = false;
        this.mPlayerFrameLine[3].renderer.enabled = false;
        this.mPlayerFrame.renderer.enabled = false;
        this.mIsInGame = true;
        this.mStep = false;
        this.mMouseDown = false;
        CLevelData levelData = gDefine.mLevelManager.GetById(stageId);
        Rect rect = default(Rect);
        Texture tex = gDefine.gCImage.GetTex(1, ref rect);
        if (this.mBackTexObj == null)
        {
            this.mBackTexObj = gDefine.mObjManager.GetObj(tex, tex.GetHashCode(), 0.5f, 0.5f);
        }
        // The background's size is the rect's fraction times the texture's pixel size, e.g. 0.5 of
        // a 1024-pixel texture gives 512, and it is then doubled by the scale of 2.
        gDefine.SetObjTexUV(this.mBackTexObj, new Vector2(rect.width * (float)tex.width, rect.height * (float)tex.height), rect, 0f, false, 0.5f, 0.5f);
        this.mBackTexObj.GetComponent<Renderer>().sharedMaterial.mainTexture = tex;
        this.mBackTexObj.transform.position = new Vector3(256f, 360f, 100f);
        this.mBackTexObj.GetComponent<Renderer>().enabled = true;
        this.mBackTexObj.transform.localScale = new Vector3(2f, 2f, 1f);
        rect = default(Rect);
        // The stage picture is stretched over the whole play area and centered on it.
        tex = gDefine.gCImage.GetTex(gDefine.gCurStage.picture, ref rect);
        if (this.mSisterTexObj == null)
        {
            this.mSisterTexObj = gDefine.mObjManager.GetObj(tex, tex.GetHashCode(), 0.5f, 0.5f);
        }
        gDefine.SetObjTexUV(this.mSisterTexObj, new Vector2(gDefine.mArea.width, gDefine.mArea.height), rect, 0f, false, 0.5f, 0.5f);
        this.mSisterTexObj.GetComponent<Renderer>().sharedMaterial.mainTexture = tex;
        this.mSisterTexObj.transform.position = new Vector3(gDefine.mArea.width / 2f, gDefine.mArea.height / 2f, gDefine.mSisterZLvL);
        this.mSisterTexObj.GetComponent<Renderer>().enabled = true;
        this.mSisterTexObj.transform.localScale = new Vector3(1f, 1f, 1f);
        // The camera centers on the area horizontally and sits at 57% of its height.
        Camera.main.transform.position = new Vector3(gDefine.mArea.width / 2f, gDefine.mArea.height * 0.57f, gDefine.mCamZLvL);
        rect = default(Rect);
        tex = gDefine.gCImage.GetTex(20, ref rect);
        if (this.mFrameObj == null)
        {
            this.mFrameObj = gDefine.mObjManager.GetObj(tex, tex.GetHashCode(), 0.5f, 0.5f);
        }
        // The border is a third of the frame image's pixel width. The frame overhangs by 0.7
        // border on every side: with a border of 30 it is 42 units larger than the area and starts
        // at (-21, -21).
        float border = rect.width * (float)tex.width * 0.3333f;
        gDefine.SetObj9PieceBig(this.mFrameObj, new Vector2(gDefine.mArea.width + border * 1.4f, gDefine.mArea.height + border * 1.4f), rect, border);
        this.mFrameObj.GetComponent<Renderer>().sharedMaterial.mainTexture = tex;
        this.mFrameObj.transform.position = new Vector3(-border * 0.7f, -border * 0.7f, gDefine.mFrameZLvL);
        this.mFrameObj.GetComponent<Renderer>().enabled = true;
        this.mFrameObj.transform.localScale = new Vector3(1f, 1f, 1f);
        rect = default(Rect);
        tex = gDefine.gCImage.GetTex(2, ref rect);
        gDefine.SetObjMask_EX(ref this.mMaskObj);
        // The four area corners, added in order (0,0), (w,0), (w,h), (0,h) at ball depth, as the
        // starting outline for gArea.
        gDefine.gArea.AddOriPoint(new Vector3(0f, 0f, gDefine.mBallZLvL));
        gDefine.gArea.AddOriPoint(new Vector3(gDefine.mArea.width, 0f, gDefine.mBallZLvL));
        gDefine.gArea.AddOriPoint(new Vector3(gDefine.mArea.width, gDefine.mArea.height, gDefine.mBallZLvL));
        gDefine.gArea.AddOriPoint(new Vector3(0f, gDefine.mArea.height, gDefine.mBallZLvL));
        gDefine.gMap.LoadStage(gDefine.gCurStage.mapdata);
        // Play stays paused, so gGameDeltTime is 0, until the countdown's InGame step clears this.
        gDefine.gGamePause = true;
        this.mSprite.mSpeed.Clear();
        this.mSprite.mSpeed.RecalcSpeed();
        this.CloseTimeAlter();
    }
    /// <summary>
    /// Hides every mask tile in the cell rectangle spanned by two world points, on a fixed 32×45
    /// grid with 16-unit cells. Example: (10, 40) and (50, 20) give columns 0..3 and rows 1..2
    /// after the swap. The cast applies before the division, so -5 truncates to cell 0.
    /// </summary>
    private void CheckPlayerBox(Vector3 bworldpos, Vector3 eworldpos)
    {
        int columns = 32;
        int rows = 45;
        int fromX = (int)bworldpos.x / 16;
        int fromY = (int)bworldpos.y / 16;
        int toX = (int)eworldpos.x / 16;
        int toY = (int)eworldpos.y / 16;
        if (fromX > toX)
        {
            int swap = fromX;
            fromX = toX;
            toX = swap;
        }
        if (fromY > toY)
        {
            int swap = fromY;
            fromY = toY;
            toY = swap;
        }
        for (int i = fromX; i <= toX; i++)
        {
            for (int j = fromY; j <= toY; j++)
            {
                // Cells outside the 32×45 grid are skipped, so points beyond the area only clip
                // the rectangle.
                if (i >= 0 && i < columns)
                {
                    if (j >= 0)
                    {
                        if (j < rows)
                        {
                            this.mMaskObj[j * columns + i].GetComponent<Renderer>().enabled = false;
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Relabels every tile carrying id0 as id1; ReCalcBody uses this to merge two groups it finds
    /// touching.
    /// </summary>
    public void ChangeMaskId(int id0, int id1)
    {
        for (int i = 0; i < this.mMaskId.Length; i++)
        {
            if (this.mMaskId[i] == id0)
            {
                this.mMaskId[i] = id1;
            }
        }
    }
    /// <summary>
    /// Clears one tile: coordinates outside the grid are ignored. A tile that is already hidden is
    /// left alone, so the effect and the -1 mark happen once per tile.
    /// </summary>
    public void BreakFrame(int x, int y)
    {
        if (x < 0 || x >= gDefine.mPartXNum)
        {
            return;
        }
        if (y < 0 || y >= gDefine.mPartYNum)
        {
            return;
        }
        int index = x + y * gDefine.mPartXNum;
        int[] mask = gDefine.gArea.GetMask();
        if (!this.mMaskObj[index].renderer.enabled)
        {
            return;
        }
        this.mMaskObj[index].renderer.enabled = false;
        // Marks the cell as cleared in the array returned by gArea.GetMask, the same array
        // ReCalcBodyEX reads.
        mask[index] = -1;
        gDefine.gBombSE.Begin(this.mMaskObj[index].transform.position);
    }
    /// <summary>
    /// Brings the tiles in line with gArea's mask, redraws the border lines and, if anything was
    /// cleared, shows a progress tip above the pin.
    /// </summary>
    public void ReCalcBodyEX()
    {
        int[] mask = gDefine.gArea.GetMask();
        bool anyBroken = false;
        for (int i = 0; i < gDefine.mPartXNum; i++)
        {
            for (int j = 0; j < gDefine.mPartYNum; j++)
            {
                // Only tiles still shown but marked -1 are handled, so tiles cleared earlier do
                // not replay their effect or call CheckBreakGird again.
                if (this.mMaskObj[i + j * gDefine.mPartXNum].renderer.enabled && mask[i + j * gDefine.mPartXNum] == -1)
                {
                    this.mMaskObj[i + j * gDefine.mPartXNum].renderer.enabled = false;
                    gDefine.gBombSE.Begin(this.mMaskObj[i + j * gDefine.mPartXNum].transform.position);
                    gDefine.gBlock.CheckBreakGird(i, j);
                    // Once the fight timer is past 1.2, each clear holds off the win test for a
                    // second.
                    if (gDefine.gFightUpUI.GetCurTime() > 1.2f)
                    {
                        this.mDelayCheckTime = 1f;
                    }
                    anyBroken = true;
                }
            }
        }
        // Border lines are rebuilt even when no tile changed.
        this.CheckFrame();
        if (anyBroken)
        {
            this.mMaxMaskNum = gDefine.gArea.GetCurMaskNum();
            // Progress in hundredths of a percent: uncovered tiles divided by the number that must
            // be uncovered to win. Example: 1000 tiles, win_rate 0.2, 200 covered → 800 × 10000 /
            // (1000 × 0.8) = 10000 → "100.00%". With 600 covered it is 5000 → "50.00%".
            int progress = (int)((gDefine.mPartXNum * gDefine.mPartYNum - this.mMaxMaskNum) * 10000 / ((float)(gDefine.mPartXNum * gDefine.mPartYNum) * (1f - gDefine.gCurStage.win_rate)));
            // The value is capped at 10000, so uncovering more than required still shows
            // "100.00%".
            if (progress > 10000)
            {
                progress = 10000;
            }
            // Splits the value into whole and hundredth parts, e.g. 5037 gives "50.37%"; the "00"
            // format pads 7 to "07".
            int percent = progress / 100;
            int hundredths = progress % 100;
            // Screen points count y up from the bottom, while the tip expects y from the top, so y
            // is flipped and then raised by 80 scaled UI units.
            Vector3 tipPos = Camera.main.WorldToScreenPoint(this.mDingZi0Obj.transform.position);
            tipPos.y = (float)Screen.height - tipPos.y;
            tipPos.y -= 80f * gDefine.CalcUIScale();
            gDefine.gUIManager.AddTipEX("完成进度：" + percent.ToString() + "." + hundredths.ToString("00") + "%", tipPos.x, tipPos.y, 0.5f, 0.8f, 0.5f, 0.5f);
        }
    }
    /// <summary>
    /// Keeps only the largest connected region of covered tiles and hides the rest. It labels
    /// groups over a fixed 32×45 grid, taking labels from the neighbor below and the neighbor to
    /// the left and merging labels where they disagree. The mask array must hold at least 1440
    /// tiles.
    /// </summary>
    public void ReCalcBody()
    {
        if (this.mMaskId == null)
        {
            this.mMaskId = new int[this.mMaskObj.Length];
        }
        for (int i = 0; i < this.mMaskId.Length; i++)
        {
            this.mMaskId[i] = -1;
        }
        this.mTmpCount.Clear();
        int nextId = 0;
        int columns = 32;
        int rows = 45;
        // Columns form the outer loop and rows the inner loop, so the (k-1) and (j-1) neighbors
        // have always been labelled before the current cell.
        for (int j = 0; j < columns; j++)
        {
            for (int k = 0; k < rows; k++)
            {
                int cell = k * columns + j;
                if (this.mMaskObj[cell].GetComponent<Renderer>().enabled)
                {
                    if (k >= 1)
                    {
                        int below = (k - 1) * columns + j;
                        if (this.mMaskObj[below].GetComponent<Renderer>().enabled)
                        {
                            this.mMaskId[cell] = this.mMaskId[below];
                        }
                    }
                    if (j >= 1)
                    {
                        int left = k * columns + j - 1;
                        if (this.mMaskObj[left].GetComponent<Renderer>().enabled)
                        {
                            if (this.mMaskId[cell] == -1)
                            {
                                this.mMaskId[cell] = this.mMaskId[left];
                            }
                            else
                            {
                                // If the cell touches two groups with different labels, every tile
                                // of the left group is relabelled to the cell's label. Example:
                                // the cell takes 0 from below while the left cell has 1, so every
                                // 1 becomes 0.
                                if (this.mMaskId[cell] != this.mMaskId[left])
                                {
                                    this.ChangeMaskId(this.mMaskId[left], this.mMaskId[cell]);
                                }
                            }
                        }
                    }
                    // A covered cell with no covered neighbor before it starts a new group.
                    if (this.mMaskId[cell] == -1)
                    {
                        this.mMaskId[cell] = nextId++;
                    }
                }
            }
        }
        // Counts tiles per label with a linear search. mTmpCount[m].num++ compiles only if
        // sMaskData is a class, so entries are updated in place.
        for (int l = 0; l < this.mMaskId.Length; l++)
        {
            if (this.mMaskId[l] >= 0)
            {
                bool found = false;
                for (int m = 0; m < this.mTmpCount.Count; m++)
                {
                    if (this.mTmpCount[m].index == this.mMaskId[l])
                    {
                        this.mTmpCount[m].num++;
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    sMaskData item = new sMaskData();
                    item.index = this.mMaskId[l];
                    item.num = 1;
                    this.mTmpCount.Add(item);
                }
            }
        }
        int index = -1;
        int maxCount = -1;
        // Strict greater-than keeps the first group on a tie.
        foreach (sMaskData group in this.mTmpCount)
        {
            if (group.num > maxCount)
            {
                maxCount = group.num;
                index = group.index;
            }
        }
        // With no covered tiles the index stays -1 and nothing is hidden.
        if (index >= 0)
        {
            for (int n = 0; n < this.mMaskId.Length; n++)
            {
                if (this.mMaskId[n] != index)
                {
                    this.mMaskObj[n].GetComponent<Renderer>().enabled = false;
                }
            }
        }
    }
    /// <summary>
    /// Returns false only when pos lies in the area and its tile is uncovered. A point outside the
    /// area, or with an out-of-range index, counts as live. The grid coordinates are written only
    /// when the point is inside the area.
    /// </summary>
    public bool CheckLivePos(Vector3 pos, ref int girdx, ref int girdy)
    {
        if (gDefine.mArea.Contains(new Vector2(pos.x, pos.y)))
        {
            int cellX = (int)(pos.x / gDefine.mPartSize);
            int cellY = (int)(pos.y / gDefine.mPartSize);
            girdx = cellX;
            girdy = cellY;
            int index = cellX + cellY * gDefine.mPartXNum;
            if (index >= 0)
            {
                if (index < this.mMaskObj.Length)
                {
                    if (!this.mMaskObj[index].renderer.enabled)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        return true;
    }
    /// <summary>
    /// Returns true only when pos lies in the area and its tile is still covered. Outside the area
    /// it returns false, so it is not simply the negation of CheckLivePos.
    /// </summary>
    public bool IsPosInLive(Vector3 pos, ref int girdx, ref int girdy)
    {
        if (gDefine.mArea.Contains(new Vector2(pos.x, pos.y)))
        {
            int cellX = (int)(pos.x / gDefine.mPartSize);
            int cellY = (int)(pos.y / gDefine.mPartSize);
            girdx = cellX;
            girdy = cellY;
            int index = cellX + cellY * gDefine.mPartXNum;
            if (index >= 0)
            {
                if (index < this.mMaskObj.Length)
                {
                    if (this.mMaskObj[index].renderer.enabled)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        return false;
    }
    /// <summary>
    /// Rebuilds all path segments: one per consecutive pair of path points, plus a tail from the
    /// last point to the pin. Three points give 2 + 1 = 3 segments, with the tail last for
    /// ChangePathLineCurPos.
    /// </summary>
    public void ReClcPathObj()
    {
        this.ClearPathLine();
        List<Vector3> data = gDefine.mPath.GetData();
        if (data.Count > 1)
        {
            for (int i = 0; i < data.Count - 1; i++)
            {
                Vector3 start = data[i];
                Vector3 end = data[i + 1];
                this.AddPathLine(start.x, start.y, end.x, end.y);
            }
        }
        if (data.Count > 0)
        {
            Vector3 last = data[data.Count - 1];
            Vector3 position = this.mDingZi0Obj.transform.position;
            this.AddPathLine(last.x, last.y, position.x, position.y);
        }
    }
    /// <summary>
    /// Walks from p0 toward p1 in 8-unit steps, up to 100 steps (800 units). It returns the first
    /// point inside the area that CheckLivePos accepts, and falls back to p1.
    /// </summary>
    private Vector3 CalcBeginRealPos(Vector3 p0, Vector3 p1)
    {
        // z is zeroed so the step distance is measured in the play plane only.
        p0.z = 0f;
        p1.z = 0f;
        for (int i = 0; i < 100; i++)
        {
            // MoveTowards does not overshoot, so once p1 is reached every further step yields p1
            // itself.
            Vector3 point = Vector3.MoveTowards(p0, p1, (float)(8 * (i + 1)));
            if (point.x >= 0f)
            {
                if (point.x > gDefine.mArea.width)
                {
                    continue;
                }
                if (point.y < 0f)
                {
                    continue;
                }
                if (point.y > gDefine.mArea.height)
                {
                    continue;
                }
                int girdx = 0;
                int girdy = 0;
                if (this.CheckLivePos(point, ref girdx, ref girdy))
                {
                    return point;
                }
            }
        }
        return p1;
    }
    /// <summary>
    /// Runs one frame while in game. The path, the delay timer and the slow effect are updated
    /// before the countdown check, so they advance during the countdown too.
    /// </summary>
    public void Update()
    {
		if( mIsInGame )
        {
            gDefine.mPath.Update();
            this.mDelayCheckTime -= Time.deltaTime;
            if (this.mGameSlowPerc > 0f)
            {
                this.mGameSlowTime -= Time.deltaTime;
                if (this.mGameSlowTime <= 0f)
                {
                    this.mGameSlowPerc = 0f;
                }
            }
            // Game-side time step, reduced by the slow effect and zero while paused. Example: perc
            // 0.3 → 70% of the frame time.
            gDefine.gGameDeltTime = gDefine.gGamePause ? 0f : (1f - this.mGameSlowPerc) * Time.deltaTime;
            // During the countdown the gameplay systems below do not update.
            if (this.mGameBeginStep != game.eGameBeginStep.Null)
            {
                this.UpdateGameBegin();
                return;
            }
            this.UpdateTimeAlter();
            this.mCommand.Update(Time.deltaTime);
            this.mSprite.Update(this.mCommand);
            gDefine.gBombSE.Update();
            gDefine.gNpc.Update();
            gDefine.gBullet.Update();
            // While a win is pending, the systems above keep running but the win test and the pin
            // update are skipped.
            if (this.mWinShowtime > 0f)
            {
                this.mWinShowtime -= Time.deltaTime;
                if (this.mWinShowtime < 0f)
                {
                    this.mIsInGame = false;
                    gDefine.gWinUI.ReClear();
                    gDefine.gWinUI.Show(true);
                    return;
                }
                return;
            }
            else
            {
                this.mMaxMaskNum = gDefine.gArea.GetCurMaskNum();
                if (this.mDelayCheckTime <= 0f)
                {
                    // Wins when the covered count falls below the truncated total × win_rate.
                    // Example: 1440 tiles with win_rate 0.2 gives 288, so a win comes at 287
                    // covered tiles or fewer.
                    if (this.mMaxMaskNum < (int)((float)(gDefine.mPartXNum * gDefine.mPartYNum) * gDefine.gCurStage.win_rate))
                    {
                        this.mWinShowtime = 2f;
                        gDefine.gFightUpUI.SetFace(true);
                        // On a win every remaining covered tile is cleared with an effect, then
                        // blocks, border lines, NPCs and path lines are removed.
                        for (int i = 0; i < this.mMaskObj.Length; i++)
                        {
                            if (this.mMaskObj[i].renderer.enabled)
                            {
                                this.mMaskObj[i].renderer.enabled = false;
                                gDefine.gBombSE.Begin(this.mMaskObj[i].transform.position);
                            }
                        }
                        gDefine.gBlock.Clear();
                        this.ClearFrameLine();
                        gDefine.gNpc.ClearNpc(true);
                        if (this.mGameRelive)
                        {
                            gDefine.gGameDropUI.AddRelive();
                        }
                        this.ClearPathLine();
                        return;
                    }
                }
                gDefine.mShouShi.mIsUseAdv = true;
                gDefine.mShouShi.Update(this.mCommand);
                this.mDingZi0Obj.renderer.enabled = true;
                this.UpdateHideState();
            }
        }
    }
    /// <summary>
    /// Blinks the pin while hidden and restores full opacity when the time runs out. Alpha follows
    /// the remaining milliseconds mod 400, a 0.4 s sawtooth: with 1.25 s left, 1250 % 400 = 50,
    /// giving 0.125 and alpha 31.
    /// </summary>
    private void UpdateHideState()
    {
        if (!this.mIsHide)
        {
            return;
        }
        this.mIsHideTime -= Time.deltaTime;
        if (this.mIsHideTime < 0f)
        {
            this.mIsHide = false;
            gDefine.SetTexColor(this.mDingZi0Obj, new Color32(255, 255, 255, 255));
            return;
        }
        float blink = (float)((int)(this.mIsHideTime * 1000f) % 400) / 400f;
        gDefine.SetTexColor(this.mDingZi0Obj, new Color32(255, 255, 255, (byte)(blink * 255f)));
    }
    /// <summary>
    /// When the timer expires, shows the next image (3, 2, 1, start) at the area center in front of
    /// everything and advances the step. The final InGame step unpauses play, hides the image and
    /// plays an effect at the pin.
    /// </summary>
    private void UpdateGameBegin()
    {
        this.mBeginObjTime -= Time.smoothDeltaTime;
        if (this.mBeginObjTime < 0f)
        {
            if (this.mGameBeginStep == game.eGameBeginStep.Three)
            {
                Rect rect = default(Rect);
                Texture tex = gDefine.gCImage.GetTex(gDefine.gThreeIcon, ref rect);
                if (this.mBeginObj == null)
                {
                    this.mBeginObj = gDefine.mObjManager.GetObj(tex, tex.GetHashCode(), 0.5f, 0.5f);
                }
                gDefine.SetObjTexUV(this.mBeginObj, new Vector2(rect.width * 90f / rect.height, 90f), rect, 0f, false, 0.5f, 0.5f);
                this.mBeginObj.transform.position = new Vector3(gDefine.mArea.width * 0.5f, gDefine.mArea.height * 0.5f, -1f);
                this.mBeginObj.renderer.enabled = true;
                this.mBeginObj.transform.localScale = new Vector3(10f, 10f, 10f);
                this.mBeginObj.renderer.sharedMaterial.mainTexture = tex;
                this.mBeginObjTime = 1.5f;
                this.mGameBeginStep = game.eGameBeginStep.Two;
            }
            else
            {
                if (this.mGameBeginStep == game.eGameBeginStep.Two)
                {
                    Rect rect = default(Rect);
                    Texture tex = gDefine.gCImage.GetTex(gDefine.gTwoIcon, ref rect);
                    if (this.mBeginObj == null)
                    {
                        this.mBeginObj = gDefine.mObjManager.GetObj(tex, tex.GetHashCode(), 0.5f, 0.5f);
                    }
                    gDefine.SetObjTexUV(this.mBeginObj, new Vector2(rect.width * 90f / rect.height, 90f), rect, 0f, false, 0.5f, 0.5f);
                    this.mBeginObj.transform.position = new Vector3(gDefine.mArea.width * 0.5f, gDefine.mArea.height * 0.5f, -1f);
                    this.mBeginObj.renderer.enabled = true;
                    this.mBeginObj.transform.localScale = new Vector3(10f, 10f, 10f);
                    this.mBeginObj.renderer.sharedMaterial.mainTexture = tex;
                    this.mBeginObjTime = 1f;
                    this.mGameBeginStep = game.eGameBeginStep.One;
                }
                else
                {
                    if (this.mGameBeginStep == game.eGameBeginStep.One)
                    {
                        Rect rect = default(Rect);
                        Texture tex = gDefine.gCImage.GetTex(gDefine.gOneIcon, ref rect);
                        if (this.mBeginObj == null)
                        {
                            this.mBeginObj = gDefine.mObjManager.GetObj(tex, tex.GetHashCode(), 0.5f, 0.5f);
                        }
                        gDefine.SetObjTexUV(this.mBeginObj, new Vector2(rect.width * 90f / rect.height, 90f), rect, 0f, false, 0.5f, 0.5f);
                        this.mBeginObj.transform.position = new Vector3(gDefine.mArea.width * 0.5f, gDefine.mArea.height * 0.5f, -1f);
                        this.mBeginObj.renderer.enabled = true;
                        this.mBeginObj.transform.localScale = new Vector3(10f, 10f, 10f);
                        this.mBeginObj.renderer.sharedMaterial.mainTexture = tex;
                        this.mBeginObjTime = 1f;
                        this.mGameBeginStep = game.eGameBeginStep.Begin;
                    }
                    else
                    {
                        if (this.mGameBeginStep == game.eGameBeginStep.Begin)
                        {
                            Rect rect = default(Rect);
                            Texture tex = gDefine.gCImage.GetTex(gDefine.gStartIcon, ref rect);
                            if (this.mBeginObj == null)
                            {
                                this.mBeginObj = gDefine.mObjManager.GetObj(tex, tex.GetHashCode(), 0.5f, 0.5f);
                            }
                            gDefine.SetObjTexUV(this.mBeginObj, new Vector2(rect.width * 90f / rect.height, 90f), rect, 0f, false, 0.5f, 0.5f);
                            this.mBeginObj.transform.position = new Vector3(gDefine.mArea.width * 0.5f, gDefine.mArea.height * 0.5f, -1f);
                            this.mBeginObj.renderer.enabled = true;
                            this.mBeginObj.transform.localScale = new Vector3(10f, 10f, 10f);
                            this.mBeginObj.renderer.sharedMaterial.mainTexture = tex;
                            this.mBeginObjTime = 1f;
                            this.mGameBeginStep = game.eGameBeginStep.InGame;
                        }
                        else
                        {
                            if (this.mGameBeginStep == game.eGameBeginStep.InGame)
                            {
                                this.mGameBeginStep = game.eGameBeginStep.Null;
                                gDefine.gGamePause = false;
                                this.mBeginObj.renderer.enabled = false;
                                gDefine.gSE.CreateImageSe(null, this.mDingZi0Obj.transform.position, gDefine.gBrowSEImage, true, false, 1f, 4f);
                            }
                        }
                    }
                }
            }
            // This shared tail sets the timing actually used: each new image starts at scale 4
            // with 1.05 s on the timer, or 1.35 s when the step has become Two, which is while "3"
            // is shown.
            this.mBeginObj.transform.localScale = new Vector3(4f, 4f, 4f);
            this.mBeginObjTime = 1.05f;
            // After the countdown the timer is forced negative and nothing further is scheduled.
            if (this.mGameBeginStep == game.eGameBeginStep.Null)
            {
                this.mBeginObjTime = -1f;
                return;
            }
            if (this.mGameBeginStep == game.eGameBeginStep.Two)
            {
                this.mBeginObjTime = 1.35f;
                return;
            }
        }
        else
        {
            // Between expiries the image pops down from its large size to scale 1 over 0.15 s,
            // then holds at scale 1.
            if (this.mBeginObjTime < 0.9f)
            {
                this.mBeginObj.transform.localScale = new Vector3(1f, 1f, 1f);
            }
            else
            {
                if (this.mBeginObjTime < 1.2f && this.mGameBeginStep == game.eGameBeginStep.Two)
                {
                    this.mBeginObj.transform.localScale = new Vector3(1f, 1f, 1f);
                }
                else
                {
                    // Scale runs from 5 down to 1 over the pop window. Example: at 0.975 s, (0.975
                    // − 0.9) / 0.15 = 0.5, so the scale is 1 + 2 = 3. The "3" image uses the
                    // 1.2..1.35 window instead.
                    float shrink = (this.mBeginObjTime - 0.9f) / 0.15f;
                    if (this.mGameBeginStep == game.eGameBeginStep.Two)
                    {
                        shrink = (this.mBeginObjTime - 1.2f) / 0.15f;
                    }
                    float scale = 1f + 4f * shrink;
                    this.mBeginObj.transform.localScale = new Vector3(scale, scale, scale);
                }
            }
            this.mBeginObj.renderer.enabled = true;
            return;
        }
    }

    /// <summary>
    /// Redraws the border lines. A line is drawn on each edge where a tile's covered state differs
    /// from its neighbor below (j-1) or to its left (i-1). Example: (3,5) covered and (3,4)
    /// uncovered gives a line from (3s,5s) to (4s,5s), where s is mPartSize. Edges along row 0 and
    /// column 0 never get a line.
    /// </summary>
    public void CheckFrame()
    {
        this.ClearFrameLine();
        for (int i = 0; i < gDefine.mPartXNum; i++)
        {
            for (int j = 0; j < gDefine.mPartYNum; j++)
            {
                int index = i + j * gDefine.mPartXNum;
                float x = (float)i * gDefine.mPartSize;
                float y = (float)j * gDefine.mPartSize;
                if (this.mMaskObj[index].renderer.enabled)
                {
                    if (j >= 1)
                    {
                        if (!this.mMaskObj[i + (j - 1) * gDefine.mPartXNum].renderer.enabled)
                        {
                            this.AddLine(x, y, x + gDefine.mPartSize, y);
                        }
                    }
                    if (i >= 1)
                    {
                        if (!this.mMaskObj[i - 1 + j * gDefine.mPartXNum].renderer.enabled)
                        {
                            this.AddLine(x, y, x, y + gDefine.mPartSize);
                        }
                    }
                }
                else
                {
                    if (j >= 1)
                    {
                        if (this.mMaskObj[i + (j - 1) * gDefine.mPartXNum].renderer.enabled)
                        {
                            this.AddLine(x, y, x + gDefine.mPartSize, y);
                        }
                    }
                    if (i >= 1)
                    {
                        if (this.mMaskObj[i - 1 + j * gDefine.mPartXNum].renderer.enabled)
                        {
                            this.AddLine(x, y, x, y + gDefine.mPartSize);
                        }
                    }
                }
            }
        }
    }
    /// <summary>
    /// Hides the stage's visuals and clears blocks, NPCs, path lines and border lines. The null
    /// checks skip objects that Begin has not created yet. mIsInGame is left unchanged.
    /// </summary>
    public void CloseAll()
    {
        if (this.mDingZi0Obj != null)
        {
            this.mDingZi0Obj.renderer.enabled = false;
        }
        if (this.mFrameObj != null)
        {
            this.mFrameObj.renderer.enabled = false;
        }
        if (this.mSisterTexObj != null)
        {
            this.mSisterTexObj.renderer.enabled = false;
        }
        if (this.mMaskObj != null)
        {
            for (int i = 0; i < this.mMaskObj.Length; i++)
            {
                this.mMaskObj[i].renderer.enabled = false;
            }
        }
        if (this.mBackTexObj != null)
        {
            this.mBackTexObj.renderer.enabled = false;
        }
        gDefine.gBlock.Clear();
        gDefine.gNpc.ClearNpc(false);
        this.ClearPathLine();
        this.ClearFrameLine();
    }
}
