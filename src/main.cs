/*
 * Scene entry point that drives the game. Start calls Init, which loads data tables and player
 * data, builds every UI screen hidden except the start screen, and sets the player's starting
 * values. Each Update refills stamina from elapsed wall-clock time, re-lays out every screen when
 * the width changes, then ticks the game, screens and effects. OnGUI hands drawing to
 * gDefine.gUIManager unless edit mode is on. The other methods draw immediate-mode editor panels
 * for NPCs, blocks, NPC paths, begin positions and save or load, sharing scroll offsets and row
 * counts.
 */
using UnityEngine;
using System.IO;
using System;
using System.Threading;


public class  main  : MonoBehaviour {

	string mNpcPathstr = string.Empty;
	int    mSelectNpcId = -1;
	int    mSelectBlockId = -1;
	/// <summary>
	/// Width seen at the last layout pass; Update compares against it to detect rotation or resize.
	/// </summary>
	float  mSreenWidth;
	public Shader mComShader;
	public Shader mSeShader;
	public GUISkin mSkin;
    /// <summary>
    /// Scroll offset shared by the first list of whichever editor panel is drawn; scroll2 plays the
    /// same role for the second list.
    /// </summary>
    Vector2 scrollImage ;
    Vector2 scroll2;
    /// <summary>
    /// mItem2Num and mItemNum hold the row counts of the second and first lists from the previous
    /// GUI pass; they size the scroll content before being recounted.
    /// </summary>
    int mItem2Num;
    float mMouseUpCoolDown;
    int mItemNum;
    public string mPathfilename = string.Empty;
    public string mEditStageIdStr = string.Empty;
    bool mEditMouseDown;
    Vector3 mBeginworldpos;
    Texture2D mTex2dBlue;
    Texture2D mTex2dRed;

    Texture mEditBackTex;
    Rect mEditImageUV = new Rect();
    /// <summary>
    /// Creates the 2x2 solid blue and red textures for editor lines on first use; later calls
    /// return at once.
    /// </summary>
    public void ReadyEditTex()
    {
        // Both textures are created together, so checking blue alone is enough.
        if(mTex2dBlue == null)
        {
            mTex2dBlue = new Texture2D(2,2);
            mTex2dRed = new Texture2D(2,2);
			for (int j = 0; j < 2; j++) {
				 
                for (int k = 0; k < 2; k++) {
				    mTex2dBlue.SetPixel (j, k, new Color (0, 0, 1));
				    mTex2dRed.SetPixel (j, k, new Color (1, 0, 0));
				}
			}
            // Apply uploads the SetPixel changes; without it the textures would not show the
            // colours.
            mTex2dBlue.Apply();
            mTex2dRed.Apply();
        }
    }

    /// <summary>
    /// Draws only axis-aligned lines as filled rectangles of thickness size: equal x values give a
    /// vertical bar from y to y1, otherwise a horizontal bar from x to x1 at y, with y1 ignored.
    /// </summary>
    public void DrawLine(float x,float y, float x1, float y1,int size,bool isRed)
    {
        ReadyEditTex();
        Texture tex = mTex2dBlue;
        if(isRed) tex = mTex2dRed;
        if (x == x1)
            GUI.DrawTexture(new Rect(x, y, size, (y1 - y)), tex);
        else
            GUI.DrawTexture(new Rect(x, y, (x1 - x), size), tex);
    }
    /// <summary>
    /// Outlines a square centred on pos with 2-pixel edges; size is halved by integer division, so
    /// 20 puts edges at pos plus or minus 10, and 21 gives the same.
    /// </summary>
    public void DrawBox(Vector3 pos,int size,bool isred)
    {
        size = size / 2;
        // Top edge: for pos (100, 100) and size 20 this draws Rect(90, 90, 20, 2).
        DrawLine(pos.x - size, pos.y-size, pos.x + size, pos.y-size,2,isred);
        DrawLine(pos.x - size, pos.y + size, pos.x + size, pos.y + size, 2, isred);
        // Left and right edges take the vertical branch of DrawLine because their two x values
        // match.
        DrawLine(pos.x - size, pos.y - size, pos.x - size, pos.y + size, 2, isred);
        DrawLine(pos.x + size, pos.y - size, pos.x + size, pos.y + size, 2, isred);

    }

