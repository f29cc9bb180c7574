/*
 * Drives a retained GUI built from uinode trees. CUIActionData entries animate one node's rect,
 * font size, progress width or image over time, and CUIAction holds the list of entries that
 * uiManager advances at the start of each OnGUI pass. uiManager keeps the registered root nodes,
 * floating fading tips and a button-lock level. It draws every visible node with that lock,
 * forcing it to 100 while the card tip is open or until Update has counted down 0.6 seconds after
 * an unlock. ui_ChooseSprite and ui_BigTip are modal panels that load their layout XML on first
 * use, register a full-screen dim backdrop with the manager, raise the lock to 1 while shown and
 * rebuild their content on every Show.
 */
using UnityEngine;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System;

public class CUIActionData
{
	/// <summary>
	/// Picks which interpolation Update runs each frame and which final state it writes when the
	/// duration ends; ChageTex has no per-frame step and only swaps the image at the end.
	/// </summary>
	public enum eAct
	{
		eAct_ZoomIn,
		eAct_Move,
		eAct_ZoomOut,
		eAct_Breath,
		eAct_Zoom,
		eAct_ChageTex,
		eAct_ChageProgress,
		eAct_MoveTo,
	}
	
    /// <summary>
    /// Node being animated; the effects write its mCurRect, style font size, mComImageId or
    /// mCurPercWidth, never its mRect.
    /// </summary>
    public uinode n;
    // move
    public Rect oriSize;
    /// <summary>
    /// The other end of the curve: the offset rect for Move, the scaled size for ZoomIn and
    /// ZoomOut, and the starting rect for Zoom.
    /// </summary>
    public Rect BigSize;
    // action
    public float t;
    /// <summary>
    /// Duration in seconds; Breath sets it to 10000000 so its wrapped t never reaches it and the
    /// effect runs until Clear removes it.
    /// </summary>
    public float lastt;
    public UIActionCallBack callbackFunc;
	
	/// <summary>
	/// Breath key frames: a wider-and-shorter and a narrower-and-taller copy of oriSize, each
	/// centred on it; breathZoomt is the length of one full cycle.
	/// </summary>
	public Rect breathZoomOutXSize;
	public Rect breathZoomOutYSize;
	public float breathZoomt;
	
	/// <summary>
	/// Start and end values for ChageProgress, written to the node's mCurPercWidth.
	/// </summary>
	public float perc0;
	public float perc1;
	
	public int imageid;
	
	/// <summary>
	/// MoveTo start and end rects; only their x and y are used.
	/// </summary>
	public Rect oldPos;
	public Rect newPos;
	
	public eAct mCurAct;
	public CUIActionData()
	{
		
	}
	
	/// <summary>
	/// Advances time by dt, then runs either the one end pass or one interpolation step; the end
	/// pass returns early, so no interpolation runs on the frame the effect finishes.
	/// </summary>
	public void Update(float dt)
	{
		t += dt;
		// On crossing the duration, t is clamped so any t/lastt below reads exactly 1, and the
		// node is snapped to the exact end state rather than left on the last interpolated frame.
		if(t >= lastt)
		{
			t = lastt;
			// call back
			if(callbackFunc != null)
			{
				// The callback runs before the end-state writes below, so it sees the last
				// interpolated rect, and anything it sets on mCurRect for Move, ZoomIn, ZoomOut,
				// Zoom or MoveTo is overwritten right after.
				callbackFunc(n);
				// Nulled so it fires once: CUIAction.Update gives an entry one more Update in the
				// pass that removes it, and that call reaches this branch again.
				callbackFunc = null;
			}
			// test change image id;
			if(mCurAct == eAct.eAct_ChageTex)
			{
				// ChageTex changes nothing during its duration, so t acts purely as a delay before
				// this image swap.
				n.mComImageId = imageid;
				n.UpdateState();
			}
			if(mCurAct == eAct.eAct_Move)
			{
				// Move's curve runs from BigSize back to oriSize, so it ends on the position the
				// node had when the effect was added.
				n.mCurRect.x = oriSize.x;
				n.mCurRect.y = oriSize.y;
				n.ReClcPos(gDefine.CalcUIScale(), true, true);
			}
			if(mCurAct == eAct.eAct_ChageProgress)
			{
				n.mCurPercWidth = perc1;
			}
			if(mCurAct == eAct.eAct_ZoomIn || mCurAct == eAct.eAct_ZoomOut)
			{
				// ZoomIn and ZoomOut both end on the rect the node had when the effect was added;
				// the font size is not touched here.
				n.mCurRect.width = oriSize.width;
				n.mCurRect.height = oriSize.height;
				n.mCurRect.x = oriSize.x;
				n.mCurRect.y = oriSize.y;
				n.ReClcPos(gDefine.CalcUIScale(), true, false);
			}
			// A plain zoom ends on its target, the scaled rect, run once at the full fraction.
			if(mCurAct == eAct.eAct_Zoom)
				UpdateZoom();
			if(mCurAct == eAct.eAct_MoveTo)
			{
				float per = t / lastt;
				n.mCurRect.x = newPos.x;
				n.mCurRect.y = newPos.y;
				n.ReClcPos(gDefine.CalcUIScale(), true, true);
			}
			return;
		}
        // Per-frame dispatch; ChageTex has no step, so it only waits for its end.
        if(mCurAct == eAct.eAct_ZoomIn)
        	UpdateZoomIn();
        else if(mCurAct == eAct.eAct_Move)
        	UpdateMove();
		else if(mCurAct == eAct.eAct_ZoomOut)
			UpdateZoomOut();
		else if(mCurAct == eAct.eAct_Breath)
			UpdateBreath();
		else if(mCurAct == eAct.eAct_Zoom)
			UpdateZoom();
		else if(mCurAct == eAct.eAct_ChageProgress)
			UpdateProgress();
		else if(mCurAct == eAct.eAct_MoveTo)
			UpdateMoveTo();
        
	}
	
	/// <summary>
	/// Linear from oldPos to newPos with per rising from 0 to 1; oldPos.x 100, newPos.x 300 at a
	/// quarter of lastt gives x = 150.
	/// </summary>
	void UpdateMoveTo()
	{
		float per = t / lastt;
		n.mCurRect.x = oldPos.x + (newPos.x - oldPos.x) * per;
		n.mCurRect.y = oldPos.y + (newPos.y - oldPos.y) * per;
		n.ReClcPos(gDefine.CalcUIScale(), true, true);
	}
	
	/// <summary>
	/// Example: perc0 0.2 and perc1 1.0 halfway through give 0.6.
	/// </summary>
	void UpdateProgress()
	{
		float per = t / lastt;
		n.mCurPercWidth = perc0 + (perc1 - perc0) * per;
	}
	
