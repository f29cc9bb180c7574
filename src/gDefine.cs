using UnityEngine;

/// <summary>
/// Global definitions: the play field, depth levels, image ids, the shared instances of every
/// table and screen, and the card, skill, layout and quad helpers they share.
/// </summary>
public static class gDefine
{
    public enum eDir
    {
        eDir_null,
        eDir_up,
        eDir_down,
        eDir_left,
        eDir_right,
    }

    public enum eState
    {
        eState_Null,
        eState_Bad_Slow,
    }

    // 场地: 32 x 45 tiles of 16 units, origin at the bottom left (game.CheckPlayerBox).
    public static float mPartSize = 16;
    public static int mPartXNum = 32;
    public static int mPartYNum = 45;
    public static Rect mArea = new Rect(0, 0, mPartXNum * mPartSize, mPartYNum * mPartSize);
    // Pull on debris in units per second squared; CBombSEData lets it fade by 20 each second.
    public static float mG = 150;

    // Depth of each layer. The camera looks along +z, so a smaller z is drawn in front; the
    // countdown icon sits at -1 and the backdrop at 100 (game.Begin).
    public static float mCamZLvL = -100;
    public static float mTimeObjZLvL = 2;
    public static float mPadZLvL = 5;
    public static float mSEZLevel = 10;
    public static float mBombZLvL = 15;
    public static float mNpcZSeLvL = 20;
    public static float mBulletZLvL = 25;
    public static float mNpcZLvL = 30;
    public static float mBallZLvL = 40;
    public static float mBodyZLvL = 50;
    public static float mPathZLvL = 55;
    public static float mBlockZLvL = 60;
    // The cover tiles lie between the block layer and the stage picture.
    const float mMaskZLvL = 65;
    public static float mFrameZLvL = 70;
    public static float mSisterZLvL = 80;

    public static bool gEditMode = false;
    public static bool gEditSaveLoad;
    public static int gEditLineId = -1;
    public static int gEditLinePointIndex = -1;
    public static int gEditBeginPosIndex = -1;
    public static int gCurNpcId = -1;

    public static int gCurChapterId = 1;
    public static int gCurSpriteId = 1;
    public static CStageData gCurStage;
    static CStageData[] mCurChapter;
    // The stages of the chapter in play; chapter gCurChapterId until the chapter picker sets one,
    // so a fight started outside the pickers (change cards) still has one to return to.
    public static CStageData[] gCurChapter
    {
        get
        {
            if (mCurChapter == null)
                mCurChapter = gStage.GetCurChapter(gCurChapterId);
            return mCurChapter;
        }
        set { mCurChapter = value; }
    }
    public static float mBallV;
    public static float gGameDeltTime;
    public static bool gGamePause;

    // 图片 id (ImageData)
    public static int halfBlackTexId = 470;
    public static int gZhuDongSEImage = 471;
    public static int gBeiDongSEImage = 472;
    public static int gBrowSEImage = 473;
    public static int gDiedSEImage = 474;
    public static int gCardBrowSE = 475;
    public static int gCardMapBrowSE = 476;
    public static int gCrystalIconMid = 477;
    public static int gMoneyIconMid = 478;
    public static int gLockIcon = 479;
    public static int gLockIconLvL0Icon = 480;
    public static int gLockIconNewLvL0Icon = 481;
    public static int gOneIcon = 482;
    public static int gTwoIcon = 483;
    public static int gThreeIcon = 484;
    public static int gStartIcon = 485;
    public static int gSnowIcon0 = 486;
    public static int gSnowIcon1 = 487;
    public static int gSnowIcon2 = 488;
    public static int gStarDarkIcon = 489;
    public static int gStarLightIcon = 490;
    public static int gTanHaoIcon = 491;
    public static int gWenHaoIcon = 492;
    public static int gYellowDarkIcon = 493;
    public static int gYellowLightIcon = 494;

    // 表
    public static PlayerData gPlayerData = new PlayerData();
    public static CImage gCImage = new CImage();
    public static CAnimManager gAnim = new CAnimManager();
    public static CAnimManager mAnim = gAnim;
    public static CAchiveDataManager gResAchive = new CAchiveDataManager();
    public static CCard gResCard = new CCard();
    public static CResNpc gResNpc = new CResNpc();
    public static CResSkill gResSkill = new CResSkill();
    public static CResSprite gResSprite = new CResSprite();
    public static CResSpriteLvL gResSpritelvl = new CResSpriteLvL();
    public static item gItem = new item();
    public static Stage gStage = new Stage();
    public static CLevelManager mLevelManager = new CLevelManager();