	void  Start () {
		Init();
	}
    void Update() {   
        // Stamina refill: one point per 30 minutes of wall-clock time since mFreeTiLiTime, capped
        // at mPlayerMaxTiLi.
        if (gDefine.gPlayerData.mPlayerTiLi < gDefine.gPlayerData.mPlayerMaxTiLi)
        {
            // Both tick counts are divided by 10,000,000 ticks per second, giving elapsed whole
            // seconds.
            int span = (int)(System.DateTime.Now.Ticks / 10000000 - gDefine.gPlayerData.mFreeTiLiTime / 10000000);
            if (span > 0)
            {
                // 1800 seconds per point, so 3700 seconds elapsed gives 2 points.
                int addtili = span / (30 * 60);
                if (addtili > 0)
                {
                    // Reaching the cap sets stamina to the maximum without moving mFreeTiLiTime.
                    if (gDefine.gPlayerData.mPlayerTiLi + addtili >= gDefine.gPlayerData.mPlayerMaxTiLi)
                    {
                        gDefine.gPlayerData.mPlayerTiLi = gDefine.gPlayerData.mPlayerMaxTiLi;
                    }
                    else
                    {
                        gDefine.gPlayerData.mPlayerTiLi += addtili;
                        // Advances the reference time only by the seconds spent, in ticks, so the
                        // remainder carries over: after 3700 seconds and 2 points, 100 seconds
                        // stay counted toward the next point.
                        gDefine.gPlayerData.mFreeTiLiTime += addtili * (30 * 60) * 10000000L;
                    }
                    gDefine.gStageUI.mChange = true;
                }
            }
        }


        // Width change means a rotation or resize; every screen is told to lay itself out again.
        if(mSreenWidth != Screen.width)
        {
            gDefine.gFightUpUI.ChangeResolution();
            gDefine.gStartUI.ChangeResolution();
            gDefine.gLoseUI.ChangeResolution();
            gDefine.gWinUI.ChangeResolution();
            gDefine.gChapterUI.ChangeResolution();
            gDefine.gStageUI.ChangeResolution();
            gDefine.gPlayerSkillUI.ChangeResolution(); 
            gDefine.gPrepareUI.ChangeResolution();
            gDefine.gNoticeUp.ChangeResolution();
            gDefine.gGrowUpUI.ChangeResolution();
            gDefine.gChooseCardUI.ChangeResolution();
            gDefine.gCardmapUI.ChangeResolution();
            gDefine.gChooseSpriteUI.ChangeResolution();
            gDefine.mBigTip.ChangeResolution();
            gDefine.gChooseCardStep1UI.ChangeResolution();
            gDefine.mBuyFoodUI.ChangeResolution();
            gDefine.gBuyCrystalUI.ChangeResolution();
            gDefine.mBuyKeLeUI.ChangeResolution();
            gDefine.mMainUI.ChangeResolution();
            gDefine.gChangeCard.ChangeResolution();
            gDefine.gAchiveUI.ChangeResolution();
            // Storing the new width makes the layout pass run once per change rather than every
            // frame.
            mSreenWidth = Screen.width;

          
          

        }
      
      
        // Ticks the game, every UI screen, the UI manager and effects once per frame.
        gDefine.gFightUpUI.Update();
        gDefine.mGame.Update();
        gDefine.gLoseUI.Update();
        gDefine.gWinUI.Update();
        gDefine.gChapterUI.Update();
        gDefine.gStageUI.Update();
        gDefine.gPlayerSkillUI.Update();  
        gDefine.gPrepareUI.Update();
        gDefine.gGrowUpUI.Update();
        gDefine.gChooseCardUI.Update();
        gDefine.gCardmapUI.Update();
        gDefine.gChooseSpriteUI.Update();
        gDefine.gChooseCardStep1UI.Update();
        gDefine.gUIManager.Update();
        gDefine.gSE.Update();
        gDefine.gNoticeUp.Update();
        gDefine.mBigTip.Update();
        gDefine.mBuyFoodUI.Update();
        gDefine.gBuyCrystalUI.Update();
        gDefine.mBuyKeLeUI.Update();
        gDefine.mMainUI.Update();
        gDefine.gChangeCard.Update();
        gDefine.gAchiveUI.Update();
		// Blocks the main thread for at least one millisecond each frame.
		Thread.Sleep(1);
	}