	/// <summary>
	/// per falls from 1 to 0, so the size moves from BigSize, the rect at start, to oriSize, the
	/// scaled rect, around oriSize's centre. Font follows height relative to BigSize.height: with
	/// scale 0.5 and mCurFontSize 28 the font ends at 14.
	/// </summary>
	void UpdateZoom()
	{
		float per = 1.0f-t / lastt;
		n.mCurRect.width = oriSize.width + (BigSize.width - oriSize.width) * per;
		n.mCurRect.height = oriSize.height + (BigSize.height - oriSize.height) * per;
		n.mCurRect.x = oriSize.x + oriSize.width*0.5f - n.mCurRect.width * 0.5f;
		n.mCurRect.y = oriSize.y + oriSize.height*0.5f - n.mCurRect.height * 0.5f;
		n.ReClcPos(gDefine.CalcUIScale(), true, false);
		n.mStyle.fontSize = (int)((float)n.mCurFontSize * n.mCurRect.height / BigSize.height);
	}
	
	/// <summary>
	/// Same curve as UpdateZoom, shrinking from the enlarged BigSize back to oriSize; only
	/// BigSize's width and height are needed because x and y are recomputed around oriSize's
	/// centre. Font follows height against oriSize.height, so scale 2 with mCurFontSize 28 starts
	/// near 56 and ends near 28.
	/// </summary>
	void UpdateZoomIn()
	{
		float per = 1.0f-t / lastt;
		n.mCurRect.width = oriSize.width + (BigSize.width - oriSize.width) * per;
		n.mCurRect.height = oriSize.height + (BigSize.height - oriSize.height) * per;
		n.mCurRect.x = oriSize.x + oriSize.width*0.5f - n.mCurRect.width * 0.5f;
		n.mCurRect.y = oriSize.y + oriSize.height*0.5f - n.mCurRect.height * 0.5f;
		n.ReClcPos(gDefine.CalcUIScale(), true, false);
		n.mStyle.fontSize = (int)((float)n.mCurFontSize * n.mCurRect.height / oriSize.height);
	}
	
	/// <summary>
	/// Same size curve as UpdateZoomIn without font scaling; it shrinks into place for scale above
	/// 1 and grows into place for scale below 1.
	/// </summary>
	void UpdateZoomOut()
	{
		float per = 1.0f-t / lastt;
		n.mCurRect.width = oriSize.width + (BigSize.width - oriSize.width) * per;
		n.mCurRect.height = oriSize.height + (BigSize.height - oriSize.height) * per;
		n.mCurRect.x = oriSize.x + oriSize.width*0.5f - n.mCurRect.width * 0.5f;
		n.mCurRect.y = oriSize.y + oriSize.height*0.5f - n.mCurRect.height * 0.5f;
		n.ReClcPos(gDefine.CalcUIScale(), true, false);
	}
	
	/// <summary>
	/// per falls from 1 to 0, so the node starts at the offset rect BigSize and slides back to
	/// oriSize; with offx 100 and half the time gone, x is oriSize.x + 50.
	/// </summary>
	void UpdateMove()
	{
        float per = 1.0f-t / lastt;
        n.mCurRect.x = (BigSize.x - oriSize.x) * per + oriSize.x;
        n.mCurRect.y = (BigSize.y - oriSize.y) * per + oriSize.y;
        n.ReClcPos(gDefine.CalcUIScale(), true, true);
	}
	
	/// <summary>
	/// Four equal quarters of breathZoomt: wide frame to oriSize, oriSize to tall frame, tall frame
	/// to oriSize, oriSize to wide frame, so the cycle ends where it starts. With breathZoomt 2, t
	/// 0.75 lies in the second quarter at per 0.5, halfway from oriSize to the tall frame.
	/// </summary>
	void UpdateBreath()
	{
		// Wrapping keeps each quarter's per within 0..1 and keeps t below lastt, so Update's end
		// branch is not taken for this action.
		t %= breathZoomt;
		float per = 1.0f;
		if(t < breathZoomt * 0.25f) // 0 -> 1
		{
			// zoom out x
			per = t / (breathZoomt * 0.25f);
			n.mCurRect.x = (oriSize.x - breathZoomOutXSize.x) * per + breathZoomOutXSize.x;
			n.mCurRect.y = (oriSize.y - breathZoomOutXSize.y) * per + breathZoomOutXSize.y;
			n.mCurRect.width = (oriSize.width - breathZoomOutXSize.width) * per + breathZoomOutXSize.width;
			n.mCurRect.height = (oriSize.height - breathZoomOutXSize.height) * per + breathZoomOutXSize.height;
		}
		else if(t < breathZoomt*0.5f) // 1 -> 2
		{
			// zoom out y
			per = (t - breathZoomt * 0.25f) / (breathZoomt*0.25f);
			n.mCurRect.x = (breathZoomOutYSize.x - oriSize.x) * per + oriSize.x;
			n.mCurRect.y = (breathZoomOutYSize.y - oriSize.y) * per + oriSize.y;
			n.mCurRect.width = (breathZoomOutYSize.width - oriSize.width) * per + oriSize.width;
			n.mCurRect.height = (breathZoomOutYSize.height - oriSize.height) * per + oriSize.height;
		}
		else if(t < breathZoomt*0.75f) // 2 -> 3
		{
			// zoom in
			per = (t - breathZoomt * 0.5f) / (breathZoomt*0.25f);
			n.mCurRect.x = (oriSize.x - breathZoomOutYSize.x) * per + breathZoomOutYSize.x;
			n.mCurRect.y = (oriSize.y - breathZoomOutYSize.y) * per + breathZoomOutYSize.y;
			n.mCurRect.width = (oriSize.width - breathZoomOutYSize.width) * per + breathZoomOutYSize.width;
			n.mCurRect.height = (oriSize.height - breathZoomOutYSize.height) * per + breathZoomOutYSize.height;
		}	
		else // 3 -> 0
		{
			// zoom out to 0
			per = (t - breathZoomt * 0.75f) / (breathZoomt*0.25f);
			n.mCurRect.x = (breathZoomOutXSize.x - oriSize.x) * per + oriSize.x;
			n.mCurRect.y = (breathZoomOutXSize.y - oriSize.y) * per + oriSize.y;
			n.mCurRect.width = (breathZoomOutXSize.width - oriSize.width) * per + oriSize.width;
			n.mCurRect.height = (breathZoomOutXSize.height - oriSize.height) * per + oriSize.height;
		}
		// Font tracks height against oriSize.height, so text swells and shrinks with the vertical
		// swing.
		n.mStyle.fontSize = (int)((float)n.mCurFontSize * n.mCurRect.height / oriSize.height);
		n.ReClcPos(gDefine.CalcUIScale(), true, true);
	}
}

