using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Collection screen for twelve cards. Queued new cards are played one at a time through the eStep
/// sequence, and grid input is ignored while a sequence runs.
/// </summary>
public class ui_cardmap
{
	public ui_cardmap()
	{
	}

	/// <summary>
	/// This draws only while a card is being animated. It draws a full-screen backdrop, then the
	/// flying card, the big card and node 4 above it, so they stay on top of the grid.
	/// </summary>
	public void OnGUI()
	{
		if (this.mCurCardNode != null)
		{
			GUI.DrawTextureWithTexCoords(new Rect(0f, 0f, (float)Screen.width, (float)Screen.height), this.mBack.mCurTex, this.mBack.mImageRect);
			// The card is shown only for its own draw call and hidden again straight after. This
			// keeps the normal tree pass from also drawing it at its grid slot.
			this.mCurCardNode.mVisible = true;
			this.mCurCardNode.OnGUI(0, true);
			this.mCurCardNode.mVisible = false;
			if (this.mBigCard.mVisible)
			{
				this.mBigCard.OnGUI(0, true);
			}
			this.mNode.FindById(4, false).OnGUI(0, true);
		}
	}

	/// <summary>
	/// Also ends a running sequence: its card is shown again at its grid place.
	/// </summary>
	public void ClearNewCard()
	{
		this.mNewCard.Clear();
		this.mBigCard.mVisible = false;
		this.mCurStep = ui_cardmap.eStep.Null;
		if (this.mCurCardNode != null)
		{
			this.mCurCardNode.mCurRect = this.mCurCardNodeOriRect;
			this.mCurCardNode.mVisible = true;
			this.mCurCardNode = null;
		}
	}