    /// <summary>
    /// Runs once from Start, before the first Update.
    /// </summary>
    void Init()
    {
        gDefine.gUIManager.mSkin = mSkin;
        // AutoRotation limited to the two portrait orientations.
        Screen.orientation = ScreenOrientation.AutoRotation;
        Screen.autorotateToLandscapeLeft = false;
        Screen.autorotateToLandscapeRight = false;
        Screen.autorotateToPortrait = true;
        Screen.autorotateToPortraitUpsideDown = true;
        // -1 is SleepTimeout.NeverSleep, which keeps the screen from dimming while the game runs.
        Screen.sleepTimeout = -1;
        Application.targetFrameRate = 60;

        // Recording the width now keeps the first Update from running a layout pass.
        mSreenWidth = Screen.width;
        gDefine.gSE.Load();
		gDefine.gResAchive.Load ();
		gDefine.gItem.Load();
		gDefine.gStage.Load();
		gDefine.gResSprite.Load();
		gDefine.gResSpritelvl.Load();
		gDefine.gResNpc.Load();
		gDefine.gResCard.Load();
		gDefine.gResSkill.Load();
        gDefine.gBlock.Load();        
        gDefine.gCImage.LoadData();
        gDefine.gPlayerData.Load();

        // The shaders come from Inspector fields on this component and are handed to the object
        // manager.
        gDefine.mObjManager.shader = mComShader;
        gDefine.mObjManager.shaderSE = mSeShader;
      

        gDefine.mLevelManager.Init();    
        // Each screen is loaded and then hidden; only gStartUI is shown at launch.
        gDefine.mMainUI.Load();
        gDefine.mMainUI.Show(false);

        gDefine.gFightUpUI.Load();
        gDefine.gFightUpUI.Show(false);
        gDefine.gStartUI.Load();
        gDefine.gStartUI.Show(true);
        gDefine.gLoseUI.Load();
        gDefine.gLoseUI.Show(false);
        gDefine.gWinUI.Load();
        gDefine.gWinUI.Show(false);
        gDefine.gChapterUI.Load();
        gDefine.gChapterUI.Show(false);
        gDefine.gStageUI.Load();
        gDefine.gStageUI.Show(false);
        gDefine.gPlayerSkillUI.Load();
        gDefine.gPlayerSkillUI.Show(false);
        gDefine.gPrepareUI.Load();
        gDefine.gPrepareUI.Show(false);
        gDefine.gNoticeUp.Load();
        gDefine.gNoticeUp.Show(false);
        gDefine.gGrowUpUI.Load();
        gDefine.gGrowUpUI.Show(false);
        gDefine.gChooseCardUI.Load();
        gDefine.gChooseCardUI.Show(false);
        gDefine.gCardmapUI.Load();
        gDefine.gCardmapUI.Show(false);
        gDefine.gChooseSpriteUI.Load();
        gDefine.gChooseSpriteUI.Show(false);
        gDefine.gChooseCardStep1UI.Load();
        gDefine.gChooseCardStep1UI.Show(false);
        gDefine.mBuyFoodUI.Load();
        gDefine.mBuyFoodUI.Show(false);

        gDefine.mBigTip.Load();
        gDefine.mBigTip.Show(false);

        gDefine.gBuyCrystalUI.Load();
        gDefine.gBuyCrystalUI.Show(false);

        gDefine.mBuyKeLeUI.Load();
        gDefine.mBuyKeLeUI.Show(false);

        gDefine.gChangeCard.Load();
        gDefine.gChangeCard.Show(false);

        gDefine.gAchiveUI.Load();
        gDefine.gAchiveUI.Show(false);
       
        

        // gAnim reads its images from the same gCImage instance loaded above.
        gDefine.gAnim.mImage = gDefine.gCImage;

        // Card 2 is added on every launch, as are nine each of items 301 and 302 below.
        gDefine.gPlayerData.AddCard(2);

        // These assignments come after gPlayerData.Load, so every launch starts with 5000 money
        // and no red crystal whatever was loaded.
        gDefine.gPlayerData.mPlayerMoney = 5000;
        gDefine.gPlayerData.mPlayerRedCrystal = 0;

        // When mFreeTiLiTime is 0, stamina is set to 10 and the refill clock starts now.
        if(gDefine.gPlayerData.mFreeTiLiTime == 0)
        {
            gDefine.gPlayerData.mPlayerTiLi = 10;
            gDefine.gPlayerData.mFreeTiLiTime = System.DateTime.Now.Ticks;
        }

        gDefine.gPlayerData.AddItem(301,9);
        gDefine.gPlayerData.AddItem(302,9);


    }
 
      	
	