/// <summary>
/// Unordered list of running effects; several entries may target the same node and all run, and in
/// one pass a later entry's writes overwrite an earlier one's because they run in list order.
/// </summary>
public class CUIAction
{
    List<CUIActionData> mData = new List<CUIActionData>();
    public CUIAction()
    {
    	
    }
    // base
    public void Clear(uinode n)
    {        
        // Removes every effect on n, finished or not, without firing callbacks; stepping i back
        // after RemoveAt stops the entry that shifts into slot i from being skipped.
        for (int i = 0; i < mData.Count; i++)
        {                    
            if (mData[i].n == n)
            {
                mData.RemoveAt(i);
                i--;
            }
        }
    }
    
    /// <summary>
    /// Offsets are relative to the node's rect at the time of the call: xoff 50 from x 100 targets
    /// x 150.
    /// </summary>
    public void AddEffectMoveTo(uinode n, float xoff, float yoff, float t, UIActionCallBack func)
    {
    	CUIActionData data = new CUIActionData();
    	data.mCurAct = CUIActionData.eAct.eAct_MoveTo;
    	data.n = n;
    	data.oldPos = n.mCurRect;
    	data.newPos = n.mCurRect;
    	data.newPos.x += xoff;
    	data.newPos.y += yoff;
    	data.lastt = t;
    	data.t = 0;
    	data.callbackFunc = func;
    	
    	mData.Add(data);
    }
    
    /// <summary>
    /// No callback is taken; perc and percend are the start and end values.
    /// </summary>
    public void AddEffectProgressBar(uinode n, float perc, float percend, float t)
    {
    	CUIActionData data = new CUIActionData();
    	data.mCurAct = CUIActionData.eAct.eAct_ChageProgress;
    	data.n = n;
    	data.lastt = t;
    	data.t = 0;
    	data.perc0 = perc;
    	data.perc1 = percend;
        // 加入动作queue 
        mData.Add(data);   	
    }
    
    /// <summary>
    /// Schedules an image swap t seconds from now; nothing moves in between.
    /// </summary>
    public void AddEffectChangeTex(uinode n, float t, int imageid)
    {
    	CUIActionData data = new CUIActionData();
    	data.mCurAct = CUIActionData.eAct.eAct_ChageTex;
    	data.n = n;
    	data.lastt = t;
    	data.t = 0;
    	data.imageid = imageid;
    	data.callbackFunc = null;
        // 加入动作queue 
        mData.Add(data);   	
    }
        
    /// <summary>
    /// Unlike ZoomIn and ZoomOut, the current rect is the start and the scaled rect, centred on the
    /// same point, is where the node is left. Example: a 100x40 rect at (0,0) with scale 0.5 ends
    /// as 50x20 at (25,10).
    /// </summary>
    public void AddEffectZoom(uinode n, float t, float scale, UIActionCallBack func = null)
    {               
    	CUIActionData data = new CUIActionData();
    	data.mCurAct = CUIActionData.eAct.eAct_Zoom;
    	data.n = n;
    	data.lastt =t;
    	data.t = 0;        
        // zomm
        data.BigSize = n.mCurRect;
        data.oriSize.width = data.BigSize.width * scale;
        data.oriSize.height = data.BigSize.height * scale;
        data.oriSize.x = n.mCurRect.x + n.mCurRect.width/2 - data.oriSize.width/2;
        data.oriSize.y = n.mCurRect.y + n.mCurRect.height/2 - data.oriSize.height/2;
        // 回调
        data.callbackFunc = func;
        // 加入动作queue 
        mData.Add(data);
    }

    /// <summary>
    /// The current rect is where the node ends; it starts at scale times that size around the same
    /// centre, so scale above 1 shrinks it into place.
    /// </summary>
    public void AddEffectZoomIn(uinode n, float t, float scale, UIActionCallBack func = null)
    {               
    	CUIActionData data = new CUIActionData();
    	data.mCurAct = CUIActionData.eAct.eAct_ZoomIn;
    	data.n = n;
    	data.lastt =t;
    	data.t = 0;
        data.oriSize = n.mCurRect;
        data.BigSize.width = data.oriSize.width * scale;
        data.BigSize.height = data.oriSize.height * scale;
        // 回调
        data.callbackFunc = func;
        // 加入动作queue 
        mData.Add(data);
    }
    
	/// <summary>
	/// Set up exactly like AddEffectZoomIn; the two differ only in that UpdateZoomOut leaves the
	/// font alone.
	/// </summary>
	public void AddEffectZoomOut(uinode n, float t, float scale, UIActionCallBack func = null)
	{
		CUIActionData data = new CUIActionData();
    	data.mCurAct = CUIActionData.eAct.eAct_ZoomOut;
    	data.n = n;
    	data.lastt =t;
    	data.t = 0;
        data.oriSize = n.mCurRect;
        data.BigSize.width = data.oriSize.width * scale;
        data.BigSize.height = data.oriSize.height * scale;
        // 回调
        data.callbackFunc = func;
        // 加入动作queue 
        mData.Add(data);
	}
    
    /// <summary>
    /// The node jumps to its rect plus (offx, offy) on the first update and slides back to where it
    /// is now; the callback fires before the final snap to the original position.
    /// </summary>
    public void AddEffectMove(uinode n, float t, float offx, float offy, UIActionCallBack func = null)
    {   
    	CUIActionData data = new CUIActionData();
    	data.mCurAct = CUIActionData.eAct.eAct_Move;
    	data.n = n;
    	data.lastt =t;
    	data.t = 0;
    	// pos
    	data.oriSize = n.mCurRect;
        data.BigSize = data.oriSize;
        data.BigSize.x += offx;
        data.BigSize.y += offy;
        // 回调
        data.callbackFunc = func;
        // 加入动作queue 
        mData.Add(data);
    }
    
    /// <summary>
    /// Starts halfway into a cycle (t = T/2), in the tall-to-original quarter, and loops until
    /// Clear removes it. offx 4 widens the wide frame by 8 while moving x by 4, so the centre stays
    /// put; the entry is returned to the caller.
    /// </summary>
    public CUIActionData AddEffectBreath(uinode n, float t, float offx, float offy)
    {
    	CUIActionData data = new CUIActionData();
    	data.mCurAct = CUIActionData.eAct.eAct_Breath;
    	data.n = n;
    	data.breathZoomt =t;
    	data.lastt =10000000;
    	data.t = t * 0.5f;
    	// pos
    	data.oriSize = n.mCurRect;
        
        data.breathZoomOutXSize = data.oriSize;
        data.breathZoomOutXSize.x -= offx;
        data.breathZoomOutXSize.width += 2 * offx;
        data.breathZoomOutXSize.y += offy;
        data.breathZoomOutXSize.height -= 2 * offy;
        
        data.breathZoomOutYSize = data.oriSize;
        data.breathZoomOutYSize.x += offx;
        data.breathZoomOutYSize.width -= 2 * offx;
        data.breathZoomOutYSize.y -= offy;
        data.breathZoomOutYSize.height += 2 * offy;
        
        data.BigSize.x += offx;
        data.BigSize.y += offy;
        
        // 回调
        data.callbackFunc = null;
        // 加入动作queue 
        mData.Add(data);
        
        return data;
    }
    
