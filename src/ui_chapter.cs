/*
 * Shows a chapter selection panel on a dimmed backdrop, with page arrows, one marker per chapter
 * and progress counts for the chosen chapter. ReInit selects the chapter in the shared game state,
 * and Show loads the layout on first use, then fills and positions it. Button clicks leave for the
 * main screen, open the stage screen at the current stage, or page between chapters by setting
 * mChange, which the next Update turns into a ReInit followed by Show.
 */
using UnityEngine;

public class ui_chapter
{
	public ui_chapter()
	{
	}

	/// <summary>
	/// The stage is set to the chapter's first entry when no current stage of this chapter exists yet.
	/// </summary>
	public void ReInit(int chapterId)
	{
		gDefine.gCurChapter = gDefine.gStage.GetCurChapter(chapterId);
		this.mChapterIndex = chapterId;
		// The chapter count bounds paging in CallBack and the number of markers ReSetParam shows.
		this.mChapterMaxCount = gDefine.gStage.GetChapterNum();
		if (gDefine.gCurStage == null || gDefine.gCurStage.chapter != chapterId)
		{
			gDefine.gCurStage = gDefine.gCurChapter[0];
		}
	}

	public bool IsVisible()
	{
		bool result;
		if (this.mBack == null)
		{
			result = false;
		}
		else
		{
			result = this.mBack.mVisible;
		}
		return result;
	}

	public void CallBack(int id, ref uinode node)
	{
		if (id == 1)
		{
			// Button 1 leaves the game state and returns to the main screen.
			gDefine.mGame.mIsInGame = false;
			this.Show(false);
			gDefine.mMainUI.Show(true);
		}
		else
		{
			if (id == 3)
			{
				this.Show(false);
				// Button 3 opens the stage screen at the current stage, which ReInit keeps inside
				// the shown chapter.
				gDefine.gStageUI.ReInit(gDefine.gCurStage.id);
				gDefine.gStageUI.Show(true);
			}
			else
			{
				if (id == 4)
				{
					// Paging is limited to chapters 1 through mChapterMaxCount, the highest chapter.
					if (this.mChapterIndex > 1)
					{
						this.mChapterIndex--;
						// The rebuild is left to Update, which calls ReInit before Show so the
						// shared chapter data matches the new index.
						this.mChange = true;
					}
				}
				else
				{
					if (id == 5)
					{
						if (this.mChapterIndex < this.mChapterMaxCount)
						{
							this.mChapterIndex++;
							this.mChange = true;
						}
					}
				}
			}
		}
	}

	public void Show(bool visible = true)
	{
		if (this.mNode == null)
		{
			this.Load();
		}
		if (this.mNode != null)
		{
			if (visible)
			{
				this.ReSetParam();
				this.ResetPos();
				this.mBack.UpdateState();
				// Lock level 1 matches the mButtonLockLVL given to each button in InitGirdButton.
				gDefine.gUIManager.SetLockButtonLvL(1);
			}
			else
			{
				gDefine.gUIManager.UnLockButtonLvl(1);
			}
			this.mBack.mVisible = visible;
		}
	}

	private void InitGirdButton()
	{
		// The loop body runs exactly once; buttons 3, 1, 4 and 5 are routed to CallBack with lock
		// level 1.
		bool firstPass = true;
		while (firstPass)
		{
			uinode button = this.mNode.FindById(3, false);
			button.mCallBack = new CallBack(this.CallBack);
			button.mIsButton = true;
			button.mButtonLockLVL = 1;
			button = this.mNode.FindById(1, false);
			button.mCallBack = new CallBack(this.CallBack);
			button.mIsButton = true;
			button.mButtonLockLVL = 1;
			button = this.mNode.FindById(4, false);
			button.mCallBack = new CallBack(this.CallBack);
			button.mIsButton = true;
			button.mButtonLockLVL = 1;
			button = this.mNode.FindById(5, false);
			button.mCallBack = new CallBack(this.CallBack);
			button.mIsButton = true;
			button.mButtonLockLVL = 1;
			firstPass = false;
		}
	}

