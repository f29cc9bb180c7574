using UnityEngine;

/// <summary>
/// Chapter selection screen. It has back, enter, and previous/next page buttons, with per-chapter
/// dots and progress totals.
/// </summary>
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
		this.mChapterMaxCount = gDefine.gStage.GetChapterNum();
		bool flag = gDefine.gCurStage == null || gDefine.gCurStage.chapter != chapterId;
		if (flag)
		{
			gDefine.gCurStage = gDefine.gCurChapter[0];
		}
	}

	public bool IsVisible()
	{
		bool flag = this.mBack == null;
		bool result;
		if (flag)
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
		bool flag = id == 1;
		if (flag)
		{
			gDefine.mGame.mIsInGame = false;
			this.Show(false);
			gDefine.mMainUI.Show(true);
		}
		else
		{
			bool flag2 = id == 3;
			if (flag2)
			{
				this.Show(false);
				gDefine.gStageUI.ReInit(gDefine.gCurStage.id);
				gDefine.gStageUI.Show(true);
			}
			else
			{
				bool flag3 = id == 4;
				if (flag3)
				{
					// Paging is limited to chapters 1 through mChapterMaxCount, the highest chapter.
					bool flag4 = this.mChapterIndex > 1;
					if (flag4)
					{
						this.mChapterIndex--;
						this.mChange = true;
					}
				}
				else
				{
					bool flag5 = id == 5;
					if (flag5)
					{
						bool flag6 = this.mChapterIndex < this.mChapterMaxCount;
						if (flag6)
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
		bool flag = this.mNode == null;
		if (flag)
		{
			this.Load();
		}
		bool flag2 = this.mNode == null;
		if (!flag2)
		{
			bool flag3 = visible;
			if (flag3)
			{
				this.ReSetParam();
				this.ResetPos();
				this.mBack.UpdateState();
				gDefine.gUIManager.SetLockButtonLvL(1);
			}
			else
			{
				gDefine.gUIManager.UnLockButtonLvl(1);
			}
			this.mBack.mVisible = visible;
		}
	}

	/// <summary>
	/// The loop runs once. It registers buttons 1, 3, 4 and 5 at lock level 1.
	/// </summary>
	private void InitGirdButton()
	{
		bool flag = true;
		while (flag)
		{
			uinode uinode = this.mNode.FindById(3, false);
			uinode.mCallBack = new CallBack(this.CallBack);
			uinode.mIsButton = true;
			uinode.mButtonLockLVL = 1;
			uinode = this.mNode.FindById(1, false);
			uinode.mCallBack = new CallBack(this.CallBack);
			uinode.mIsButton = true;
			uinode.mButtonLockLVL = 1;
			uinode = this.mNode.FindById(4, false);
			uinode.mCallBack = new CallBack(this.CallBack);
			uinode.mIsButton = true;
			uinode.mButtonLockLVL = 1;
			uinode = this.mNode.FindById(5, false);
			uinode.mCallBack = new CallBack(this.CallBack);
			uinode.mIsButton = true;
			uinode.mButtonLockLVL = 1;
			flag = false;
		}
	}

	private void ReSetParam()
	{
		uinode uinode = this.mNode.FindById(11, false);
		uinode.mVisible = false;
		uinode = this.mNode.FindById(2, false);
		uinode.mText = "选择章节";
		// Each page arrow is hidden on the first or last chapter and shown otherwise.
		bool flag = this.mChapterIndex <= 1;
		uinode = this.mNode.FindById(4, false);
		uinode.mVisible = !flag;
		bool flag2 = this.mChapterIndex >= this.mChapterMaxCount;
		uinode = this.mNode.FindById(5, false);
		uinode.mVisible = !flag2;
		// There are at most ten dot nodes (ids 21 to 30). Only the first mChapterMaxCount of them
		// are shown.
		for (int i = 0; i < 10; i++)
		{
			uinode = this.mNode.FindById(21 + i, false);
			bool flag3 = i < this.mChapterMaxCount;
			if (flag3)
			{
				uinode.mVisible = true;
				uinode.mComImageId = gDefine.gYellowDarkIcon;
			}
			else
			{
				uinode.mVisible = false;
			}
		}
		// The dot for the current chapter is id 20 + index; for example, index 1 gives node 21.
		uinode uinode2 = this.mNode.FindById(20 + this.mChapterIndex, false);
		uinode2.mComImageId = gDefine.gYellowLightIcon;
		uinode = this.mNode.FindById(14, false);
		uinode uinode3 = uinode;
		int curChapterNum = gDefine.gPlayerData.GetCurChapterNum();
		string left = curChapterNum.ToString();
		string text = "/";
		int num = gDefine.gCurChapter.Length;
		uinode3.mText = left + text + num.ToString();
		uinode = this.mNode.FindById(13, false);
		uinode uinode4 = uinode;
		int curStarNum = gDefine.gPlayerData.GetCurStarNum(this.mChapterIndex);
		uinode4.mText = curStarNum.ToString() + "/100";
		uinode.mColorB = (uinode.mColorG = (uinode.mColorR = 1f));
	}

	public void Load()
	{
		this.mNode = gDefine.gUIManager.LoadInGame("ui_chapter");
		this.mBack = new uinode();
		this.mBack.mComImageId = gDefine.halfBlackTexId;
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
		uinode uinode = this.mNode.FindById(1, false);
		uinode.mCurRect.y = 0f;
		uinode.mIsButton = true;
		uinode.ReClcPos(gDefine.CalcUIScale(), true, true);
		this.mBack.UpdateState();
	}

	public void ChangeResolution()
	{
		bool flag = this.mBack != null && this.mBack.mVisible;
		if (flag)
		{
			this.Show(true);
		}
	}

	public void Update()
	{
		bool flag = this.mBack == null || !this.mBack.mVisible;
		if (!flag)
		{
			bool flag2 = this.mChange;
			if (flag2)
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