    // call back
    public void Update()
    {
        // An entry whose t reached lastt on an earlier pass is dropped here, and the local
        // reference still gets one more Update, which repeats the end snap without the callback.
        for(int i = 0; i < mData.Count; i++)
        {
        	CUIActionData data = mData[i];
        	if(data.t >= data.lastt)
        	{
        		mData.RemoveAt(i);
        		i--;
        	}
        	data.Update(Time.deltaTime);
        }
    }
}

/// <summary>
/// Floating text that waits sleep seconds without being drawn, then rises and fades over about a
/// second as alpha drops by one per second; once alpha falls below 0 it hides its node, which is
/// uiManager.OnGUI's signal to drop it.
/// </summary>
public class CTip
{
	public uinode n;
	public float alpha;
	public float sleep;
	
	public CTip()
	{
		
	}
	
	public void OnGUI()
	{
		if(sleep > 0)
		{
			sleep -= Time.deltaTime;
			return;
		}
		alpha -= Time.deltaTime;
		if(alpha < 0)
		{
			n.mVisible = false;
			return;
		}
		// Rises 60 units per second scaled by the UI scale, so over the one-second fade it climbs
		// about 60 times that scale.
		n.mCurRect.y -=  60 * gDefine.CalcUIScale()* Time.deltaTime;
		n.mColorA = alpha;
		
		n.OnGUI(0, false);
		
	}
}

public class uiManager
{
    public GUISkin mSkin;
    /// <summary>
    /// Current modal depth handed to every node's OnGUI; SetLockButtonLvL only raises it and
    /// UnLockButtonLvl only lowers it by one from the matching level.
    /// </summary>
    public int mButtonLockLvL = 0;

    List<CTip> mTip = new List<CTip>();
    public CUIAction mUIAction = new CUIAction();
    /// <summary>
    /// Root nodes drawn first on each OnGUI; the mDictLVL2 nodes are drawn after them, so they draw
    /// over them.
    /// </summary>
    ArrayList mDict = new ArrayList();

    ArrayList mDictLVL2 = new ArrayList();
    public ui_CardTip mCardTip = new ui_CardTip();
    /// <summary>
    /// Seconds left during which every node is drawn with lock 100; each UnLockButtonLvl call sets
    /// it to 0.6 and Update counts it down, possibly below zero.
    /// </summary>
    float UnlockCoolDown = 0;
    
    public uiManager()
    {
    	
    }
    
	/// <summary>
	/// Builds a 256x64 text node with anchor 4, converts it to screen space with CalcUIPos, scales
	/// it and queues it as a tip drawn after all panels; delayt is how long it waits undrawn before
	/// appearing at full alpha and fading.
	/// </summary>
	public void AddTip(string text, float r = 1, float g = 1, float b = 1, float delayt = 0.5f)
	{
		CTip tip = new CTip();
		tip.alpha = 1;
		tip.n = new uinode();
        tip.n.mComImageId = -1;
		tip.n.mText = text;
		tip.n.mRect = new UnityEngine.Rect(0, 0, 256, 64);        
        tip.n.mAnchor = 4;
		tip.n.mFontSize = 28;
		tip.n.mColorR = r;
		tip.n.mColorG = g;
		tip.n.mColorB = b;
		tip.sleep = delayt;
		
        Rect r2 = gDefine.CalcUIPos(tip.n.mRect, true, true);
        tip.n.mCurRect = r2;
		tip.n.ReClcPos(gDefine.CalcUIScale(), true, false);
        
		tip.n.UpdateState();
		mTip.Add(tip);
	}
	
	/// <summary>
	/// Same as AddTip but placed in screen coordinates, centred horizontally on x with its top at
	/// y; x 400 with a rect 256 wide after CalcUIPos gives a left edge of 272.
	/// </summary>
	public void AddTipEX(string text, float x, float y, float r = 1, float g = 1, float b = 1,  float delayt = 0.5f)
	{
		CTip tip = new CTip();
		tip.alpha = 1;
		tip.n = new uinode();
        tip.n.mComImageId = -1;
		tip.n.mRect = new UnityEngine.Rect(0, 0, 256, 64);
		tip.n.mText = text;
        tip.n.mAnchor = 4;
		tip.n.mFontSize = 28;
		tip.n.mColorR = r;
		tip.n.mColorG = g;
		tip.n.mColorB = b;
		tip.sleep = delayt;
		
        Rect r2 = gDefine.CalcUIPos(tip.n.mRect, true, true);
        tip.n.mCurRect = r2;
        
        tip.n.mCurRect.x = x - tip.n.mCurRect.width/2;
        tip.n.mCurRect.y = y;
		tip.n.ReClcPos(gDefine.CalcUIScale(), true, false);
        
		tip.n.UpdateState();
		mTip.Add(tip);
	}
	
	public int GetLockButtonLvL()
	{
	    return mButtonLockLvL;
	}
	
	/// <summary>
	/// Only raises: a request at or above the current level takes effect and a lower one is
	/// ignored, so requesting 1 while at 2 leaves 2.
	/// </summary>
	public void SetLockButtonLvL(int lvl)
	{
	    if(mButtonLockLvL <= lvl)
			mButtonLockLvL = lvl;
	}
	
	/// <summary>
	/// Lowers by exactly one, and only when the given level is the current one: at level 2,
	/// unlocking 1 leaves it at 2. The cool-down restarts even when nothing changes.
	/// </summary>
	public void UnLockButtonLvl(int lvl)
	{
	    if (mButtonLockLvL > 0 && mButtonLockLvL == lvl)
	    {
		    mButtonLockLvL--;
		}
		UnlockCoolDown = 0.6f;
	}
	
	public void AddUinodeLVL2(uinode n)
    {
        mDictLVL2.Add(n);
    }
	
    public void AddUinode(uinode n)
    {
        mDict.Add(n);
    }
	
	public void DelUinode(uinode n)
	{
		mDict.Remove(n);
	}

