/*
 * Shows a collection screen of twelve cards on a dimmed backdrop and plays a timed animation for
 * each card id queued through SetNewCard. Show loads the layout on first use, returns item nodes
 * to a pool, rebuilds the grid from card resources and player save data, then lays it out for the
 * current screen. Update runs a step machine paced by mWaitTime: the head card flies to the screen
 * centre and a big card view plays either an unlock effect or an experience and star gain, then
 * the card flies back and the queue advances. While a card is animating, OnGUI draws the backdrop,
 * that card, the big card and node 4 of the panel on top. When no card is animating, holding the
 * mouse on a card opens the card tip.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ui_cardmap
{
	public ui_cardmap()
	{
	}

	public void OnGUI()
	{
		// A sequence is running while mCurCardNode is set; that card is drawn here over a fresh
		// copy of the backdrop so it stays above the grid.
		if (this.mCurCardNode != null)
		{
			GUI.DrawTextureWithTexCoords(new Rect(0f, 0f, (float)Screen.width, (float)Screen.height), this.mBack.mCurTex, this.mBack.mImageRect);
			// Visibility is switched on just for this draw and off again, so the regular pass over
			// the tree keeps skipping the card while it animates.
			this.mCurCardNode.mVisible = true;
			this.mCurCardNode.OnGUI(0, true);
			this.mCurCardNode.mVisible = false;
			if (this.mBigCard.mVisible)
			{
				this.mBigCard.OnGUI(0, true);
			}
			// Node 4 of the panel is drawn last so it stays above the moving card and the big
			// card.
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
			// mCurCardNodeOriRect was saved at the Begin step; restoring it undoes any centring
			// done by MoveToFront.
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
		// Begin is acted on only by Update, while the screen is visible and mWaitTime has run out.
		if (this.mCurStep == ui_cardmap.eStep.Null)
		{
			this.mCurStep = ui_cardmap.eStep.Begin;
		}
	}

	public bool IsVisible()
	{
		bool result;
		// Returns false until Load has created the backdrop.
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
		// Clicks are ignored while a card sequence runs, so the screen cannot be closed or rebuilt
		// mid-animation.
		if (this.mCurStep == ui_cardmap.eStep.Null)
		{
			// Id 1 is the close button wired in InitGirdButton; it hands over to the card choosing
			// screen.
			if (id == 1)
			{
				this.Show(false);
				gDefine.gChooseCardUI.Show(true);
			}
			else
			{
				// Any other id only flags a rebuild, which Update performs through Show(true) on
				// its next visible frame.
				this.mChange = true;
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
				// Used item nodes go back to the pool before ReSetParam takes twelve again, so
				// repeated shows reuse the pooled nodes instead of loading new layouts.
				this.ClearItemNode();
				this.ReSetParam();
				this.ResetPos();
				this.mBack.UpdateState();
				// Lock level 1 matches the mButtonLockLVL given to the close button in
				// InitGirdButton.
				gDefine.gUIManager.SetLockButtonLvL(1);
			}
			else
			{
				gDefine.gUIManager.UnLockButtonLvl(1);
			}
			// Update returns early unless mBack is visible, so the flag is set first to let this
			// one Update run when the screen opens.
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

	private void InitGirdButton()
	{
		// The loop body runs exactly once.
		bool runOnce = true;
		while (runOnce)
		{
			uinode node = this.mNode.FindById(1, false);
			node.mCallBack = new CallBack(this.CallBack);
			node.mIsButton = true;
			node.mButtonLockLVL = 1;
			// Nodes 11 to 20 of the layout are hidden here and are not touched again by this
			// class.
			int i = 11;
			while (i <= 20)
			{
				node = this.mNode.FindById(i, false);
				node.mVisible = false;
				i++;
			}
			node = this.mNode.FindById(3, false);
			// Layout node 3 gives up its id to a new scroll control that fills it from its local
			// origin; ReSetParam places every card inside this control.
			node.mId = -1;
			this.mScrollCtl = new uinode();
			this.mScrollCtl.mId = 3;
			node.AddChild(this.mScrollCtl);
			this.mScrollCtl.mRect = new Rect(0f, 0f, node.mRect.width, node.mRect.height);
			runOnce = false;
		}
	}

	private void ClearItemNode()
	{
		IEnumerator enumerator = this.mItemUsed.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				uinode itemNode = (uinode)enumerator.Current;
				// Each node is detached from its parent and its mIsDrySon flag cleared before
				// pooling; ReInitCard sets the flag again when the node is reused.
				itemNode.DelSelf();
				itemNode.mIsDrySon = false;
				this.mItemUnUsed.Add(itemNode);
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

	private uinode GetItemNode()
	{
		uinode result;
		// Pooled nodes are taken from the end of the list; a new card layout is loaded only when
		// the pool is empty.
		if (this.mItemUnUsed.Count > 0)
		{
			uinode pooled = (uinode)this.mItemUnUsed[this.mItemUnUsed.Count - 1];
			this.mItemUnUsed.RemoveAt(this.mItemUnUsed.Count - 1);
			result = pooled;
		}
		else
		{
			uinode cardNode = gDefine.gUIManager.LoadInGame("ui_list_card_1");
			uinode starNode = cardNode.FindById(2, true);
			// An image-less child is placed at the origin of part 2, the same structure Load gives
			// the big card.
			uinode starChild = new uinode();
			starChild.mComImageId = -1;
			starChild.mRect = starNode.mRect;
			starChild.mRect.x = 0f;
			starChild.mRect.y = 0f;
			starNode.AddChild(starChild);
			result = cardNode;
		}
		return result;
	}

	private void ReInitBigCard(int cardId)
	{
		uinode bigCard = this.mBigCard;
		bigCard.mIsDrySon = false;
		CResCard card = gDefine.gResCard.GetCard(cardId);
		CSaveCard saveCard = gDefine.gPlayerData.GetCard(cardId);
		// With no save entry, only the card back chosen by pinzhi and a blanked part 3 stay
		// visible, parts 2 and 4 to 7 are hidden and the description text is cleared.
		if (saveCard == null)
		{
			uinode part = bigCard.FindById(1, true);
			part.mComImageId = gDefine.GetCardBackByPinZhi(card.pinzhi);
			int i = 2;
			while (i <= 7)
			{
				part = bigCard.FindById(i, true);
				if (i == 3)
				{
					part.mComImageId = -1;
					part.mText = string.Empty;
					part.mVisible = true;
				}
				else
				{
					part.mVisible = false;
				}
				i++;
			}
			part = bigCard.FindById(6, true);
			part.mVisible = false;
			part = bigCard.FindById(8, true);
			part.mText = string.Empty;
		}
		else
		{
			uinode part = bigCard.FindById(1, true);
			part.mComImageId = gDefine.GetCardFrontByPinZhi(card.pinzhi);
			part.mVisible = true;
			part = bigCard.FindById(2, true);
			part.mComImageId = gDefine.GetStarIconByStarNum(saveCard.starnum);
			part.mVisible = true;
			part = bigCard.FindById(3, true);
			part.mComImageId = card.icon;
			part.mVisible = true;
			part = bigCard.FindById(4, true);
			part.mText = card.name;
			part.mColorR = 1f;
			part.mColorG = 248f / 255f;
			part.mColorB = 136f / 255f;
			part.mVisible = true;
			part = bigCard.FindById(5, true);
			part.mVisible = true;
			part = bigCard.FindById(6, true);
			part.mVisible = false;
			part = bigCard.FindById(7, true);
			part.mVisible = true;
			part.mIsPercX = true;
			// The bar fills by exp over starnum + 1, the experience needed for the next star; with
			// starnum 2 and exp 1 it is one third full.
			float exp = (float)saveCard.exp;
			float expForStar = (float)(saveCard.starnum + 1);
			part.mCurPercWidth = exp / expForStar;
			part.mIs3Piece = false;
			part = bigCard.FindById(8, true);
			string text = card.text;
			// Each placeholder gets its base value plus the per-star bonus times starnum,
			// truncated by the int cast: value_1 10, add_1 2.5 and starnum 3 give 17.5, shown as
			// 17.
			int value1 = (int)(card.value_1 + card.add_1 * (float)saveCard.starnum);
			text = text.Replace("<<value_1>>", value1.ToString());
			int value2 = (int)(card.value_2 + card.add_2 * (float)saveCard.starnum);
			text = text.Replace("<<value_2>>", value2.ToString());
			int cd = (int)(card.CD + card.add_CD * (float)saveCard.starnum);
			text = text.Replace("<<cd>>", cd.ToString());
			part.mText = text;
		}
		// mIsDrySon is cleared while the parts change and set again once they are done, the same
		// bracket used around each edit of a card node in this class.
		bigCard.mIsDrySon = true;
	}

	/// <summary>
	/// Builds a grid card the same way ReInitBigCard builds the big card, without the description
	/// text of part 8.
	/// </summary>
	private void ReInitCard(uinode n, int cardId)
	{
		n.mIsDrySon = false;
		CResCard card = gDefine.gResCard.GetCard(cardId);
		CSaveCard saveCard = gDefine.gPlayerData.GetCard(cardId);
		if (saveCard == null)
		{
			uinode part = n.FindById(1, true);
			part.mComImageId = gDefine.GetCardBackByPinZhi(card.pinzhi);
			int i = 2;
			while (i <= 7)
			{
				part = n.FindById(i, true);
				if (i == 3)
				{
					part.mComImageId = -1;
					part.mText = string.Empty;
					part.mVisible = true;
				}
				else
				{
					part.mVisible = false;
				}
				i++;
			}
			part = n.FindById(6, true);
			part.mVisible = false;
		}
		else
		{
			uinode part = n.FindById(1, true);
			part.mComImageId = gDefine.GetCardFrontByPinZhi(card.pinzhi);
			part.mVisible = true;
			part = n.FindById(2, true);
			part.mComImageId = gDefine.GetStarIconByStarNum(saveCard.starnum);
			part.mVisible = true;
			part = n.FindById(3, true);
			part.mComImageId = card.icon;
			part.mVisible = true;
			part = n.FindById(4, true);
			part.mText = card.name;
			part.mColorR = 1f;
			part.mColorG = 248f / 255f;
			part.mColorB = 136f / 255f;
			part.mVisible = true;
			part = n.FindById(5, true);
			part.mVisible = true;
			part = n.FindById(6, true);
			part.mVisible = false;
			part = n.FindById(7, true);
			part.mVisible = true;
			part.mIsPercX = true;
			float exp = (float)saveCard.exp;
			float expForStar = (float)(saveCard.starnum + 1);
			part.mCurPercWidth = exp / expForStar;
			part.mIs3Piece = false;
		}
		n.mIsDrySon = true;
	}

	private void ReSetParam()
	{
		this.mCardMap.Clear();
		// Card ids 1 to 12 fill the map in order, so mCardMap[id - 1] is the node for a card id,
		// which Update and ChooseCard rely on.
		for (int i = 0; i < 12; i++)
		{
			uinode itemNode = this.GetItemNode();
			this.ReInitCard(itemNode, i + 1);
			this.mCardMap.Add(itemNode);
			// Cards run down columns of three: column i / 3 is a quarter of the width apart and
			// row i % 3 a third of the height; i = 7 is column 2, row 1, so x is half the width
			// and y a third of the height.
			itemNode.mRect.x = (float)(i / 3) * this.mScrollCtl.mRect.width / 4f;
			itemNode.mRect.y = (float)(i % 3) * this.mScrollCtl.mRect.height / 3f;
			this.mScrollCtl.AddChild(itemNode);
			this.mItemUsed.Add(itemNode);
		}
	}

	public void Load()
	{
		this.mNode = gDefine.gUIManager.LoadInGame("ui_list_card");
		// A half-black backdrop becomes the parent of the panel and is registered with the UI
		// manager; its visibility is what IsVisible and Update test.
		this.mBack = new uinode();
		this.mBack.mComImageId = gDefine.halfBlackTexId;
		this.mBack.AddChild(this.mNode);
		gDefine.gUIManager.AddUinode(this.mBack);
		// The big card is kept out of the registered tree; OnGUI draws it while a sequence runs.
		this.mBigCard = gDefine.gUIManager.LoadInGame("ui_list_card_2");
		uinode starNode = this.mBigCard.FindById(2, true);
		// This image-less child of part 2 is what the Star step switches to the new star icon and
		// zooms.
		uinode starChild = new uinode();
		starChild.mComImageId = -1;
		starChild.mRect = starNode.mRect;
		starChild.mRect.x = 0f;
		starChild.mRect.y = 0f;
		starNode.AddChild(starChild);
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
		uinode closeButton = this.mNode.FindById(1, false);
		// The close button is pinned to the top edge before its position is recalculated.
		closeButton.mCurRect.y = 0f;
		closeButton.ReClcPos(gDefine.CalcUIScale(), true, true);
		this.mBack.UpdateState();
		// The big card is placed and scaled by the same rules as the panel.
		rect = gDefine.CalcUIPos(this.mBigCard.mRect, true, true, 1f);
		scale = gDefine.CalcUIScale();
		this.mBigCard.mCurRect = rect;
		this.mBigCard.ReClcPos(scale, true, false);
		this.mBigCard.UpdateState();
	}

	public void ChangeResolution()
	{
		// Only a visible screen is rebuilt; a hidden one is laid out by its next Show.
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
				this.Show(true);
			}
			// mWaitTime counts down only on visible frames, so a running sequence pauses while the
			// screen is hidden.
			this.mWaitTime -= Time.deltaTime;
			// mMouseT measures how long the left button has been held; each press restarts it at
			// zero.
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
				// Each pass runs one step and breaks, except End, which with more cards queued
				// sets Begin and loops so the next card starts in the same frame.
				while (true)
				{
					if (this.mCurStep == ui_cardmap.eStep.Begin)
					{
						int cardId = this.mNewCard[0];
						// Card ids must be 1 to 12 to index mCardMap. The grid node is hidden so
						// only OnGUI draws it, and its rect is saved for MoveToBack and
						// ClearNewCard.
						this.mCurCardNode = this.mCardMap[cardId - 1];
						this.mCurCardNode.mVisible = false;
						this.mCurCardNodeOriRect = this.mCurCardNode.mCurRect;
						this.mCurStep = ui_cardmap.eStep.MoveToFront;
						this.mWaitTime = 1f;
						// The big card is filled but kept hidden during the one-second pause
						// before the card moves.
						this.ReInitBigCard(this.mNewCard[0]);
						this.mBigCard.UpdateState();
						this.mBigCard.mVisible = false;
						break;
					}
					if (this.mCurStep == ui_cardmap.eStep.MoveToFront)
					{
						// The rect jumps to the screen centre and the move effect gets the offset
						// to the old place, over 0.3 s; on a screen 800 wide a card 100 wide
						// centres at x 350, so from x 50 the offset is -300. Screen.width / 2 is
						// integer division.
						float centreX = (float)(Screen.width / 2) - this.mCurCardNode.mCurRect.width / 2f;
						float centreY = (float)(Screen.height / 2) - this.mCurCardNode.mCurRect.height / 2f;
						float offX = this.mCurCardNode.mCurRect.x - centreX;
						float offY = this.mCurCardNode.mCurRect.y - centreY;
						this.mCurCardNode.mCurRect.x = centreX;
						this.mCurCardNode.mCurRect.y = centreY;
						gDefine.gUIManager.mUIAction.AddEffectMove(this.mCurCardNode, 0.3f, offX, offY, null);
						this.mCurStep = ui_cardmap.eStep.ChangeBig;
						this.mWaitTime = 0.3f;
						break;
					}
					if (this.mCurStep == ui_cardmap.eStep.ChangeBig)
					{
						this.mBigCard.mVisible = true;
						this.ReInitBigCard(this.mNewCard[0]);
						this.mBigCard.UpdateState();
						// Without a save entry the card takes the SE0 and SE1 branch; with one it
						// goes to Progress.
						CSaveCard saveCard = gDefine.gPlayerData.GetCard(this.mNewCard[0]);
						if (saveCard == null)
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
						// Part 6 of the big card gets the frame animation, which is started, and
						// the step then waits one second.
						this.mBigCard.mIsDrySon = false;
						uinode seNode = this.mBigCard.FindById(6, true);
						seNode.mFrameImageId = gDefine.gCardMapBrowSE;
						Rect mFrameTexRect = new Rect();
						seNode.mFrameTex = gDefine.gCImage.GetTex(gDefine.gCardMapBrowSE, ref mFrameTexRect);
						seNode.mFrameTexRect = mFrameTexRect;
						seNode.mFrameAnim = gDefine.gAnim.CreateAnim(gDefine.gCardMapBrowSE, false);
						seNode.mFrameAnim.Begin(false);
						seNode.mVisible = true;
						this.mBigCard.mIsDrySon = true;
						this.mCurStep = ui_cardmap.eStep.SE1;
						this.mWaitTime = 1f;
						break;
					}
					if (this.mCurStep == ui_cardmap.eStep.SE1)
					{
						int cardId = this.mNewCard[0];
						// The card is added to the player data after the effect, and both views
						// are rebuilt from the new save entry before the pause in StarSleep.
						gDefine.gPlayerData.AddCard(cardId);
						this.ReInitCard(this.mCurCardNode, cardId);
						this.ReInitBigCard(cardId);
						this.mBigCard.UpdateState();
						this.mCurCardNode.UpdateState();
						this.mCurStep = ui_cardmap.eStep.StarSleep;
						this.mWaitTime = 0.3f;
						break;
					}
					if (this.mCurStep == ui_cardmap.eStep.Progress)
					{
						CSaveCard saveCard = gDefine.gPlayerData.GetCard(this.mNewCard[0]);
						// A card at five stars or more gains no experience and moves to
						// ChangeSmall after a one-second pause.
						if (saveCard.starnum >= 5)
						{
							this.mCurStep = ui_cardmap.eStep.ChangeSmall;
							this.mWaitTime = 1f;
						}
						else
						{
							this.mBigCard.mIsDrySon = false;
							// The bar animates over one second from the old fill to the fill after
							// one more point; starnum 1 and exp 1 go from 0.5 to 1.0. The save
							// entry changes here, before the animation ends.
							float exp = (float)saveCard.exp;
							float toExp = exp + 1f;
							float expForStar = (float)(saveCard.starnum + 1);
							uinode bar = this.mBigCard.FindById(7, true);
							bar.mIs3Piece = false;
							bar.mIs9Piece = false;
							saveCard.exp++;
							gDefine.gUIManager.mUIAction.AddEffectProgressBar(bar, exp / expForStar, toExp / expForStar, 1f);
							this.mCurStep = ui_cardmap.eStep.Star;
							this.mWaitTime = 1f;
							this.mBigCard.mIsDrySon = true;
						}
						break;
					}
					if (this.mCurStep == ui_cardmap.eStep.Star)
					{
						CSaveCard saveCard = gDefine.gPlayerData.GetCard(this.mNewCard[0]);
						float expForStar = (float)(saveCard.starnum + 1);
						// A star is gained once exp reaches starnum + 1: starnum 1 with exp 2
						// becomes starnum 2 with exp 0, and the star child of part 2 shows the new
						// icon with a 0.4 s zoom.
						if ((float)saveCard.exp >= expForStar)
						{
							if (saveCard.starnum < 5)
							{
								saveCard.starnum++;
								saveCard.exp = 0;
								this.mBigCard.mIsDrySon = false;
								uinode starNode = this.mBigCard.FindById(2, true);
								starNode = starNode.child;
								starNode.mComImageId = gDefine.GetStarIconByStarNum(saveCard.starnum);
								starNode.mVisible = true;
								starNode.UpdateState();
								gDefine.gUIManager.mUIAction.AddEffectZoomIn(starNode, 0.4f, 4f, null);
								this.mBigCard.mIsDrySon = true;
								this.mCurStep = ui_cardmap.eStep.StarSleep;
								this.mWaitTime = 0.4f;
							}
							else
							{
								// With no star gained the card shrinks back after 0.2 s.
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
						// Both views are rebuilt from the save entry so the grid card shows the
						// new state, and the big card then stays up for 1.8 s.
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
						// Hiding the big card with a zero wait lets MoveToBack run on the next
						// frame.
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
						// Mirrors MoveToFront: the rect returns to the saved grid place and the
						// move effect gets the offset from the centre over 0.3 s, with a 0.5 s
						// pause before End.
						float offX = this.mCurCardNode.mCurRect.x - this.mCurCardNodeOriRect.x;
						float offY = this.mCurCardNode.mCurRect.y - this.mCurCardNodeOriRect.y;
						this.mCurCardNode.mCurRect = this.mCurCardNodeOriRect;
						gDefine.gUIManager.mUIAction.AddEffectMove(this.mCurCardNode, 0.3f, offX, offY, null);
						this.mCurStep = ui_cardmap.eStep.End;
						this.mWaitTime = 0.5f;
						break;
					}
					// A step with no branch above ends the pass without changing state.
					if (this.mCurStep != ui_cardmap.eStep.End)
					{
						break;
					}
					this.mBigCard.mVisible = false;
					// The head entry is finished, and its card goes back to being drawn by the
					// grid.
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
			// The tip opens only when no sequence runs, no GUI control changed this frame, the tip
			// is not already shown and the button is held.
			if (this.mCurStep == ui_cardmap.eStep.Null && !GUI.changed && !gDefine.gUIManager.mCardTip.IsVisible() && this.mMouseDown)
			{
				// A scroll delta above 5 restarts the hold timer, so scrolling does not open a
				// tip.
				if (Input.mouseScrollDelta.magnitude > 5f)
				{
					this.mMouseT = 0f;
				}
				if (this.mMouseT > 0.05f)
				{
					Vector3 mousePosition = Input.mousePosition;
					// Input.mousePosition counts y from the bottom while GUI rects count from the
					// top, so y is flipped before hit testing.
					mousePosition.y = (float)Screen.height - mousePosition.y;
					int cardId = this.ChooseCard(mousePosition);
					if (cardId > 0)
					{
						uinode cardNode = this.mCardMap[cardId - 1];
						gDefine.gUIManager.mCardTip.AddCardRef(cardId, cardNode);
						gDefine.gUIManager.mCardTip.Show(true);
					}
				}
			}
		}
	}

	private int ChooseCard(Vector3 p)
	{
		// Returns the card id, index + 1, of the first card whose current rect holds the point, or
		// -1 when none does.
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

	/// <summary>
	/// Item nodes placed in the grid; ClearItemNode moves them to mItemUnUsed, which GetItemNode
	/// draws from.
	/// </summary>
	public ArrayList mItemUsed = new ArrayList();

	private ArrayList mItemUnUsed = new ArrayList();

	/// <summary>
	/// Queue of card ids to animate; entry 0 belongs to the running sequence and is removed at End.
	/// </summary>
	private List<int> mNewCard = new List<int>();

	/// <summary>
	/// Grid nodes indexed by card id minus one, rebuilt by ReSetParam.
	/// </summary>
	private List<uinode> mCardMap = new List<uinode>();

	public float mItemUIScale = 1f;

	public int mItemNum;

	public int mReliveNum;

	/// <summary>
	/// Grid node being animated, set from Begin until End or ClearNewCard.
	/// </summary>
	private uinode mCurCardNode;

	private Rect mCurCardNodeOriRect;

	/// <summary>
	/// Seconds left before Update runs the next step.
	/// </summary>
	private float mWaitTime;

	private bool mMouseDown;

	private float mMouseT;

	private uinode mBigCard;

	private ui_cardmap.eStep mCurStep;

	/// <summary>
	/// Steps run Begin, MoveToFront, ChangeBig, then SE0 and SE1 for a card without a save entry or
	/// Progress and Star for one with it, then StarSleep, ChangeSmall, MoveToBack and End; Progress
	/// and Star jump to ChangeSmall when no experience or star is gained.
	/// </summary>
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