	/// <summary>
	/// Card ids are queued, and duplicates are allowed. Each entry plays the whole sequence again,
	/// and each SE1 pass calls AddCard once. A card queued while a sequence runs waits for it to end.
	/// </summary>
	public void SetNewCard(int cardid)
	{
		this.mNewCard.Add(cardid);
		if (this.mCurStep == ui_cardmap.eStep.Null)
		{
			this.mCurStep = ui_cardmap.eStep.Begin;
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

	/// <summary>
	/// Clicks are swallowed while a new-card sequence is running. Button 1 closes this screen and
	/// opens the card chooser. Any other id only flags a rebuild for the next Update.
	/// </summary>
	public void CallBack(int id, ref uinode node)
	{
		if (this.mCurStep == ui_cardmap.eStep.Null)
		{
			if (id == 1)
			{
				this.Show(false);
				gDefine.gChooseCardUI.Show(true);
			}
			else
			{
				this.mChange = true;
			}
		}
	}

	/// <summary>
	/// Showing recycles the grid nodes, rebuilds all twelve cards and lays everything out again.
	/// Hiding only releases button lock level 1.
	/// </summary>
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
				this.ClearItemNode();
				this.ReSetParam();
				this.ResetPos();
				this.mBack.UpdateState();
				gDefine.gUIManager.SetLockButtonLvL(1);
			}
			else
			{
				gDefine.gUIManager.UnLockButtonLvl(1);
			}
			// On the first show, mBack must be made visible before calling Update, because Update
			// returns early while the back node is hidden.
			if (!this.IsVisible())
			{
				if (visible)
				{
					this.mBack.mVisible = visible;
					this.Update();
				}
			}
			this.mBack.mVisible = visible;
		}
	}

	/// <summary>
	/// The loop runs exactly once. Nodes 11 to 20 are hidden. Node 3 gives up its id to a new child
	/// that spans its full rect, so later FindById(3) lookups reach the scroll container.
	/// </summary>
	private void InitGirdButton()
	{
		bool flag = true;
		while (flag)
		{
			uinode uinode = this.mNode.FindById(1, false);
			uinode.mCallBack = new CallBack(this.CallBack);
			uinode.mIsButton = true;
			uinode.mButtonLockLVL = 1;
			int i = 11;
			while (i <= 20)
			{
				uinode = this.mNode.FindById(i, false);
				uinode.mVisible = false;
				i++;
			}
			uinode = this.mNode.FindById(3, false);
			uinode.mId = -1;
			this.mScrollCtl = new uinode();
			this.mScrollCtl.mId = 3;
			uinode.AddChild(this.mScrollCtl);
			this.mScrollCtl.mRect = new Rect(0f, 0f, uinode.mRect.width, uinode.mRect.height);
			flag = false;
		}
	}

	/// <summary>
	/// Every used card node is detached and returned to the free pool, with mIsDrySon cleared.
	/// After this, mItemUsed is empty.
	/// </summary>
	private void ClearItemNode()
	{
		IEnumerator enumerator = this.mItemUsed.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				uinode uinode = (uinode)enumerator.Current;
				uinode.DelSelf();
				uinode.mIsDrySon = false;
				this.mItemUnUsed.Add(uinode);
			}
		}
		finally
		{
			IDisposable disposable;
			if ((disposable = (enumerator as IDisposable)) != null)
			{
				disposable.Dispose();
			}
		}
		this.mItemUsed.Clear();
	}

	/// <summary>
	/// A pooled node is reused when one is free. Otherwise a fresh card is loaded, and a child
	/// sized to node 2 is added at local 0,0; the star update later reaches it through node 2's
	/// child.
	/// </summary>
	private uinode GetItemNode()
	{
		uinode result;
		if (this.mItemUnUsed.Count > 0)
		{
			uinode uinode = (uinode)this.mItemUnUsed[this.mItemUnUsed.Count - 1];
			this.mItemUnUsed.RemoveAt(this.mItemUnUsed.Count - 1);
			result = uinode;
		}
		else
		{
			uinode uinode = gDefine.gUIManager.LoadInGame("ui_list_card_1");
			uinode uinode2 = uinode.FindById(2, true);
			uinode uinode3 = new uinode();
			uinode3.mComImageId = -1;
			uinode3.mRect = uinode2.mRect;
			uinode3.mRect.x = 0f;
			uinode3.mRect.y = 0f;
			uinode2.AddChild(uinode3);
			result = uinode;
		}
		return result;
	}

	/// <summary>
	/// Big-card version of ReInitCard. Besides the same fields, it also fills the description in
	/// node 8. mIsDrySon is cleared while editing and set again at the end.
	/// </summary>
	private void ReInitBigCard(int cardId)
	{
		uinode uinode = this.mBigCard;
		uinode.mIsDrySon = false;
		CResCard card = gDefine.gResCard.GetCard(cardId);
		CSaveCard card2 = gDefine.gPlayerData.GetCard(cardId);
		if (card2 == null)
		{
			uinode uinode2 = uinode.FindById(1, true);
			// The card is not owned. Only the quality back and an empty node 3 are shown; nodes 2
			// and 4 to 7 are hidden.
			uinode2.mComImageId = gDefine.GetCardBackByPinZhi(card.pinzhi);
			int i = 2;
			while (i <= 7)
			{
				uinode2 = uinode.FindById(i, true);
				if (i == 3)
				{
					uinode2.mComImageId = -1;
					uinode2.mText = string.Empty;
					uinode2.mVisible = true;
				}
				else
				{
					uinode2.mVisible = false;
				}
				i++;
			}
			uinode2 = uinode.FindById(6, true);
			uinode2.mVisible = false;
			uinode2 = uinode.FindById(8, true);
			uinode2.mText = string.Empty;
		}
		else
		{
			uinode uinode3 = uinode.FindById(1, true);
			uinode3.mComImageId = gDefine.GetCardFrontByPinZhi(card.pinzhi);
			uinode3.mVisible = true;
			uinode3 = uinode.FindById(2, true);
			uinode3.mComImageId = gDefine.GetStarIconByStarNum(card2.starnum);
			uinode3.mVisible = true;
			uinode3 = uinode.FindById(3, true);
			uinode3.mComImageId = card.icon;
			uinode3.mVisible = true;
			uinode3 = uinode.FindById(4, true);
			uinode3.mText = card.name;
			uinode3.mColorR = 1f;
			uinode3.mColorG = 248f / 255f;
			uinode3.mColorB = 136f / 255f;
			uinode3.mVisible = true;
			uinode3 = uinode.FindById(5, true);
			uinode3.mVisible = true;
			uinode3 = uinode.FindById(6, true);
			uinode3.mVisible = false;
			uinode3 = uinode.FindById(7, true);
			uinode3.mVisible = true;
			uinode3.mIsPercX = true;
			// The bar fill is exp divided by (starnum + 1). For example, 2 exp at 3 stars gives
			// 2/4 = 0.5.
			float exp = (float)card2.exp;
			float num = (float)(card2.starnum + 1);
			uinode3.mCurPercWidth = exp / num;
			uinode3.mIs3Piece = false;
			uinode3 = uinode.FindById(8, true);
			string s = card.text;
			// Each placeholder value is the base plus its per-star increment times starnum,
			// truncated to int. For example, 10 + 2.5 × 3 = 17.5 is shown as 17.
			int num2 = (int)(card.value_1 + card.add_1 * (float)card2.starnum);
			s = s.Replace("<<value_1>>", num2.ToString());
			int num3 = (int)(card.value_2 + card.add_2 * (float)card2.starnum);
			s = s.Replace("<<value_2>>", num3.ToString());
			int num4 = (int)(card.CD + card.add_CD * (float)card2.starnum);
			s = s.Replace("<<cd>>", num4.ToString());
			uinode3.mText = s;
		}
		uinode.mIsDrySon = true;
	}

	/// <summary>
	/// Fills one grid card from resource data and the player's save. A card with no save entry is
	/// treated as not owned.
	/// </summary>
	private void ReInitCard(uinode n, int cardId)
	{
		n.mIsDrySon = false;
		CResCard card = gDefine.gResCard.GetCard(cardId);
		CSaveCard card2 = gDefine.gPlayerData.GetCard(cardId);
		if (card2 == null)
		{
			uinode uinode = n.FindById(1, true);
			uinode.mComImageId = gDefine.GetCardBackByPinZhi(card.pinzhi);
			int i = 2;
			while (i <= 7)
			{
				uinode = n.FindById(i, true);
				if (i == 3)
				{
					uinode.mComImageId = -1;
					uinode.mText = string.Empty;
					uinode.mVisible = true;
				}
				else
				{
					uinode.mVisible = false;
				}
				i++;
			}
			uinode = n.FindById(6, true);
			uinode.mVisible = false;
		}
		else
		{
			uinode uinode2 = n.FindById(1, true);
			uinode2.mComImageId = gDefine.GetCardFrontByPinZhi(card.pinzhi);
			uinode2.mVisible = true;
			uinode2 = n.FindById(2, true);
			uinode2.mComImageId = gDefine.GetStarIconByStarNum(card2.starnum);
			uinode2.mVisible = true;
			uinode2 = n.FindById(3, true);
			uinode2.mComImageId = card.icon;
			uinode2.mVisible = true;
			uinode2 = n.FindById(4, true);
			uinode2.mText = card.name;
			uinode2.mColorR = 1f;
			uinode2.mColorG = 248f / 255f;
			uinode2.mColorB = 136f / 255f;
			uinode2.mVisible = true;
			uinode2 = n.FindById(5, true);
			uinode2.mVisible = true;
			uinode2 = n.FindById(6, true);
			uinode2.mVisible = false;
			uinode2 = n.FindById(7, true);
			uinode2.mVisible = true;
			uinode2.mIsPercX = true;
			float exp = (float)card2.exp;
			float num = (float)(card2.starnum + 1);
			uinode2.mCurPercWidth = exp / num;
			uinode2.mIs3Piece = false;
		}
		n.mIsDrySon = true;
	}

	/// <summary>
	/// Lays out card ids 1 to 12 in columns of three. For example, index 7 goes to column 2 (x =
	/// 2/4 of the width) and row 1 (y = 1/3 of the height). mCardMap[i] therefore holds card id i +
	/// 1.
	/// </summary>
	private void ReSetParam()
	{
		this.mCardMap.Clear();
		for (int i = 0; i < 12; i++)
		{
			uinode itemNode = this.GetItemNode();
			this.ReInitCard(itemNode, i + 1);
			this.mCardMap.Add(itemNode);
			itemNode.mRect.x = (float)(i / 3) * this.mScrollCtl.mRect.width / 4f;
			itemNode.mRect.y = (float)(i % 3) * this.mScrollCtl.mRect.height / 3f;
			this.mScrollCtl.AddChild(itemNode);
			this.mItemUsed.Add(itemNode);
		}
	}

	public void Load()
	{
		this.mNode = gDefine.gUIManager.LoadInGame("ui_list_card");
		this.mBack = new uinode();
		this.mBack.mComImageId = gDefine.halfBlackTexId;
		this.mBack.AddChild(this.mNode);
		gDefine.gUIManager.AddUinode(this.mBack);
		this.mBigCard = gDefine.gUIManager.LoadInGame("ui_list_card_2");
		uinode uinode = this.mBigCard.FindById(2, true);
		uinode uinode2 = new uinode();
		uinode2.mComImageId = -1;
		uinode2.mRect = uinode.mRect;
		uinode2.mRect.x = 0f;
		uinode2.mRect.y = 0f;
		uinode.AddChild(uinode2);
		this.mBigCard.mVisible = false;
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
		uinode.ReClcPos(gDefine.CalcUIScale(), true, true);
		this.mBack.UpdateState();
		rect = gDefine.CalcUIPos(this.mBigCard.mRect, true, true, 1f);
		scale = gDefine.CalcUIScale();
		this.mBigCard.mCurRect = rect;
		this.mBigCard.ReClcPos(scale, true, false);
		this.mBigCard.UpdateState();
	}

	public void ChangeResolution()
	{
		if (this.mBack != null && this.mBack.mVisible)
		{
			this.Show(true);
		}
	}

	/// <summary>
	/// Rebuilds run before the timers advance. Each step of the new-card sequence runs once its
	/// wait time expires, then sets the next step and its delay.
	/// </summary>
	public void Update()
	{
		if (this.mBack != null && this.mBack.mVisible)
		{
			if (this.mChange)
			{
				this.mChange = false;
				this.Show(true);
			}
			// This countdown keeps running even with nothing queued. A new sequence can therefore
			// start on the same frame it is queued.
			this.mWaitTime -= Time.deltaTime;
			if (this.mMouseDown)
			{
				this.mMouseT += Time.deltaTime;
			}
			if (Input.GetMouseButtonDown(0))
			{
				this.mMouseDown = true;
				this.mMouseT = 0f;
			}
			if (Input.GetMouseButtonUp(0))
			{
				this.mMouseDown = false;
			}
			if (this.mCurStep != ui_cardmap.eStep.Null && this.mWaitTime <= 0f)
			{
				while (true)
				{
					if (this.mCurStep == ui_cardmap.eStep.Begin)
					{
						// The card id is used directly as an index into mCardMap, so it must be
						// between 1 and 12.
						int cardId = this.mNewCard[0];
						this.mCurCardNode = this.mCardMap[cardId - 1];
						this.mCurCardNode.mVisible = false;
						this.mCurCardNodeOriRect = this.mCurCardNode.mCurRect;
						this.mCurStep = ui_cardmap.eStep.MoveToFront;
						this.mWaitTime = 1f;
						this.ReInitBigCard(this.mNewCard[0]);
						this.mBigCard.UpdateState();
						this.mBigCard.mVisible = false;
						break;
					}
					if (this.mCurStep == ui_cardmap.eStep.MoveToFront)
					{
						// The card is snapped to the screen centre, and the move effect is given
						// the old offset so it animates from there.
						float num = (float)(Screen.width / 2) - this.mCurCardNode.mCurRect.width / 2f;
						float num2 = (float)(Screen.height / 2) - this.mCurCardNode.mCurRect.height / 2f;
						float p_offx = this.mCurCardNode.mCurRect.x - num;
						float p_offy = this.mCurCardNode.mCurRect.y - num2;
						this.mCurCardNode.mCurRect.x = num;
						this.mCurCardNode.mCurRect.y = num2;
						gDefine.gUIManager.mUIAction.AddEffectMove(this.mCurCardNode, 0.3f, p_offx, p_offy, null);
						this.mCurStep = ui_cardmap.eStep.ChangeBig;
						this.mWaitTime = 0.3f;
						break;
					}
					if (this.mCurStep == ui_cardmap.eStep.ChangeBig)
					{
						this.mBigCard.mVisible = true;
						this.ReInitBigCard(this.mNewCard[0]);
						this.mBigCard.UpdateState();
						// A card with no save entry takes the reveal path (SE0/SE1). An owned card
						// takes the progress path instead.
						CSaveCard card = gDefine.gPlayerData.GetCard(this.mNewCard[0]);
						if (card == null)
						{
							this.mCurStep = ui_cardmap.eStep.SE0;
						}
						else
						{
							this.mCurStep = ui_cardmap.eStep.Progress;
						}
						this.mWaitTime = 0f;
						break;
					}
					if (this.mCurStep == ui_cardmap.eStep.SE0)
					{
						this.mBigCard.mIsDrySon = false;
						uinode uinode = this.mBigCard.FindById(6, true);
						uinode.mFrameImageId = gDefine.gCardMapBrowSE;
						Rect mFrameTexRect = new Rect();
						uinode.mFrameTex = gDefine.gCImage.GetTex(gDefine.gCardMapBrowSE, ref mFrameTexRect);
						uinode.mFrameTexRect = mFrameTexRect;
						uinode.mFrameAnim = gDefine.gAnim.CreateAnim(gDefine.gCardMapBrowSE, false);
						uinode.mFrameAnim.Begin(false);
						uinode.mVisible = true;
						this.mBigCard.mIsDrySon = true;
						this.mCurStep = ui_cardmap.eStep.SE1;
						this.mWaitTime = 1f;
						break;
					}
					if (this.mCurStep == ui_cardmap.eStep.SE1)
					{
						int cardId2 = this.mNewCard[0];
						// The card is added to the player's data only after the reveal effect has
						// played.
						gDefine.gPlayerData.AddCard(cardId2);
						this.ReInitCard(this.mCurCardNode, cardId2);
						this.ReInitBigCard(cardId2);
						this.mBigCard.UpdateState();
						this.mCurCardNode.UpdateState();
						this.mCurStep = ui_cardmap.eStep.StarSleep;
						this.mWaitTime = 0.3f;
						break;
					}
					if (this.mCurStep == ui_cardmap.eStep.Progress)
					{
						CSaveCard card2 = gDefine.gPlayerData.GetCard(this.mNewCard[0]);
						// At 5 stars or more, no exp is added and the sequence goes straight to
						// shrinking.
						if (card2.starnum >= 5)
						{
							this.mCurStep = ui_cardmap.eStep.ChangeSmall;
							this.mWaitTime = 1f;
						}
						else
						{
							this.mBigCard.mIsDrySon = false;
							float num3 = (float)card2.exp;
							float p_toPercent = num3 + 1f;
							float num4 = (float)(card2.starnum + 1);
							uinode uinode2 = this.mBigCard.FindById(7, true);
							uinode2.mIs3Piece = false;
							uinode2.mIs9Piece = false;
							// Exp is changed in the save object itself, not on a copy. The bar
							// animates from exp/(star+1) to (exp+1)/(star+1); for example, 1/3 to
							// 2/3.
							card2.exp++;
							gDefine.gUIManager.mUIAction.AddEffectProgressBar(uinode2, num3 / num4, p_toPercent / num4, 1f);
							this.mCurStep = ui_cardmap.eStep.Star;
							this.mWaitTime = 1f;
							this.mBigCard.mIsDrySon = true;
						}
						break;
					}
					if (this.mCurStep == ui_cardmap.eStep.Star)
					{
						CSaveCard card3 = gDefine.gPlayerData.GetCard(this.mNewCard[0]);
						float num5 = (float)(card3.starnum + 1);
						// The card gains a star once exp reaches starnum + 1; exp then resets to
						// 0.
						if ((float)card3.exp >= num5)
						{
							if (card3.starnum < 5)
							{
								card3.starnum++;
								card3.exp = 0;
								this.mBigCard.mIsDrySon = false;
								uinode uinode3 = this.mBigCard.FindById(2, true);
								uinode3 = uinode3.child;
								uinode3.mComImageId = gDefine.GetStarIconByStarNum(card3.starnum);
								uinode3.mVisible = true;
								uinode3.UpdateState();
								gDefine.gUIManager.mUIAction.AddEffectZoomIn(uinode3, 0.4f, 4f, null);
								this.mBigCard.mIsDrySon = true;
								this.mCurStep = ui_cardmap.eStep.StarSleep;
								this.mWaitTime = 0.4f;
							}
							else
							{
								this.mCurStep = ui_cardmap.eStep.ChangeSmall;
								this.mWaitTime = 0.2f;
							}
						}
						else
						{
							this.mCurStep = ui_cardmap.eStep.ChangeSmall;
							this.mWaitTime = 0.2f;
						}
						break;
					}
					if (this.mCurStep == ui_cardmap.eStep.StarSleep)
					{
						this.ReInitCard(this.mCurCardNode, this.mNewCard[0]);
						this.mCurCardNode.UpdateState();
						this.ReInitBigCard(this.mNewCard[0]);
						this.mBigCard.UpdateState();
						this.mCurCardNode.UpdateState();
						this.mCurStep = ui_cardmap.eStep.ChangeSmall;
						this.mWaitTime = 1.8f;
						break;
					}
					if (this.mCurStep == ui_cardmap.eStep.ChangeSmall)
					{
						this.ReInitCard(this.mCurCardNode, this.mNewCard[0]);
						this.mCurCardNode.UpdateState();
						this.mBigCard.mVisible = false;
						this.mCurStep = ui_cardmap.eStep.MoveToBack;
						this.mWaitTime = 0f;
						break;
					}
					if (this.mCurStep == ui_cardmap.eStep.MoveToBack)
					{
						this.mBigCard.mVisible = false;
						this.ReInitCard(this.mCurCardNode, this.mNewCard[0]);
						this.mCurCardNode.UpdateState();
						// Animates back to the grid position recorded in Begin, using the same
						// offset trick as MoveToFront.
						float p_offx2 = this.mCurCardNode.mCurRect.x - this.mCurCardNodeOriRect.x;
						float p_offy2 = this.mCurCardNode.mCurRect.y - this.mCurCardNodeOriRect.y;
						this.mCurCardNode.mCurRect = this.mCurCardNodeOriRect;
						gDefine.gUIManager.mUIAction.AddEffectMove(this.mCurCardNode, 0.3f, p_offx2, p_offy2, null);
						this.mCurStep = ui_cardmap.eStep.End;
						this.mWaitTime = 0.5f;
						break;
					}
					if (this.mCurStep != ui_cardmap.eStep.End)
					{
						break;
					}
					this.mBigCard.mVisible = false;
					// The finished card is dequeued. If more remain, the sequence loops straight
					// into Begin on this same frame.
					this.mNewCard.RemoveAt(0);
					if (this.mNewCard.Count <= 0)
					{
						this.mCurStep = ui_cardmap.eStep.Null;
						this.mCurCardNode.mVisible = true;
						this.mCurCardNode = null;
						break;
					}
					this.mCurStep = ui_cardmap.eStep.Begin;
					this.mCurCardNode.mVisible = true;
					this.mCurCardNode = null;
				}
			}
			// A card tip is only opened when idle, the mouse is held, and no tip is already
			// showing. A large scroll restarts the hold timer.
			if (this.mCurStep == ui_cardmap.eStep.Null && !GUI.changed && !gDefine.gUIManager.mCardTip.IsVisible() && this.mMouseDown)
			{
				if (Input.mouseScrollDelta.magnitude > 5f)
				{
					this.mMouseT = 0f;
				}
				if (this.mMouseT > 0.05f)
				{
					Vector3 mousePosition = Input.mousePosition;
					// Mouse y is flipped so it matches GUI coordinates, which start at the top.
					mousePosition.y = (float)Screen.height - mousePosition.y;
					int num6 = this.ChooseCard(mousePosition);
					if (num6 > 0)
					{
						uinode uinode4 = this.mCardMap[num6 - 1];
						gDefine.gUIManager.mCardTip.AddCardRef(num6, uinode4);
						gDefine.gUIManager.mCardTip.Show(true);
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the 1-based card id under the point, or -1 if there is none.
	/// </summary>
	private int ChooseCard(Vector3 p)
	{
		for (int i = 0; i < this.mCardMap.Count; i++)
		{
			if (this.mCardMap[i].mCurRect.Contains(p))
			{
				return i + 1;
			}
		}
		return -1;
	}

	private uinode mBack;

	public uinode mNode;

	public bool mChange;

	public uinode mScrollCtl;

	public ArrayList mItemUsed = new ArrayList();

	private ArrayList mItemUnUsed = new ArrayList();

	private List<int> mNewCard = new List<int>();

	private List<uinode> mCardMap = new List<uinode>();

	public float mItemUIScale = 1f;

	public int mItemNum;

	public int mReliveNum;

	private uinode mCurCardNode;

	private Rect mCurCardNodeOriRect;

	private float mWaitTime;

	private bool mMouseDown;

	private float mMouseT;

	private uinode mBigCard;

	private ui_cardmap.eStep mCurStep;

	private enum eStep
	{
		Null,
		Begin,
		MoveToFront,
		ChangeBig,
		SE0,
		SE1,
		Show,
		Progress,
		Star,
		StarSleep,
		ChangeSmall,
		MoveToBack,
		End
	}
}