    /// <summary>
    /// Advances animations first so this pass draws their new state, then draws the registered
    /// nodes, the game drop and card map UIs, the tips and finally the card tip backdrop, each
    /// drawing over the ones before.
    /// </summary>
    public void OnGUI()
    {
      	mUIAction.Update();
       
        GUI.skin = mSkin;
        int mLock = mButtonLockLvL;
        // While the card tip is open, every other node gets lock 100 and the card tip's own back
        // is drawn last with lock 0.
        if(mCardTip.IsVisible())
            mLock = 100;
        foreach (uinode n in mDict)
        {
            // Checked per node but it only ever raises mLock, so while the cool-down is positive
            // every node in both lists gets 100.
            if(UnlockCoolDown > 0)
                mLock = 100;
            if (n != null && n.mVisible)
                n.OnGUI(mLock);
        }
        foreach (uinode n in mDictLVL2)
        {  
        	if(UnlockCoolDown > 0)
                mLock = 100;          
            if (n.mVisible)
                n.OnGUI(mLock);           
        }
        gDefine.gGameDropUI.OnGUI();
        gDefine.gCardmapUI.OnGUI();
        
       
		// Hidden tips are removed; the decrement keeps the next tip from being skipped after
		// RemoveAt.
		for(int i = 0; i < mTip.Count; i++)
		{
			if(mTip[i].n.mVisible)
				mTip[i].OnGUI();
			else 
			{
				mTip.RemoveAt(i);
				i--;
			}
		}
		
		if(mCardTip.IsVisible())
			mCardTip.mBack.OnGUI(0);
    }
	
	/// <summary>
	/// Reads a layout from a Resources TextAsset under uidata/, takes the first child of the Root
	/// element as the top node and builds the uinode tree at scale 1; it returns null when Root has
	/// no child, and callers place the tree later with CalcUIPos and ReClcPos.
	/// </summary>
	public uinode LoadInGame(string name)
	{
		XmlDocument doc = new XmlDocument();
		string pathname = "uidata/" + name;		
		TextAsset text = (TextAsset)Resources.Load(pathname);
		doc.LoadXml(text.text);
		XmlElement Root = (XmlElement)doc.SelectSingleNode("Root").FirstChild;
		if (Root != null)
        {
			uinode  node = new uinode();
            node.Load(ref Root);
            node.ReClcPos(1.0f);
			return node;
        }
		return null;
	}

    /// <summary>
    /// Parses like LoadInGame but from a file under persistentDataPath in the format Save writes;
    /// with XmlResolver null, external DTDs and entities are not resolved.
    /// </summary>
    public uinode Load(string pathname)
    {
        String szPath = Application.persistentDataPath + "/" + pathname;
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        doc.Load(szPath);
        XmlElement Root = (XmlElement)doc.SelectSingleNode("Root").FirstChild;
        if (Root != null)
        {
			uinode  node = new uinode();
            node.Load(ref Root);            
            node.ReClcPos(1.0f);
			return node;
        }
        return null;
    }

    /// <summary>
    /// Writes n under a new Root element so Load can read it back through Root's first child; with
    /// n null an empty Root is saved, which Load then returns as null.
    /// </summary>
    public void Save(string pathname, uinode n)
    {
        String szPath = Application.persistentDataPath + "/" + pathname;
        Debug.Log(szPath);

        XmlDocument doc = new XmlDocument();
        XmlElement Root = doc.CreateElement("Root");
        doc.AppendChild(Root);
        if (n != null)
        {
            n.Save(ref Root, ref doc);
        }
        doc.Save(szPath);
    }

    /// <summary>
    /// Counts the unlock cool-down down once per call and ticks the card tip.
    /// </summary>
    public void Update()
    {
    	UnlockCoolDown -= Time.deltaTime;
    	mCardTip.Update();
    }
}

/// <summary>
/// Modal sprite picker: mSpriteId is the sprite on view, stepped within 1 to 3 by the arrow
/// buttons, while gDefine.gCurSpriteId changes only when a choice is confirmed. The mIsFrom flags
/// record which screen opened it so closing or choosing can reopen that screen.
/// </summary>
public class ui_ChooseSprite
{
    uinode mBack;
    public uinode mNode = null;
    /// <summary>
    /// Set by the arrow buttons; Update consumes it by calling Show, which redraws the panel for
    /// the new mSpriteId.
    /// </summary>
    public bool mChange = false;
    
    public int mSpriteId;
    
    public bool mIsFromLvLUp = false;
    public bool mIsFromMain = false;
    public bool mIsFromPrepare = false;

    /// <summary>
    /// Starts from the active sprite and clears the origin flags; if none is set afterwards,
    /// closing falls back to the prepare screen and choosing reopens no screen.
    /// </summary>
    public void ReClear()
    {
        mSpriteId = gDefine.gCurSpriteId;
        mIsFromLvLUp = false;
        mIsFromMain = false;
        mIsFromPrepare = false;
    }
    
    public bool IsVisible()
    {
    	if(mBack == null)
    		return false;
    	return mBack.mVisible;
    }

