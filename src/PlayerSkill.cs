/*
 * Plays a full-screen skill overlay: a half-black backing node holds the ui_skill layout, and a
 * timed step machine in Update moves that layout's nodes 2 and 3 in opposite directions. ReInit
 * sets the step to Begin and must run before Show. The last step hides the overlay, adds a slow
 * state of 5 to the NPCs, unpauses the game and creates snow.
 */
using UnityEngine;

public class PlayerSkill
{
	enum eStep
	{
		Null,
		Begin,
		Pause,
		FlyOut,
		SE,
		End,
	}
	uinode mBack;
	public uinode mNode;
	public uinode mSpriteNode;//雪人
	public uinode mTextNode;
	public bool mChange = false;//窗口分辨率发生改变
	eStep mCurStep = eStep.Null;
	float mCurT;

	public PlayerSkill()
	{
	}

	public void ReInit()
	{
		mCurStep = eStep.Begin;
		mCurT = 0;
	}
	
	public bool IsVisible()
	{
		if(mBack == null)
		{
			return false;	
		}
		return mBack.mVisible;
	}
	
	/// <summary>
	/// Loads the layout lazily. Showing it redoes the layout and locks button level 1; hiding it
	/// unlocks that level.
	/// </summary>
	public void Show(bool visible = true)
	{
		if(mNode == null)
		{
			Load();	
		}
		if(mNode == null)
		{
			return;	
		}
		if(visible)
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
		mSpriteNode = mNode.FindById(2, false);
		mTextNode = mNode.FindById(3, false);
	}

	void ReSetParam()
	{
	}
	
	public void Load()
	{
		mNode = gDefine.gUIManager.LoadInGame("ui_skill");
		mBack = new uinode();
		mBack.mComImageId = gDefine.halfBlackTexId;
		mBack.AddChild(mNode);
		gDefine.gUIManager.AddUinode(mBack);
		InitGirdButton();
	}
	
	/// <summary>
	/// The backing node covers the whole screen, and the layout is placed by gDefine.CalcUIPos and
	/// scaled by gDefine.CalcUIScale.
	/// </summary>
	void ResetPos()
	{
		mBack.mRect.x = 0;
		mBack.mRect.y = 0;
		mBack.mRect.width = Screen.width;
		mBack.mRect.height = Screen.height;
		mBack.mCurRect = mBack.mRect;
		Rect cr = gDefine.CalcUIPos(mNode.mRect, true, true, 1);
		float scale = gDefine.CalcUIScale();
		mNode.mCurRect = cr;
		mNode.ReClcPos(scale, true, false);
		mBack.UpdateState();
	}
	public void ChangeResolution()
	{
		if(mBack != null && mBack.mVisible)
		{
			Show(true);
		}
	}

	/// <summary>
	/// mCurT counts down each frame, and the next step runs once it reaches zero. Begin queues 0.5
	/// s moves and Pause waits 0.8 s. FlyOut shifts both nodes back by a screen width and queues
	/// the same moves, and End finishes after another 0.5 s. A resolution change flagged in mChange
	/// redoes the layout first.
	/// </summary>
	public void Update()
	{
		if(mBack == null || !mBack.mVisible)
		{
			return;	
		}
		if(mChange)
		{
			mChange = false;
			Show(true);
		}
		mCurT -= Time.deltaTime;
		if(mCurT > 0)
		{
			return;	
		}
		if(mCurStep == eStep.Begin)
		{
			gDefine.gUIManager.mUIAction.AddEffectMove(mSpriteNode, 0.5f, - Screen.width, 0);
			gDefine.gUIManager.mUIAction.AddEffectMove(mTextNode, 0.5f, Screen.width, 0);
			mCurT = 0.5f;
			mCurStep = eStep.Pause;
		}
		else
		if(mCurStep == eStep.Pause)
		{
			mCurT = 0.8f;
			mCurStep = eStep.FlyOut;	
		}
		else
		if(mCurStep == eStep.FlyOut)
		{
			mSpriteNode.mCurRect.x += Screen.width;
			mTextNode.mCurRect.x -= Screen.width;
			gDefine.gUIManager.mUIAction.AddEffectMove(mSpriteNode, 0.5f, - Screen.width, 0);
			gDefine.gUIManager.mUIAction.AddEffectMove(mTextNode, 0.5f, Screen.width, 0);
			mCurStep = eStep.End;
			mCurT = 0.5f;
		}
		else
		if(mCurStep == eStep.End)
		{
			mCurStep = eStep.Null;
			Show(false);
			gDefine.gNpc.AddSlowState(5);
			gDefine.gGamePause = false;
			gDefine.gBombSE.CreateSnow();
		}
	}
}
