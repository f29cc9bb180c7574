/*
 * Shows a purchase panel for one item, set through itemId, with buy buttons for 1, 5 and 10 units
 * that cost the item price times the count in red crystal. Load builds the layout the first time
 * Show runs and wires its buttons to CallBack. Each Show(true) refills icons, prices and the
 * player's balances, then lays the panel over a full-screen backdrop. CallBack changes player data
 * or switches screens and sets mChange. Update turns that flag into a fresh Show on the next frame
 * while the panel is visible.
 */
using UnityEngine;

public class ui_BuyKeLe
{
    /// <summary>
    /// itemId starts at -1, so it must be set to a real item before the first Show(true), because
    /// ReSetParam looks the item up by it.
    /// </summary>
    public ui_BuyKeLe()
    {
        itemId = -1;
    }

    public bool IsVisible()
    {
        if (mBack == null)
            return false;
        return mBack.mVisible;
    }

    /// <summary>
    /// Button ids match InitGirdButton: 2 returns to the growth screen, 8 opens the crystal shop,
    /// and 19, 29 and 39 buy 1, 5 or 10 units.
    /// </summary>
    public void CallBack(int id, ref uinode node)
    {
        if (id == 2)
        {
            Show(false);
            gDefine.gGrowUpUI.Show(true);
        }
		else if(id == 8)
		{
			Show(false);
			gDefine.gBuyCrystalUI.Clear();
			gDefine.gBuyCrystalUI.mIsFormBuyKeLe = true;
			gDefine.gBuyCrystalUI.Show(true);
		}
		else if(id == 19)
		{
			CItemData it = gDefine.gItem.Get(itemId);
			int need = it.price;
			if(gDefine.gPlayerData.mPlayerRedCrystal >= need)
			{
				// The purchase goes through only when the balance covers the whole cost. The
				// crystal is taken before the items are added.
				gDefine.gPlayerData.mPlayerRedCrystal -= need;
				gDefine.gPlayerData.AddItem(itemId, 1);
				gDefine.gUIManager.AddTip("获得" + it.name + " x1", 1f, 0.8f, 0.1f, 0.5f);
				mChange = true;
				// The panel stays open after a purchase, and mChange makes Update redraw it so the
				// crystal readout shows the new balance.
				return;
			}
			else
			{
				// With too little crystal, this panel closes and the crystal shop opens, cleared
				// first and flagged through mIsFormBuyKeLe as opened from here.
				Show(false);
				gDefine.gBuyCrystalUI.Clear();
				gDefine.gBuyCrystalUI.mIsFormBuyKeLe = true;
				gDefine.gBuyCrystalUI.Show(true);
			}
		}
		else if(id == 29)
		{
			CItemData it = gDefine.gItem.Get(itemId);
			// There is no bulk discount. With a price of 30, five cost 150 and ten cost 300; a
			// balance of 200 buys five and leaves 50, while the x10 button opens the crystal shop
			// instead.
			int need = it.price*5;
			if(gDefine.gPlayerData.mPlayerRedCrystal >= need)
			{
				gDefine.gPlayerData.mPlayerRedCrystal -= need;
				gDefine.gPlayerData.AddItem(itemId, 5);
				gDefine.gUIManager.AddTip("获得" + it.name + " x5", 1f, 0.8f, 0.1f, 0.5f);
				mChange = true;
				return;
			}
			else
			{
				Show(false);
				gDefine.gBuyCrystalUI.Clear();
				gDefine.gBuyCrystalUI.mIsFormBuyKeLe = true;
				gDefine.gBuyCrystalUI.Show(true);
			}
		}
		else if(id == 39)
		{
			CItemData it = gDefine.gItem.Get(itemId);
			int need = it.price*10;
			if(gDefine.gPlayerData.mPlayerRedCrystal >= need)
			{
				gDefine.gPlayerData.mPlayerRedCrystal -= need;
				gDefine.gPlayerData.AddItem(itemId, 10);
				gDefine.gUIManager.AddTip("获得" + it.name + " x10", 1f, 0.8f, 0.1f, 0.5f);
				mChange = true;
				return;
			}
			else
			{
				Show(false);
				gDefine.gBuyCrystalUI.Clear();
				gDefine.gBuyCrystalUI.mIsFormBuyKeLe = true;
				gDefine.gBuyCrystalUI.Show(true);
			}
		}
		
        // After a screen switch the panel is hidden, so Update leaves this flag set until the
        // panel is next visible, then runs one extra Show.
        mChange = true;
    }