    /// <summary>
    /// Clones obj at the world origin with no rotation and returns the copy.
    /// </summary>
    public GameObject CreateObjByObj(GameObject obj)
    {
        GameObject tempObj;
        Vector3 vec = new Vector3(0,0,0);
        tempObj = Instantiate(obj, vec, Quaternion.identity) as GameObject;
        return tempObj;
    }
   
	/// <summary>
	/// Unity can call OnGUI several times per frame, once per GUI event, and each call sleeps 5 ms.
	/// </summary>
	void OnGUI()
	{
		// In edit mode nothing is drawn here.
		if(!gDefine.gEditMode)
		{
			gDefine.gUIManager.OnGUI();
		}

		Thread.Sleep(5);
	}

    /// <summary>
    /// Editor panel: a list of NPC resources that sets mSelectNpcId, a list of placed NPCs that
    /// sets gDefine.gCurNpcId, and a path-id box for the chosen NPC.
    /// </summary>
    void ShowNpcList()
    {
        GUI.BeginGroup(new Rect(0, 0, 550, 600));
        // Content height uses the last pass's count: 12 rows give (12 + 1) * 30 = 390.
        scrollImage = GUI.BeginScrollView(new Rect(0, 0, 100, 500), scrollImage, new Rect(0, 0, 100, (mItemNum + 1) * 30));
        mItemNum = 0;
        for (int i = 0; i < gDefine.gResNpc.mData.Length; i++)
        {
            // Empty slots in gResNpc.mData are skipped, so row positions follow mItemNum, not the
            // array index.
            if (gDefine.gResNpc.mData[i] != null)
            {
                string str = gDefine.gResNpc.mData[i].id.ToString() + "  " + gDefine.gResNpc.mData[i].name;
                if (GUI.Button(new Rect(0, 30 * mItemNum, 100, 30), str))
                {
                    mSelectNpcId = gDefine.gResNpc.mData[i].id;
                    mEditMouseDown = false;
                }
                mItemNum++;
            }
        }
        GUI.EndScrollView();

        scroll2 = GUI.BeginScrollView(new Rect(100, 0, 100, 120), scroll2, new Rect(0, 0, 100, (mItem2Num + 1) * 20));
        mItem2Num = 0;
        for (int i = 0; i < gDefine.gNpc.mNpcDict.Count; i++)
        {
            string str = gDefine.gNpc.mNpcDict[i].id.ToString() + "  " + gDefine.gNpc.mNpcDict[i].refRes.name;
            if (GUI.Button(new Rect(0, 20 * mItem2Num, 100, 20), str))
            {
                gDefine.gCurNpcId = gDefine.gNpc.mNpcDict[i].id;
                // Loads the NPC's current path id into the text box for editing.
                mNpcPathstr = gDefine.gNpc.mNpcDict[i].mNpcPathId.ToString();
            }
            mItem2Num++;
        }
        GUI.EndScrollView();

        // An id at or below 0 counts as no NPC selected.
        if (gDefine.gCurNpcId > 0)
        {
            CNpc npc = gDefine.gNpc.Get(gDefine.gCurNpcId);
            if (npc != null)
            {
                mNpcPathstr = GUI.TextField(new Rect(200, 0, 100, 30), mNpcPathstr);
                if (GUI.Button(new Rect(200, 30, 100, 20), "savepath"))
                {
                    // An empty box clears the NPC's path (-1); any other non-numeric text leaves
                    // it as it was.
                    int pathId;
                    if (string.IsNullOrEmpty(mNpcPathstr))
                        npc.mNpcPathId = -1;
                    else if (int.TryParse(mNpcPathstr, out pathId))
                        npc.mNpcPathId = pathId;
                }
            }
        }
        GUI.EndGroup();
    }