    /// <summary>
    /// Button ids: 1 closes, 4 and 40 confirm the sprite on view, and 12 and 13 step the view.
    /// Sprite 1 is always accepted, sprite 2 must pass a level-table check, and sprite 3 needs
    /// prior ownership or 1000 money and 100 red crystal, paid once.
    /// </summary>
    public void CallBack(int id, ref uinode node)
    {
    	if(id == 1)
    	{
    		Show(false);
            if(mIsFromLvLUp)
            {
                gDefine.gGrowUpUI.Show();
            }
            else if(mIsFromMain)
            {
                gDefine.mMainUI.Show();
            }
            else if(mIsFromPrepare)
            {
                gDefine.gPrepareUI.Show();
            }else{
            	gDefine.gPrepareUI.Show();
            }
    	}
    	else if(id == 4)
    	{
    		if(mSpriteId == 1)
    		{
    			// 精灵燃烧可用
    			gDefine.gCurSpriteId = mSpriteId;
    			Show(false);
    			if(mIsFromLvLUp)
    	        {
    	            gDefine.gGrowUpUI.mChange = true;
    	            gDefine.gGrowUpUI.Show();
    	        }
    	        else if(mIsFromMain)
    	        {
    	            gDefine.mMainUI.mChange = true;
    	            gDefine.mMainUI.Show();
    	        }
    	        else if(mIsFromPrepare)
    	        {
    	            gDefine.gPrepareUI.mChange = true;
    	            gDefine.gPrepareUI.Show();
    	        }
    		}
    		else if(mSpriteId == 2)
    		{
    			// 检测精灵是否可用
    			CSaveSprite sp = gDefine.gPlayerData.GetSprite(1);
    			CResSpriteLvLData lvdata = gDefine.gResSpritelvl.Get(mSpriteId, sp.lvl);
    			// The gate is hero 1's level (the unlock text names it), read from the resource
    			// table for the saved level, not the saved value itself.
    			if(lvdata.lvl >= 3)
    			{
    				gDefine.gCurSpriteId = mSpriteId;
	    			Show(false);
	    			if(mIsFromLvLUp)
	    	        {
	    	            gDefine.gGrowUpUI.mChange = true;
	    	            gDefine.gGrowUpUI.Show();
	    	        }
	    	        else if(mIsFromMain)
	    	        {                      
	    	            gDefine.mMainUI.mChange = true;
	    	            gDefine.mMainUI.Show();
	    	        }
	    	        else if(mIsFromPrepare)
	    	        {
	    	            gDefine.gPrepareUI.mChange = true;
	    	            gDefine.gPrepareUI.Show();
	    	        }
    			}
    			else
    			{
    				// 精灵尚未解锁
    				gDefine.gUIManager.AddTip("冰雪精灵不低于3级");
    				// Returns with the picker still open so another sprite can be chosen.
    				return;	
    			}
    		}
    		else if(mSpriteId == 3)
    		{
    			// 检测精灵是否可用 及金币水晶是否足够
    			if(!gDefine.gPlayerData.GetSprite(mSpriteId).used && (gDefine.gPlayerData.mPlayerMoney < 1000 || gDefine.gPlayerData.mPlayerRedCrystal < 100))
    			{
                    // Reached only when sprite 3 is not yet owned and either currency is short;
                    // the picker hides and the crystal shop opens, flagged so it knows where it
                    // came from.
                    Show(false);
    				gDefine.gBuyCrystalUI.Clear();
                    gDefine.gBuyCrystalUI.mIsFromChooseSprite = true;
                    gDefine.gBuyCrystalUI.Show();
    			}
    			else
    			{
    				// 扣费
    				gDefine.gCurSpriteId = mSpriteId;
    				CSaveSprite sp = gDefine.gPlayerData.GetSprite(mSpriteId);
    				// The price is charged only the first time; once used is set, choosing sprite
    				// 3 again costs nothing.
    				if(!sp.used)
    				{
    				    gDefine.gPlayerData.mPlayerMoney -= 1000;
    				    gDefine.gPlayerData.mPlayerRedCrystal -= 100;
					    sp.used = true;
    				}
    				Show(false);
	    			if(mIsFromLvLUp)
	    	        {
	    	            gDefine.gGrowUpUI.mChange = true;
	    	            gDefine.gGrowUpUI.Show();
	    	        }
	    	        else if(mIsFromMain)
	    	        {
	    	            gDefine.mMainUI.mChange = true;
	    	            gDefine.mMainUI.Show();
	    	        }
	    	        else if(mIsFromPrepare)
	    	        {
	    	            gDefine.gPrepareUI.mChange = true;
	    	            gDefine.gPrepareUI.Show();
	    	        }
    			}    			
    		}		
    	}
    	else if(id == 12)
    	{
    		// Clamped, not wrapped: at sprite 1 the left arrow does nothing.
    		if(mSpriteId > 1)
    		{
    		    mSpriteId--;
    		    mChange = true;
    		}
    	}
    	else if(id == 13)
    	{
    		// At sprite 3 the right arrow does nothing.
    		if(mSpriteId < 3)
    		{
    		    mSpriteId++;
    		    mChange = true;
    		}
    	}
    	else if(id == 40)
    	{
    		// Same rules as id 4; only the tip text for a blocked sprite 2 differs.
    		if(mSpriteId == 1)
    		{
    			// 精灵燃烧可用
    			gDefine.gCurSpriteId = mSpriteId;
    			Show(false);
    			if(mIsFromLvLUp)
    	        {
    	            gDefine.gGrowUpUI.mChange = true;
    	            gDefine.gGrowUpUI.Show();
    	        }
    	        else if(mIsFromMain)
    	        {
    	            gDefine.mMainUI.mChange = true;
    	            gDefine.mMainUI.Show();
    	        }
    	        else if(mIsFromPrepare)
    	        {
    	            gDefine.gPrepareUI.mChange = true;
    	            gDefine.gPrepareUI.Show();
    	        }
    		}
    		else if(mSpriteId == 2)
    		{
    			// 检测精灵是否可用
    			CSaveSprite sp = gDefine.gPlayerData.GetSprite(1);
    			CResSpriteLvLData lvdata = gDefine.gResSpritelvl.Get(mSpriteId, sp.lvl);
    			if(lvdata.lvl >= 3)
    			{
    				gDefine.gCurSpriteId = mSpriteId;
	    			Show(false);
	    			if(mIsFromLvLUp)
	    	        {
	    	            gDefine.gGrowUpUI.mChange = true;
	    	            gDefine.gGrowUpUI.Show();
	    	        }
	    	        else if(mIsFromMain)
	    	        {
	    	            gDefine.mMainUI.mChange = true;
	    	            gDefine.mMainUI.Show();
	    	        }
	    	        else if(mIsFromPrepare)
	    	        {
	    	            gDefine.gPrepareUI.mChange = true;
	    	            gDefine.gPrepareUI.Show();
	    	        }
    			}
    			else
    			{
    				// 精灵尚未解锁
    				gDefine.gUIManager.AddTip("非冰雪之王，不得进入");
    				return;	
    			}
    		}
    		else if(mSpriteId == 3)
    		{
    			// 检测精灵是否可用 及金币水晶是否足够
    			if(!gDefine.gPlayerData.GetSprite(mSpriteId).used && (gDefine.gPlayerData.mPlayerMoney < 1000 || gDefine.gPlayerData.mPlayerRedCrystal < 100))
    			{
                    Show(false);
    				gDefine.gBuyCrystalUI.Clear();
                    gDefine.gBuyCrystalUI.mIsFromChooseSprite = true;
                    gDefine.gBuyCrystalUI.Show();
    			}
    			else
    			{
    				// 扣费
    				gDefine.gCurSpriteId = mSpriteId;
    				CSaveSprite sp = gDefine.gPlayerData.GetSprite(mSpriteId);
    				if(!sp.used)
    				{
    				    gDefine.gPlayerData.mPlayerMoney -= 1000;
    				    gDefine.gPlayerData.mPlayerRedCrystal -= 100;
					    sp.used = true;
    				}
    				Show(false);
	    			if(mIsFromLvLUp)
	    	        {
	    	            gDefine.gGrowUpUI.mChange = true;
	    	            gDefine.gGrowUpUI.Show();
	    	        }
	    	        else if(mIsFromMain)
	    	        {
	    	            gDefine.mMainUI.mChange = true;
	    	            gDefine.mMainUI.Show();
	    	        }
	    	        else if(mIsFromPrepare)
	    	        {
	    	            gDefine.gPrepareUI.mChange = true;
	    	            gDefine.gPrepareUI.Show();
	    	        }
    			}    			
    		}
    	}
    }