    public void Show(bool visible = true)
    {
        // Load runs lazily on the first call; the second null check covers a layout that did not
        // load.
        if(mNode == null)
        {
            Load();
        }
        if(mNode == null)
            return;

        if(visible)
        {
			ReSetParam();
            ResetPos();
            mBack.UpdateState();

            // Showing takes button lock level 1, the same level InitGirdButton gives every button
            // here, and hiding releases it.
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
        //其他网格初始化
        {
            uinode n = mNode.FindById(8, false);
            n.mCallBack = CallBack;
            n.mIsButton = true;
			n.mButtonLockLVL = 1;
        }


        {
            uinode n = mNode.FindById(2, false);
            n.mCallBack = CallBack;
            n.mIsButton = true;
			n.mButtonLockLVL = 1;
        }
		
        {
            uinode n = mNode.FindById(19, false);
            n.mCallBack = CallBack;
			n.mIsButton = true;
			n.mButtonLockLVL = 1;
        }
		
        {
            uinode n = mNode.FindById(29, false);
            n.mCallBack = CallBack;
			n.mIsButton = true;
			n.mButtonLockLVL = 1;
        }
		
        {
            uinode n = mNode.FindById(39, false);
            n.mCallBack = CallBack;
			n.mIsButton = true;
			n.mButtonLockLVL = 1;
        }
    }

    void ReSetParam()
	{
		// Everything below is rebuilt from itemId and player data on each show, so prices and
		// balances track purchases.
		CItemData it = gDefine.gItem.Get(itemId);
		
		//图标
        uinode nn;
		
        nn = mNode.FindById(11, false);
        nn.mComImageId = it.icon;
		nn = mNode.FindById(21, false);
        nn.mComImageId = it.icon;
		nn = mNode.FindById(31, false);
        nn.mComImageId = it.icon;
		
		// Counts are drawn as digit images: x1 and x5 show one digit and hide the second slot,
		// while x10 shows a 1 followed by a 0.
		nn = mNode.FindById(13, false);
		nn.mComImageId = gDefine.GetNumIcon(1);
		nn = mNode.FindById(14, false);
		nn.mVisible = false;
		
		nn = mNode.FindById(23, false);
		nn.mComImageId = gDefine.GetNumIcon(5);
		nn = mNode.FindById(24, false);
		nn.mVisible = false;
		
		nn = mNode.FindById(33, false);
		nn.mComImageId = gDefine.GetNumIcon(1);
		nn = mNode.FindById(34, false);
		nn.mComImageId = gDefine.GetNumIcon(0);
		
		nn = mNode.FindById(17, false);
        nn.mText = it.price.ToString();
		nn = mNode.FindById(27, false);
        nn.mText = (it.price*5).ToString();
		nn = mNode.FindById(37, false);
        nn.mText = (it.price*10).ToString();
		
		nn = mNode.FindById(15, false);
		nn.mText = it.name + "x1";
		nn = mNode.FindById(25, false);
		nn.mText = it.name + "x5";
		nn = mNode.FindById(35, false);
		nn.mText = it.name + "x10";
		
		// Nodes 5 and 7 show the player's money and red crystal.
		nn = mNode.FindById(5, false);
		nn.mText = gDefine.gPlayerData.mPlayerMoney.ToString();
		nn = mNode.FindById(7, false);
		nn.mText = gDefine.gPlayerData.mPlayerRedCrystal.ToString();
	}
	
    public void Load()
    {
        // The layout is wrapped in a new backdrop node with the half-black texture and registered
        // with the UI manager; buttons are wired only after the nodes exist.
        mNode = gDefine.gUIManager.LoadInGame("ui_buy_exp");
        mBack = new uinode();
        mBack.mComImageId = gDefine.halfBlackTexId;
        mBack.AddChild(mNode);
        gDefine.gUIManager.AddUinode(mBack);

        InitGirdButton();
    }
    void ResetPos()
    {
        // The backdrop fills the screen, and the layout is placed and scaled from its authored
        // rect.
        mBack.mRect.x = 0f;
        mBack.mRect.y = 0f;
        mBack.mRect.width = Screen.width;
        mBack.mRect.height = Screen.height;
        mBack.mCurRect = mBack.mRect;

        Rect r = gDefine.CalcUIPos(mNode.mRect, true);
        float scale = gDefine.CalcUIScale();
        mNode.mCurRect = r;
        mNode.ReClcPos(scale, true);
		
		{
			// After layout, nodes 4 and 6 are moved to the top edge (y 0) and recalculated.
			uinode n = mNode.FindById(4, false);
			n.mCurRect.y = 0f;
			n.ReClcPos(gDefine.CalcUIScale(), true,true);
			
			n = mNode.FindById(6, false);
			n.mCurRect.y = 0f;
			n.ReClcPos(gDefine.CalcUIScale(), true,true);
		}
		
        mBack.UpdateState();
    }
    public void ChangeResolution()
    {
        // Re-showing an open panel recomputes positions for the new Screen size; a hidden panel is
        // laid out on its next Show.
        if(mBack != null && mBack.mVisible)
        {
            Show();
        }
    }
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

    /// <summary>
    /// Set by callbacks and consumed by Update, which clears it before calling Show.
    /// </summary>
    public bool mChange = false;

    public uinode mNode;

    uinode mBack;
	
	public int itemId;
}