    void ShowBlockList()
    {
        // The block list sits 100 pixels down and shares scrollImage and mItemNum with the other
        // panels.
        GUI.BeginGroup(new Rect(0, 100, 100, 600));
        scrollImage = GUI.BeginScrollView(new Rect(0, 0, 100, 500), scrollImage, new Rect(0, 0, 100, (mItemNum + 1) * 30));
        mItemNum = 0;
        for (int i = 0; i < gDefine.gBlock.mDict.Count; i++)
        {
            string str = "Block  " + gDefine.gBlock.mDict[i].id.ToString() + ":" + gDefine.gBlock.mDict[i].name;
            if (GUI.Button(new Rect(0, 30 * mItemNum, 100, 30), str))
            {
                mSelectBlockId = gDefine.gBlock.mDict[i].id;
                mEditMouseDown = false;
            }
            mItemNum++;
        }
        GUI.EndScrollView();
        GUI.EndGroup();
    }

    /// <summary>
    /// Save and load panel; both actions use the file name in mPathfilename for NPCs, blocks, NPC
    /// paths and begin positions.
    /// </summary>
    void ShowSaveLoadList()
    {
        mPathfilename = GUI.TextField(new Rect(100, 100, 200, 30), mPathfilename);
        if (GUI.Button(new Rect(100, 130, 100, 30), "save"))
        {
            gDefine.gNpc.Edit_Save(mPathfilename);
            gDefine.gBlock.Edit_Save(mPathfilename);
            gDefine.gNpcPath.Edit_Save(mPathfilename);
            gDefine.gStageBeginPos.Edit_Save(mPathfilename);
            // Both buttons clear gDefine.gEditSaveLoad and mEditMouseDown after running.
            gDefine.gEditSaveLoad = false;
            mEditMouseDown = false;
        }
        if (GUI.Button(new Rect(300, 130, 100, 30), "load"))
        {
            // Paths load before NPCs and blocks; ReInitMask on the game and area runs after blocks
            // load, and ResetBeginPos follows loading the begin positions.
            gDefine.gNpcPath.Edit_Load(mPathfilename);
            gDefine.gNpc.Edit_Load(mPathfilename);
            gDefine.gBlock.Edit_Load(mPathfilename);
            gDefine.mGame.ReInitMask();
            gDefine.gArea.ReInitMask();
            gDefine.gStageBeginPos.Edit_Load(mPathfilename);
            gDefine.gStageBeginPos.ResetBeginPos();
            gDefine.gEditSaveLoad = false;
            mEditMouseDown = false;
        }

        mEditStageIdStr = GUI.TextField(new Rect(100, 160, 200, 30), mEditStageIdStr);
        if (GUI.Button(new Rect(100, 190, 100, 30), "LoadImage"))
        {
            // The stage id box must hold a number; empty or non-numeric text loads nothing.
            int stageId;
            CStageData stageData = int.TryParse(mEditStageIdStr, out stageId) ? gDefine.gStage.Get(stageId) : null;
            if (stageData != null)
            {
                // mEditBackTex and mEditImageUV receive the stage picture's texture and UV rect.
                mEditBackTex = gDefine.gCImage.GetTex(stageData.picture, ref mEditImageUV);
            }
        }
    }