	private void ReSetParam()
	{
		uinode node = this.mNode.FindById(11, false);
		node.mVisible = false;
		node = this.mNode.FindById(2, false);
		node.mText = "选择章节";
		// Each page arrow is hidden on the first or last chapter and shown otherwise.
		bool atFirstChapter = this.mChapterIndex <= 1;
		node = this.mNode.FindById(4, false);
		node.mVisible = !atFirstChapter;
		bool atLastChapter = this.mChapterIndex >= this.mChapterMaxCount;
		node = this.mNode.FindById(5, false);
		node.mVisible = !atLastChapter;
		// Up to ten markers, nodes 21 to 30, show the existing chapters with the dark icon, then
		// the marker at 20 + mChapterIndex is lit; chapter 3 lights node 23.
		for (int i = 0; i < 10; i++)
		{
			node = this.mNode.FindById(21 + i, false);
			if (i < this.mChapterMaxCount)
			{
				node.mVisible = true;
				node.mComImageId = gDefine.gYellowDarkIcon;
			}
			else
			{
				node.mVisible = false;
			}
		}
		this.mNode.FindById(20 + this.mChapterIndex, false).mComImageId = gDefine.gYellowLightIcon;
		node = this.mNode.FindById(14, false);
		int curChapterNum = gDefine.gPlayerData.GetCurChapterNum();
		// The first count pairs GetCurChapterNum with the number of stages in the shown chapter;
		// the star count is shown out of a fixed 100, in white.
		node.mText = curChapterNum.ToString() + "/" + gDefine.gCurChapter.Length.ToString();
		node = this.mNode.FindById(13, false);
		int curStarNum = gDefine.gPlayerData.GetCurStarNum(this.mChapterIndex);
		node.mText = curStarNum.ToString() + "/100";
		node.mColorB = (node.mColorG = (node.mColorR = 1f));
	}

	public void Load()
	{
		this.mNode = gDefine.gUIManager.LoadInGame("ui_chapter");
		this.mBack = new uinode();
		this.mBack.mComImageId = gDefine.halfBlackTexId;
		// The panel sits under a half-black backdrop registered with the UI manager; IsVisible and
		// Update test the backdrop's visibility.
		this.mBack.AddChild(this.mNode);
		gDefine.gUIManager.AddUinode(this.mBack);
		this.InitGirdButton();
	}

	private void ResetPos()
	{
		this.mBack.mRect.x = 0f;
		this.mBack.mRect.y = 0f;
		this.mBack.mRect.width = (float)Screen.width;
		this.mBack.mRect.height = (float)Screen.height;
		this.mBack.mCurRect = this.mBack.mRect;
		Rect rect = gDefine.CalcUIPos(this.mNode.mRect, true, true, 1f);
		float scale = gDefine.CalcUIScale();
		this.mNode.mCurRect = rect;
		this.mNode.ReClcPos(scale, true, false);
		uinode backButton = this.mNode.FindById(1, false);
		// The back button is pinned to the top edge before its position is recalculated with the
		// screen scale.
		backButton.mCurRect.y = 0f;
		backButton.mIsButton = true;
		backButton.ReClcPos(gDefine.CalcUIScale(), true, true);
		this.mBack.UpdateState();
	}

	public void ChangeResolution()
	{
		// Only a visible screen is refreshed; a hidden one is laid out by Show when it opens.
		if (this.mBack != null && this.mBack.mVisible)
		{
			this.Show(true);
		}
	}

	public void Update()
	{
		if (this.mBack != null && this.mBack.mVisible)
		{
			if (this.mChange)
			{
				this.mChange = false;
				this.ReInit(this.mChapterIndex);
				this.Show(true);
			}
		}
	}

	private uinode mBack;

	public uinode mNode;

	public bool mChange;

	public float mItemUIScale = 1f;

	private int mChapterIndex;

	private int mChapterMaxCount;
}