    // 游戏
    public static ObjManager mObjManager = new ObjManager();
    public static game mGame = new game();
    public static MyArea gArea = new MyArea();
    public static CBlock gBlock = new CBlock();
    public static CBombSE gBombSE = new CBombSE();
    public static CBulletManager gBullet = new CBulletManager();
    public static GameDropSys gDropSys = new GameDropSys();
    public static GamePad gGamePad = new GamePad();
    public static MyMap gMap = new MyMap();
    public static CNpcManager gNpc = new CNpcManager();
    public static NpcPath gNpcPath = new NpcPath();
    public static StageBeginPos gStageBeginPos = new StageBeginPos();
    public static CPath mPath = new CPath();
    public static CShoushi mShouShi = new CShoushi();
    public static CSe gSE = new CSe();

    // 界面
    public static uiManager gUIManager = new uiManager();
    public static ui_main mMainUI = new ui_main();
    public static ui_start gStartUI = new ui_start();
    public static ui_fightup gFightUpUI = new ui_fightup();
    public static ui_lose gLoseUI = new ui_lose();
    public static ui_win gWinUI = new ui_win();
    public static ui_chapter gChapterUI = new ui_chapter();
    public static ui_stage gStageUI = new ui_stage();
    public static PlayerSkill gPlayerSkillUI = new PlayerSkill();
    public static ui_prepare gPrepareUI = new ui_prepare();
    public static ui_NoticeUp gNoticeUp = new ui_NoticeUp();
    public static ui_growup gGrowUpUI = new ui_growup();
    public static ui_ChooseCard gChooseCardUI = new ui_ChooseCard();
    public static ui_ChooseCardStep1 gChooseCardStep1UI = new ui_ChooseCardStep1();
    public static ui_cardmap gCardmapUI = new ui_cardmap();
    public static ui_ChooseSprite gChooseSpriteUI = new ui_ChooseSprite();
    public static ui_BigTip mBigTip = new ui_BigTip();
    public static ui_buyFood mBuyFoodUI = new ui_buyFood();
    public static ui_buyCrystal gBuyCrystalUI = new ui_buyCrystal();
    public static ui_BuyKeLe mBuyKeLeUI = new ui_BuyKeLe();
    public static ui_ChangeCard gChangeCard = new ui_ChangeCard();
    public static ui_Achive gAchiveUI = new ui_Achive();
    public static ui_GameDrop gGameDropUI = new ui_GameDrop();

    #region 界面布局
    // Layouts are designed for a 640 x 960 portrait screen.
    const float mUIWidth = 640;
    const float mUIHeight = 960;

    /// <summary>
    /// The design size fitted whole into the screen: 320 x 480 gives 0.5, 800 x 960 gives 1.
    /// </summary>
    public static float CalcUIScale()
    {
        return Mathf.Min(Screen.width / mUIWidth, Screen.height / mUIHeight);
    }

    /// <summary>
    /// Places a design rect on the screen at the UI scale times scale. A centred axis centres the
    /// rect itself on the screen, its x or y read as an offset from there; otherwise that axis is
    /// anchored at the top left.
    /// </summary>
    public static Rect CalcUIPos(Rect r, bool centerX = true, bool centerY = true, float scale = 1f)
    {
        float s = CalcUIScale() * scale;
        Rect ret = new Rect(r.x * s, r.y * s, r.width * s, r.height * s);
        if (centerX)
            ret.x += (Screen.width - ret.width) / 2;
        if (centerY)
            ret.y += (Screen.height - ret.height) / 2;
        return ret;
    }

    /// <summary>
    /// Screen point (top-left origin) 80 UI units above the pin, where time and hit tips rise.
    /// </summary>
    public static Vector3 GetDingZi00UIPos()
    {
        Vector3 v = Camera.main.WorldToScreenPoint(mGame.mDingZi0Obj.transform.position);
        v.y = Screen.height - v.y;
        v.y -= 80 * CalcUIScale();
        return v;
    }