    /// <summary>
    /// Editor panel for NPC paths: a list selects gEditLineId, buttons add or delete paths, and the
    /// selected path gets a point list, a loop toggle and a point delete button.
    /// </summary>
    void ShowPathList()
    {
        GUI.BeginGroup(new Rect(0, 0, 400, 800));
        scrollImage = GUI.BeginScrollView(new Rect(0, 0, 80, 200), scrollImage, new Rect(0, 0, 80, (mItemNum + 1) * 30));
        mItemNum = 0;
        for (int i = 0; i < gDefine.gNpcPath.mPath.Length; i++)
        {
            if (gDefine.gNpcPath.mPath[i] != null)
            {
                string str = "Path  " + gDefine.gNpcPath.mPath[i].id.ToString();
                if (GUI.Button(new Rect(0, 30 * mItemNum, 80, 30), str))
                {
                    // Stores the array index i, which Get and the Edit_ calls below then receive
                    // as the line id.
                    gDefine.gEditLineId = i;
                }
                mItemNum++;
            }
        }
        GUI.EndScrollView();

        if (GUI.Button(new Rect(0, 210, 80, 30), "AddLine"))
        {
            // Selects the value Edit_AddLine returns.
            gDefine.gEditLineId = gDefine.gNpcPath.Edit_AddLine();
        }
        if (GUI.Button(new Rect(0, 240, 80, 30), "DelLine"))
        {
            gDefine.gNpcPath.Edit_DelLine(gDefine.gEditLineId);
            // -1 deselects after the deletion.
            gDefine.gEditLineId = -1;
        }

        NpcPathData pathData = gDefine.gNpcPath.Get(gDefine.gEditLineId);
        if (pathData != null)
        {
            scroll2 = GUI.BeginScrollView(new Rect(100, 0, 100, 120), scroll2, new Rect(0, 0, 100, (mItem2Num + 1) * 20));
            mItem2Num = 0;
            for (int i = 0; i < pathData.path.Count; i++)
            {
                string str = "Point :" + i.ToString();
                // The selected point's button is drawn red; GUI.color is restored after each
                // button so the tint does not spread to later controls.
                Color oldColor = GUI.color;
                GUI.color = new Color(1, 1, 1);
                if (gDefine.gEditLinePointIndex == i)
                    GUI.color = new Color(1, 0, 0);
                if (GUI.Button(new Rect(0, 20 * mItem2Num, 80, 20), str))
                {
                    gDefine.gEditLinePointIndex = i;
                }
                GUI.color = oldColor;
                mItem2Num++;
            }
            GUI.EndScrollView();

            // The label shows the current mode, isLoop when looping and isTurnBack otherwise;
            // clicking flips it.
            string loopStr = "isTurnBack";
            if (pathData.isLoop)
                loopStr = "isLoop";
            if (GUI.Button(new Rect(200, 100, 80, 20), loopStr))
            {
                pathData.isLoop = !pathData.isLoop;
            }
            if (GUI.Button(new Rect(200, 120, 80, 20), "DelPoint"))
            {
                gDefine.gNpcPath.Edit_DelPoint(gDefine.gEditLineId, gDefine.gEditLinePointIndex);
            }
        }
        GUI.EndGroup();
    }

    /// <summary>
    /// Editor panel listing begin positions; the selected one, gEditBeginPosIndex, is drawn red and
    /// DelPoint removes it.
    /// </summary>
    void ShowBdginPosList()
    {
        GUI.BeginGroup(new Rect(0, 0, 400, 800));
        scrollImage = GUI.BeginScrollView(new Rect(0, 0, 80, 200), scrollImage, new Rect(0, 0, 80, (mItemNum + 1) * 30));
        mItemNum = 0;
        for (int i = 0; i < gDefine.gStageBeginPos.mPos.Count; i++)
        {
            string str = "Pos : " + i.ToString();
            Color oldColor = GUI.color;
            GUI.color = new Color(1, 1, 1);
            if (gDefine.gEditBeginPosIndex == i)
                GUI.color = new Color(1, 0, 0);
            if (GUI.Button(new Rect(0, 30 * mItemNum, 80, 30), str))
            {
                gDefine.gEditBeginPosIndex = i;
            }
            GUI.color = oldColor;
            mItemNum++;
        }
        GUI.EndScrollView();

        if (GUI.Button(new Rect(0, 210, 80, 30), "DelPoint"))
        {
            gDefine.gStageBeginPos.Edit_DelPoint(gDefine.gEditBeginPosIndex);
        }
        GUI.EndGroup();
    }
}