    /// <summary>
    /// Loads on first call; showing refreshes all text and images and recomputes the layout each
    /// time, which makes it the refresh path for Update and ChangeResolution. Lock level 1 is
    /// raised on show and released on hide.
    /// </summary>
    public void Show(bool visible = true)
    {
        if (mNode == null)
            Load();

        // LoadInGame returns null when the layout has no top node.
        if (mNode == null)
            return;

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

    /// <summary>
    /// Hooks the five buttons to CallBack at lock level 1, the level Show raises the manager to;
    /// button 4 is also marked as the big button.
    /// </summary>
    void InitGirdButton()
    {
        uinode n;
        n = mNode.FindById(1);
        n.mCallBack = CallBack;
		n.mIsButton = true;
		n.mButtonLockLVL = 1;
		
		n = mNode.FindById(4);
        n.mCallBack = CallBack;
		n.mIsButton = true;
		n.mButtonLockLVL = 1;
        n.mIsBigButton = true;
		
		n = mNode.FindById(12);
        n.mCallBack = CallBack;
		n.mIsButton = true;
		n.mButtonLockLVL = 1;
		
		n = mNode.FindById(13);
        n.mCallBack = CallBack;
		n.mIsButton = true;
		n.mButtonLockLVL = 1;
		
		n = mNode.FindById(40);
        n.mCallBack = CallBack;
		n.mIsButton = true;
		n.mButtonLockLVL = 1;
        
	}
	
    /// <summary>
    /// Fills the panel from the saved state of the sprite on view (level, ownership), its resource
    /// row, and the level-table row for that level, which also supplies the skill level used in the
    /// description.
    /// </summary>
    void ReSetParam()
    {
    	uinode n;
    	CSaveSprite sp = gDefine.gPlayerData.GetSprite(mSpriteId);    	
    	CResSpriteData spdata = gDefine.gResSprite.Get(mSpriteId);
    	CResSpriteLvLData lvdata = gDefine.gResSpritelvl.Get(mSpriteId, sp.lvl);
    	CResSkillData skill = gDefine.gResSkill.Get(spdata.skill);
    	
    	// 金币
    	n = mNode.FindById(2);
    	n.mText = gDefine.gPlayerData.mPlayerMoney.ToString();
    	
    	// 水晶
    	n = mNode.FindById(3);
    	n.mText = gDefine.gPlayerData.mPlayerRedCrystal.ToString();
    	
    	// 精灵角色全身像
    	n = mNode.FindById(10);
    	n.mComImageId = spdata.full_pic;
    	
    	// 拥有
    	n = mNode.FindById(11);
    	if(sp.used)
    	{
    		n.mVisible = false;
    	}
    	else
    	{
    		n.mVisible = true;
    	}
    	
    	// 当前精灵
    	n = mNode.FindById(14);
    	if(gDefine.gCurSpriteId == mSpriteId)
    	{
    		n.mVisible = true;
    	}
    	else
    	{
    		n.mVisible = false;
    	}
        
    	// 大标题
    	n = mNode.FindById(21);
    	n.mComImageId = n.mComImageId;
    	
    	// 小名称
    	n = mNode.FindById(22);
    	n.mText = spdata.name;
    	
    	// hp
    	n = mNode.FindById(24);
    	n.mText = lvdata.hp.ToString();
    	
    	// 速度
    	n = mNode.FindById(26);
    	n.mText = lvdata.speed.ToString();
    	
    	// 技能图
    	n = mNode.FindById(32);
    	n.mComImageId = n.mComImageId;
    	
		// 技能名称
    	n = mNode.FindById(33);
    	n.mText = skill.name;
    	//技能描述
    	n = mNode.FindById(34);
    	string str = skill.text;
    	// Placeholders become base plus per-level bonus, truncated: value_1 10 and add_1 2.5 at
    	// skill level 3 give 17, shown as 17%.
    	int value_1 = (int)(skill.value_1 + skill.add_1 * lvdata.skilllvl);
    	str = str.Replace("<<value_1>>", value_1.ToString() + "%");
    	int value_2 = (int)(skill.value_2 + skill.add_2 * lvdata.skilllvl);
    	str = str.Replace("<<value_2>>", value_2.ToString());
    	n.mText = str;
    	
    	
    	// Unlock widgets 41 to 45 and confirm button 40 change with ownership; an unowned sprite 1
    	// matches neither inner branch and keeps whatever these nodes showed before.
    	if(!sp.used)
    	{
    		// 出现特殊的
    		if(mSpriteId == 2)
    		{
    			n = mNode.FindById(41);
                n.mVisible = false;;
    			n = mNode.FindById(42);
                n.mVisible = false;;
    			n = mNode.FindById(43);
                n.mVisible = false;;
    			n = mNode.FindById(44);
    			n.mVisible = true;
    			n = mNode.FindById(45);
                n.mText = "冰雪精灵不低于3级";
                n.mVisible = true;
    			n = mNode.FindById(40);
    			n.mText = "第2章解锁";
    			n.mComImageId = 172;
    			
    		}
    		else if(mSpriteId == 3)
    		{
    			n = mNode.FindById(41);
    			n.mVisible = true;
    			n = mNode.FindById(42);
    			n.mText = "1000";
    			n.mVisible = true;
    			n = mNode.FindById(43);
    			n.mVisible = true;
    			n = mNode.FindById(44);
    			n.mVisible = true;
    			n = mNode.FindById(45);
    			n.mVisible = false;
    			n = mNode.FindById(40);
    			n.mText = "";
    			n.mComImageId = 172;
    		}
    	}
    	else
    	{
    		n = mNode.FindById(41);
			n.mVisible = false;
			n = mNode.FindById(42);
			n.mVisible = false;
			n = mNode.FindById(43);
			n.mVisible = false;
			n = mNode.FindById(44);
			n.mVisible = false;
			n = mNode.FindById(45);
			n.mVisible = false;
			n = mNode.FindById(40);
			n.mText = "选 择";
			n.mComImageId = 125;
    	}
    }

    /// <summary>
    /// Wraps the layout in a backdrop node with the half-black texture and registers only the
    /// backdrop with the manager, so visibility is toggled on mBack alone.
    /// </summary>
    public void Load()
    {
        mNode = gDefine.gUIManager.LoadInGame("ui_sel_girl");

        mBack = new uinode();
		mBack.mComImageId = gDefine.halfBlackTexId;
		mBack.AddChild(mNode);
		
		gDefine.gUIManager.AddUinode(mBack);

        InitGirdButton();
    }

    /// <summary>
    /// Stretches the backdrop over the whole screen and places the layout with CalcUIPos and the
    /// current UI scale; it runs on every Show, so screen-size changes are picked up there.
    /// </summary>
    void ResetPos()
    {
        mBack.mRect.x = 0;
		mBack.mRect.y = 0;
		mBack.mRect.width = Screen.width;
		mBack.mRect.height = Screen.height;
        mBack.mCurRect = mBack.mRect;
		
		Rect r = gDefine.CalcUIPos(mNode.mRect, true, true);
        
		float scale = gDefine.CalcUIScale();
		mNode.mCurRect = r;
        mNode.ReClcPos(scale, true);
		
		mBack.UpdateState();
    }

    /// <summary>
    /// Re-lays out only while open; a hidden panel is laid out on its next Show.
    /// </summary>
    public void ChangeResolution()
    {
        if (mBack == null || !mBack.mVisible)
            return;

        Show();
    }

    /// <summary>
    /// Applies a pending mChange at most once per call and only while the panel is shown.
    /// </summary>
    public void Update()
    {
        if (mBack == null || !mBack.mVisible)
            return;

		
        if (mChange)
        {
            mChange = false;
            Show();
        }
    }
}


/// <summary>
/// Confirmation prompt for unlocking a card slot: mJob picks slot 2, paid with 2000 money, or slot
/// 3, paid with 300 red crystal. When opened from the change-card screen it returns there on close.
/// </summary>
public class ui_BigTip
{
    uinode mBack;
    public uinode mNode = null;
    public bool mChange = false;
    