    public static Vector2 GetFullScreenWorldSize()
    {
        Vector3 p0 = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0));
        Vector3 p1 = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        return new Vector2(Mathf.Abs(p1.x - p0.x), Mathf.Abs(p1.y - p0.y));
    }
    #endregion

    #region 图片
    // Card frames by quality (pinzhi 1..5); pinzhi -1 is the empty frame at the base id.
    public static int GetCardLvL0ByPinZhi(int pinzhi) { return 400 + Mathf.Max(pinzhi, 0); }
    public static int GetCardFrontByPinZhi(int pinzhi) { return 410 + Mathf.Max(pinzhi, 0); }
    public static int GetCardBackByPinZhi(int pinzhi) { return 420 + Mathf.Max(pinzhi, 0); }
    public static int GetSlotBackByPinZhi(int pinzhi) { return 430 + Mathf.Max(pinzhi, 0); }
    public static int GetSlotSmallBackByPinZhi(int pinzhi) { return 440 + Mathf.Max(pinzhi, 0); }
    // 0..5 stars.
    public static int GetStarIconByStarNum(int starnum) { return 450 + starnum; }
    public static int GetNumIcon(int digit) { return 460 + digit; }

    /// <summary>
    /// The image after this one in the table: a closed drop box (56, 59, 61) gives its open box.
    /// </summary>
    public static int GetNextTex(int imageId)
    {
        return imageId + 1;
    }
    #endregion

    #region 卡牌与技能
    // A card's effect is its skill column: 1 time, 2 hit defence, 3 poison defence, 4 speed,
    // 5 slow defence, 6 freezes the enemies. Type 1 cards act all fight long, type 2 on their
    // condition, the others (class 4 and up) when their slot is tapped.
    static float CardValue1(int cardid, int type, int skill)
    {
        CResCard card = gResCard.GetCard(cardid);
        if (card == null || card.type != type || card.skill != skill)
            return 0;
        return card.value_1 + card.add_1 * CardStarNum(cardid);
    }

    // Stars of the player's copy of the card, 0 when not owned.
    static int CardStarNum(int cardid)
    {
        CSaveCard save = gPlayerData.GetCard(cardid);
        return save != null ? save.starnum : 0;
    }

    /// <summary>
    /// Cooldown of the card at the player's star count; e.g. CD 20, add_CD -2 and 3 stars give 14.
    /// </summary>
    public static float GetCardCoolDown(int cardid)
    {
        return GetCardCoolDown(gResCard.GetCard(cardid), CardStarNum(cardid));
    }

    public static float GetCardCoolDown(CResCard card, int starnum)
    {
        return card.CD + card.add_CD * starnum;
    }

    public static float GetCardLastTime(int cardid)
    {
        CResCard card = gResCard.GetCard(cardid);
        return card.value_2 + card.add_2 * CardStarNum(cardid);
    }

    // Card 9 gives the instant move along the edge.
    public static float GetShunYICooldownTime()
    {
        return GetCardCoolDown(9);
    }

    public static float GetTimeAddFromPassiveCard(int cardid) { return CardValue1(cardid, 1, 1); }
    public static float GetAtkDefFromPassiveCard(int cardid) { return CardValue1(cardid, 1, 2); }
    public static float GetElecDefFromPassiveCard(int cardid) { return CardValue1(cardid, 1, 3); }
    public static float GetSpeedFromPassiveCard(int cardid) { return CardValue1(cardid, 1, 4); }
    // Seconds added when an enemy is cut away.
    public static float GetTimeFromConditionCard(int cardid) { return CardValue1(cardid, 2, 1); }
    // Speed for GetCardLastTime seconds when an enemy spots the pin.
    public static float GetSpeedFromConditionCard(int cardid) { return CardValue1(cardid, 2, 4); }
    // Taken off an enemy's slow while the pin is slowed.
    public static float GetSpeedDefFromConditionCard(int cardid) { return CardValue1(cardid, 2, 5); }

    /// <summary>
    /// A tapped card gives its effect; the HUD runs the cooldown.
    /// </summary>
    public static void UseCard(int cardid)
    {
        CResCard card = gResCard.GetCard(cardid);
        float v = card.value_1 + card.add_1 * CardStarNum(cardid);
        if (card.skill == 1)
            gFightUpUI.AddTimeAdd(v);
        else if (card.skill == 4)
            mGame.mSprite.mSpeed.AddSpeed(cardid, GetCardLastTime(cardid), v, true);
        else if (card.skill == 6)
            gNpc.AddFrozeState(v);
    }

    /// <summary>
    /// Speed change a skill puts on the pin: value_1 + add_1 per level; -10000 or less is poison.
    /// </summary>
    public static float GetSpeedADDFromSkill(int skillid, int lvl)
    {
        CResSkillData skill = gResSkill.Get(skillid);
        return skill.value_1 + skill.add_1 * lvl;
    }

    public static float GetSkillLastTime(int skillid, int lvl)
    {
        CResSkillData skill = gResSkill.Get(skillid);
        return skill.value_2 + skill.add_2 * lvl;
    }

    /// <summary>
    /// The hero skill's cooldown at its level, as the HUD's skill button starts it.
    /// </summary>
    public static float GetCurSpriteSkillCoolDown(int spriteId)
    {
        CSaveSprite save = gPlayerData.GetSprite(spriteId);
        CResSpriteLvLData lvldata = gResSpritelvl.Get(spriteId, save.lvl);
        CResSkillData skill = gResSkill.Get(gResSprite.Get(spriteId).skill);
        return skill.CD + lvldata.skilllvl * skill.add_CD;
    }
    #endregion

    #region 几何
    /// <summary>
    /// True when p lies on the segment a-b in the x-y plane, within half a unit.
    /// </summary>
    public static bool PointIsBetween(Vector3 p, Vector3 a, Vector3 b)
    {
        Vector2 ab = new Vector2(b.x - a.x, b.y - a.y);
        Vector2 ap = new Vector2(p.x - a.x, p.y - a.y);
        float len = ab.magnitude;
        if (len < 0.0001f)
            return ap.magnitude <= 0.5f;
        float along = (ap.x * ab.x + ap.y * ab.y) / len;
        float side = Mathf.Abs(ap.x * ab.y - ap.y * ab.x) / len;
        return along >= -0.5f && along <= len + 0.5f && side <= 0.5f;
    }
    #endregion

    #region 网格
    // Writes one quad: corners bottom-left, bottom-right, top-left, top-right, as ObjArr builds
    // them and CAnimManager writes their uv.
    static void SetQuad(Mesh mesh, Vector3[] v, Rect uv, bool flip)
    {
        float u0 = uv.x, u1 = uv.x + uv.width;
        if (flip)
        {
            u0 = u1;
            u1 = uv.x;
        }
        mesh.Clear();
        mesh.vertices = v;
        mesh.uv = new Vector2[] {
            new Vector2(u0, uv.y), new Vector2(u1, uv.y),
            new Vector2(u0, uv.y + uv.height), new Vector2(u1, uv.y + uv.height) };
        mesh.triangles = new int[] { 0, 2, 1, 1, 2, 3 };
    }

    /// <summary>
    /// A size quad turned by angle degrees about its pivot. cx runs from the left, cy from the
    /// top, as image pivots do: 0.5, 0.9 puts the pivot near the bottom middle.
    /// </summary>
    public static void SetObjTexUV(GameObject obj, Vector2 size, Rect uv, float angle, bool flip, float cx = 0.5f, float cy = 0.5f)
    {
        float x0 = -cx * size.x, x1 = x0 + size.x;
        float y1 = cy * size.y, y0 = y1 - size.y;
        Quaternion q = Quaternion.AngleAxis(angle, Vector3.back);
        SetQuad(obj.GetComponent<MeshFilter>().mesh, new Vector3[] {
            q * new Vector3(x0, y0, 0), q * new Vector3(x1, y0, 0),
            q * new Vector3(x0, y1, 0), q * new Vector3(x1, y1, 0) }, uv, flip);
    }

    /// <summary>
    /// A size quad centred on a span x span cell whose bottom-left corner is the object.
    /// </summary>
    public static void SetObjXX(GameObject obj, Vector2 size, Rect uv, float span)
    {
        float x0 = (span - size.x) / 2, y0 = (span - size.y) / 2;
        SetQuad(obj.GetComponent<MeshFilter>().mesh, new Vector3[] {
            new Vector3(x0, y0, 0), new Vector3(x0 + size.x, y0, 0),
            new Vector3(x0, y0 + size.y, 0), new Vector3(x0 + size.x, y0 + size.y, 0) }, uv, false);
    }

    /// <summary>
    /// A nine-piece frame from the object's corner: corners border units wide, taken from the
    /// outer thirds of uv, edges and middle stretched.
    /// </summary>
    public static void SetObj9PieceBig(GameObject obj, Vector2 size, Rect uv, float border)
    {
        float[] xs = { 0, border, size.x - border, size.x };
        float[] ys = { 0, border, size.y - border, size.y };
        float[] us = { uv.x, uv.x + uv.width / 3, uv.x + uv.width * 2 / 3, uv.x + uv.width };
        float[] vs = { uv.y, uv.y + uv.height / 3, uv.y + uv.height * 2 / 3, uv.y + uv.height };
        Vector3[] v = new Vector3[16];
        Vector2[] t = new Vector2[16];
        for (int j = 0; j < 4; j++)
        {
            for (int i = 0; i < 4; i++)
            {
                v[j * 4 + i] = new Vector3(xs[i], ys[j], 0);
                t[j * 4 + i] = new Vector2(us[i], vs[j]);
            }
        }
        int[] tri = new int[54];
        int n = 0;
        for (int j = 0; j < 3; j++)
        {
            for (int i = 0; i < 3; i++)
            {
                int k = j * 4 + i;
                int[] quad = { k, k + 4, k + 1, k + 1, k + 4, k + 5 };
                quad.CopyTo(tri, n);
                n += 6;
            }
        }
        Mesh mesh = obj.GetComponent<MeshFilter>().mesh;
        mesh.Clear();
        mesh.vertices = v;
        mesh.uv = t;
        mesh.triangles = tri;
    }

    /// <summary>
    /// The cover: one partSize tile per cell of size, row by row from the bottom (index =
    /// y * columns + x), each showing its share of uv. Tiles are reused when they exist.
    /// </summary>
    public static void SetObjMask(ref GameObject[] objs, Vector2 size, Rect uv, float partSize, Texture tex)
    {
        int nx = (int)(size.x / partSize);
        int ny = (int)(size.y / partSize);
        if (objs == null || objs.Length != nx * ny)
            objs = new GameObject[nx * ny];
        for (int y = 0; y < ny; y++)
        {
            for (int x = 0; x < nx; x++)
            {
                int i = y * nx + x;
                if (objs[i] == null)
                    objs[i] = mObjManager.GetObj(tex, tex.GetHashCode(), 0.5f, 0.5f);
                Rect part = new Rect(uv.x + uv.width * x / nx, uv.y + uv.height * y / ny, uv.width / nx, uv.height / ny);
                SetObjTexUV(objs[i], new Vector2(partSize, partSize), part, 0, false);
                objs[i].renderer.sharedMaterial.mainTexture = tex;
                objs[i].transform.position = new Vector3((x + 0.5f) * partSize, (y + 0.5f) * partSize, mMaskZLvL);
                objs[i].renderer.enabled = true;
            }
        }
    }

    /// <summary>
    /// Covers the whole field again for a new stage, building the cover from image 2 the first
    /// time.
    /// </summary>
    public static void SetObjMask_EX(ref GameObject[] objs)
    {
        if (objs == null)
        {
            Rect uv = new Rect();
            Texture tex = gCImage.GetTex(2, ref uv);
            SetObjMask(ref objs, new Vector2(mArea.width, mArea.height), uv, mPartSize, tex);
        }
        foreach (GameObject o in objs)
            o.renderer.enabled = true;
    }

    /// <summary>
    /// A line two units wide from (x, y) to (x1, y1), in world units from the object's origin.
    /// </summary>
    public static void InitLine(GameObject obj, float x, float y, float x1, float y1)
    {
        Vector3 d = new Vector3(x1 - x, y1 - y, 0);
        d.Normalize();
        Vector3 n = new Vector3(-d.y, d.x, 0);
        Vector3 p0 = new Vector3(x, y, 0), p1 = new Vector3(x1, y1, 0);
        SetQuad(obj.GetComponent<MeshFilter>().mesh, new Vector3[] { p0 - n, p1 - n, p0 + n, p1 + n },
            new Rect(0, 0, 1, 1), false);
    }

    /// <summary>
    /// Shows image imageId on this object only; others from the same pool keep their texture.
    /// </summary>
    public static void SetTex2D(GameObject obj, int imageId)
    {
        Rect uv = new Rect();
        Texture tex = gCImage.GetTex(imageId, ref uv);
        obj.renderer.material.mainTexture = tex;
        SetTex2DUV(obj, uv);
    }

    public static void SetTex2DUV(GameObject obj, Rect uv)
    {
        obj.GetComponent<MeshFilter>().mesh.uv = new Vector2[] {
            new Vector2(uv.x, uv.y), new Vector2(uv.x + uv.width, uv.y),
            new Vector2(uv.x, uv.y + uv.height), new Vector2(uv.x + uv.width, uv.y + uv.height) };
    }

    public static void SetTexColor(GameObject obj, Color32 color)
    {
        Mesh mesh = obj.GetComponent<MeshFilter>().mesh;
        Color c = color;
        Color[] colors = new Color[mesh.vertices.Length];
        for (int i = 0; i < colors.Length; i++)
            colors[i] = c;
        mesh.colors = colors;
    }
    #endregion
}