    public enum eJob
    {
    	Null,
    	Slot2,
    	Slot3,
    }
    
    /// <summary>
    /// Set before Show; with Null, ReSetParam leaves the message unchanged and shows the crystal
    /// icon with 300, and confirming does nothing.
    /// </summary>
    public eJob mJob = eJob.Null;
    
    
	//是否来自选择卡牌界面		
	public bool mIsFromChangeCard = false;
    
    public bool IsVisible()
    {
    	if(mBack == null)
    		return false;
    	return mBack.mVisible;
    }

    /// <summary>
    /// Id 3 closes. Id 4 pays for the chosen slot, marks it used, flags the prepare screen (and for
    /// slot 3 the main screen) to refresh, and closes through the id 3 path so the return to the
    /// change-card screen still happens; short funds hide the prompt and open the crystal shop
    /// instead.
    /// </summary>
    public void CallBack(int id, ref uinode node)
    {
        if (id == 3)
        {
        	// 取消; also closes the prompt after a slot is opened
            Show(false);
			if(mIsFromChangeCard)
			{
				mIsFromChangeCard = false;
				gDefine.gChangeCard.Show();
			}
        }
        else if (id == 4)
        {
        	// 确定
        	if(mJob == eJob.Slot2)
        	{
        		// Example: 2500 money leaves 500 after unlocking slot 2, while 1999 sends the
        		// player to the shop.
        		if(gDefine.gPlayerData.mPlayerMoney >= 2000)
        		{
        			gDefine.gPlayerData.mPlayerMoney -= 2000;
        			CSaveSolt cs = gDefine.gPlayerData.GetSlot(2);
        			cs.used = true;
        			gDefine.gPrepareUI.mChange = true;
        			
        			CallBack(3, ref node);
        		}
        		else
        		{
        			Show(false);
        			gDefine.gBuyCrystalUI.Clear();
                    gDefine.gBuyCrystalUI.mIsFormBigTip = true;
                    gDefine.gBuyCrystalUI.Show();
        		}
        		
        	}
        	else if(mJob == eJob.Slot3)
        	{
        		if(gDefine.gPlayerData.mPlayerRedCrystal >= 300)
        		{
        			gDefine.gPlayerData.mPlayerRedCrystal -= 300;
        			CSaveSolt cs = gDefine.gPlayerData.GetSlot(3);
        			cs.used = true;
        			gDefine.gPrepareUI.mChange = true;
        			gDefine.mMainUI.mChange = true;
        			CallBack(3, ref node);
        		}
        		else
        		{
        			Show(false);
        			gDefine.gBuyCrystalUI.Clear();
                    gDefine.gBuyCrystalUI.mIsFormBigTip = true;
                    gDefine.gBuyCrystalUI.Show();
        		}
        	}
        	
        }
    }

    /// <summary>
    /// Same flow as ui_ChooseSprite.Show; when the panel was hidden it is marked visible before
    /// Update runs, so Update's visibility guard passes and a pending mChange is applied at once.
    /// </summary>
    public void Show(bool visible = true)
    {
        if (mNode == null)
            Load();

        if (mNode == null)
            return;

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

        if (!IsVisible())
        {
            if (visible)
            {
                mBack.mVisible = visible;
                Update();
            }
        }
        mBack.mVisible = visible;
    }

    /// <summary>
    /// Registers the cancel (3) and confirm (4) buttons at lock level 1.
    /// </summary>
    void InitGirdButton()
    {
        uinode n;
        n = mNode.FindById(3);
        n.mCallBack = CallBack;
        n.mButtonLockLVL = 1;
        
		n = mNode.FindById(4);
        n.mCallBack = CallBack;
		n.mButtonLockLVL = 1;
	}
	
    /// <summary>
    /// Message node 2 and the price icon and amount (5, 6) follow mJob, and the price shown matches
    /// what CallBack charges.
    /// </summary>
    void ReSetParam()
    {
    	uinode n;
    	n = mNode.FindById(2);
    	if(mJob == eJob.Slot2)
    	{
    		n.mText = "通关第一章达到解锁条件";
    	}
    	else if(mJob == eJob.Slot3)
    	{
    		n.mText = "是否消耗水晶解锁卡牌槽?";
    	}
    	
    	// ICON
    	if(mJob == eJob.Slot2)
    	{
    		n = mNode.FindById(5);
    		n.mComImageId = gDefine.gMoneyIconMid;
    		n = mNode.FindById(6);
    		n.mText = "2000";
    		
    	}
    	else
    	{
    		n = mNode.FindById(5);
    		n.mComImageId = gDefine.gCrystalIconMid;
    		n = mNode.FindById(6);
    		n.mText = "300";
    	}
    }

    /// <summary>
    /// Same backdrop wrapping as ui_ChooseSprite.Load, using the ui_tip layout.
    /// </summary>
    public void Load()
    {
        mNode = gDefine.gUIManager.LoadInGame("ui_tip");

        mBack = new uinode();
		mBack.mComImageId = gDefine.halfBlackTexId;
		mBack.AddChild(mNode);
		
		gDefine.gUIManager.AddUinode(mBack);

        InitGirdButton();
    }

    /// <summary>
    /// Like the sprite picker's ResetPos, but CalcUIPos is called with its last flag false.
    /// </summary>
    void ResetPos()
    {
        mBack.mRect.x = 0;
		mBack.mRect.y = 0;
		mBack.mRect.width = Screen.width;
		mBack.mRect.height = Screen.height;
        mBack.mCurRect = mBack.mRect;
		
		Rect r = gDefine.CalcUIPos(mNode.mRect, true, false);
        
		float scale = gDefine.CalcUIScale();
		mNode.mCurRect = r;
        mNode.ReClcPos(scale, true);
		
		mBack.UpdateState();
    }

    public void ChangeResolution()
    {
        if (mBack == null || !mBack.mVisible)
            return;

        Show();
    }

    /// <summary>
    /// Applies a pending mChange only while shown, by re-running Show.
    /// </summary>
    public void Update()
    {
        if (mBack == null || !mBack.mVisible)
            return;

        if (mChange)
        {
            mChange = false;
            Show();
        }
    }
}
