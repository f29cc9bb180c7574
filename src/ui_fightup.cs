/*
 * Runs the in-fight HUD: a stage countdown with a time bar, three equipped card slots with
 * cooldowns and effect frames, and a sprite-skill button with its own cooldown. Reset seeds the
 * timer from the current stage and passive cards; Show loads the node tree lazily, then ReSetParam
 * and ResetPos lay out the slots and measure the time bar. Update runs every frame. It ticks the
 * cooldowns, retires finished frame animations, and drains bonus time before stage time. It ends
 * the fight when the total reaches zero. The Active* and ShunYI methods and the button callbacks
 * write the shared mCardCoolDown array, and Update and ReSetParam read it.
 */
using UnityEngine;

public class ui_fightup
{
    public uinode mNode;
    /// <summary>
    /// Set after the sprite skill fires so the next Update rebuilds the slots, positions and state
    /// once.
    /// </summary>
    bool mChange;
    /// <summary>
    /// Full pixel width of time-bar node 20 as measured in ResetPos; Update scales it by the
    /// remaining fraction.
    /// </summary>
    float mTimeLineWidth;
    /// <summary>
    /// Stage time still left; it only starts falling once mTimeAdd is used up.
    /// </summary>
    float mTimeCount;
    float mTimeMax;
    /// <summary>
    /// Bonus seconds from cards, spent before mTimeCount; it is added to both current and max time.
    /// </summary>
    float mTimeAdd;
    uinode mTimeCtl;

    /// <summary>
    /// Seconds until the sprite skill (button 30) can fire again; zero or below means ready.
    /// </summary>
    float mSpriteCoolDown;
    /// <summary>
    /// Per-slot card cooldown in seconds; index i is save slot i + 1, and a value of zero or below
    /// means ready.
    /// </summary>
    float[] mCardCoolDown = new float[3];

    uinode mFaceNode;

    /// <summary>
    /// Uses the first ready slot whose card grants time, so at most one card triggers per call and
    /// ct holds only that card's whole seconds.
    /// </summary>
    public void ActiveAddTime()
    {
        int ct = 0;
        for (int i = 0; i < 3; i++)
        {
            CSaveSolt cs = gDefine.gPlayerData.GetSlot(i + 1);
            // Skips locked slots, empty slots and cards still cooling down.
            if(cs.used == false || cs.cardid <= 0 || mCardCoolDown[i] > 0) continue;

            float t = gDefine.GetTimeFromConditionCard(cs.cardid);
            if (t <= 0) continue;
            gDefine.gFightUpUI.AddTimeAdd(t);
            ct += (int)t;

            // Node 41 + i is the effect frame over slot i; its frame animation is cleared in
            // Update when it ends.
            uinode button = mNode.FindById(41 + i, false);
            button.mVisible = true;
            button.mFrameImageId = gDefine.gZhuDongSEImage;
            button.mFrameTexRect = button.mCurRect;
            Rect r = new Rect();
            button.mFrameTex = gDefine.gCImage.GetTex(gDefine.gZhuDongSEImage, ref r);
            button.mFrameAnim = gDefine.gAnim.CreateAnim(gDefine.gZhuDongSEImage, true);
            button.mFrameAnim.Begin(false);

            // Starting the card's cooldown here keeps the next call from picking the same slot;
            // the break then stops the scan.
            mCardCoolDown[i] = gDefine.GetCardCoolDown(cs.cardid);
            break;
        }
        // A card that grants less than one second adds time but shows no tip, because of the
        // integer cast.
        if (ct > 0)
        {
            gDefine.gUIManager.AddTip("+" + ct.ToString() + "秒", 1, 1, 1, 3.5f);
        }
    }
    /// <summary>
    /// Applies the first ready card that has both a positive speed and a positive duration; cards
    /// missing either are skipped and the scan goes on.
    /// </summary>
    public void ActiveScape()
    {
        for (int i = 0; i < 3; i++)
        {
            CSaveSolt cs = gDefine.gPlayerData.GetSlot(i + 1);
            if (cs.used == false || cs.cardid <= 0 || mCardCoolDown[i] > 0) continue;

            float t = gDefine.GetSpeedFromConditionCard(cs.cardid);
            float l = gDefine.GetCardLastTime(cs.cardid);
            if (t > 0 && l > 0)
            {
                gDefine.mGame.mSprite.mSpeed.AddSpeed(cs.cardid, l, t, true);

                uinode button = mNode.FindById(41 + i, false);
                button.mVisible = true;
                button.mFrameImageId = gDefine.gZhuDongSEImage;
                button.mFrameTexRect = button.mCurRect;
                Rect r = new Rect();
                button.mFrameTex = gDefine.gCImage.GetTex(gDefine.gZhuDongSEImage, ref r);
                button.mFrameAnim = gDefine.gAnim.CreateAnim(gDefine.gZhuDongSEImage, true);
                button.mFrameAnim.Begin(false);

                mCardCoolDown[i] = gDefine.GetCardCoolDown(cs.cardid);
                break;
            }
        }
    }
    /// <summary>
    /// True when any used slot holds card id 9 and its cooldown has run out.
    /// </summary>
    public bool IsCanShunYI()
    {
        for (int i = 0; i < 3; i++)
        {
            CSaveSolt cs = gDefine.gPlayerData.GetSlot(i + 1);
            if (cs.used == true && cs.cardid == 9 && mCardCoolDown[i] <= 0)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// Puts the first slot holding card id 9 on cooldown and plays its frame effect, even if it was
    /// already cooling down.
    /// </summary>
    public void BeginShunYICoolDown()
    {
        for (int i = 0; i < 3; i++)
        {
            CSaveSolt cs = gDefine.gPlayerData.GetSlot(i + 1);
            if (cs.used == true && cs.cardid == 9)
            {
                mCardCoolDown[i] = gDefine.GetShunYICooldownTime();

                uinode button = mNode.FindById(41 + i, false);
                button.mVisible = true;
                button.mFrameImageId = gDefine.gZhuDongSEImage;
                button.mFrameTexRect = button.mCurRect;
                Rect r = new Rect();
                button.mFrameTex = gDefine.gCImage.GetTex(gDefine.gZhuDongSEImage, ref r);
                button.mFrameAnim = gDefine.gAnim.CreateAnim(gDefine.gZhuDongSEImage, true);
                button.mFrameAnim.Begin(false);
                break;
            }
        }
    }
    /// <summary>
    /// Bonus time is counted in the maximum too, so the bar fraction stays at or below one.
    /// </summary>
    public float GetMaxTime()
    {
        return mTimeMax + mTimeAdd;
    }
    public float GetCurTime()
    {
        return mTimeCount + mTimeAdd;
    }
    /// <summary>
    /// Must run before a fight so the timer, all cooldowns and passive bonus time begin from the
    /// current stage and slots.
    /// </summary>
    public void Reset()
    {
        mTimeMax = gDefine.gCurStage.stage_time;
        mTimeCount = gDefine.gCurStage.stage_time;

        mTimeAdd = 0.0f;
        mSpriteCoolDown = 0;
        mCardCoolDown[0] = mCardCoolDown[1] = mCardCoolDown[2] = 0;

        // Passive cards stack: with two equipped cards worth 10 and 5, mTimeAdd starts at 15 and
        // the tip shows "+15".
        for (int i = 0; i < 3; i++)
        {
            CSaveSolt cs = gDefine.gPlayerData.GetSlot(i + 1);
            if (cs != null && cs.used == true && cs.cardid > 0)
            {
                mTimeAdd += gDefine.GetTimeAddFromPassiveCard(cs.cardid);
            }
        }
        if (mTimeAdd > 0)
        {
            gDefine.gUIManager.AddTip("关卡时间：+" + ((int)mTimeAdd).ToString()+"秒", 0, 1, 0, 11);
        }
    }
    /// <summary>
    /// Called from ActiveAddTime; the seconds go into the bonus pool, which Update drains first.
    /// </summary>
    public void AddTimeAdd(float t)
    {
        mTimeAdd += t;
    }
    public bool IsVisible()
    {
        if (mNode == null)
        {
            return false;
        }
        return mNode.mVisible;
    }
    /// <summary>
    /// id 30 is the sprite-skill button and id 1 toggles pause; InitGirdButton also routes other
    /// ids here, which this method ignores.
    /// </summary>
    public void CallBack(int id, ref uinode node)
    {
        if(id == 30)
        {
            if (mSpriteCoolDown <= 0)
            {
                CSaveSprite saveSprite = gDefine.gPlayerData.GetSprite(gDefine.gCurSpriteId);
                CResSpriteData spriteData = gDefine.gResSprite.Get(gDefine.gCurSpriteId);
                CResSpriteLvLData lvldata = gDefine.gResSpritelvl.Get(gDefine.gCurSpriteId, saveSprite.lvl);
                CResSkillData skillData = gDefine.gResSkill.Get(spriteData.skill);
                // Cooldown grows with skill level: CD 20, add_CD 5 and skill level 2 give 30
                // seconds.
                mSpriteCoolDown = skillData.CD + lvldata.skilllvl * skillData.add_CD;
                gDefine.gPlayerSkillUI.ReInit();
                gDefine.gPlayerSkillUI.Show();
                // Pauses the game while the skill UI is open; mChange makes the next Update redraw
                // the cooldown mask.
                gDefine.gGamePause = true;

                mChange = true;

                // Freeze time grows with skill level: value_1 3, add_1 1 and level 2 give 5
                // seconds.
                float t = (skillData.value_1 + skillData.add_1 * lvldata.skilllvl);
                float p = (skillData.value_2 - lvldata.skilllvl * skillData.add_2) / 100.0f;
                // Freezes the NPC first, then clears its other states, the sprite's speed effects
                // and pending clicks.
                gDefine.gNpc.AddFrozeState(t);
                gDefine.gNpc.ClearState();
                gDefine.mGame.mSprite.mSpeed.Clear();
                gDefine.mShouShi.ClearClick();
            }
        }
        else if(id == 1)
        {
            gDefine.gGamePause = !gDefine.gGamePause;
        }
    }
    /// <summary>
    /// Button id selects the slot: 14 is slot 2, 17 is slot 3, and any other id, including 11, is
    /// slot 1.
    /// </summary>
    public void CardCallBack(int id, ref uinode node)
    {
        int slot = 1;
        if(id == 14) { slot = 2; }
        else if(id == 17) { slot = 3; }
        CSaveSolt cs = gDefine.gPlayerData.GetSlot(slot);
        if(cs.used == true && cs.cardid > 0  && mCardCoolDown[slot - 1] <= 0)
        {
            CResCard card = gDefine.gResCard.GetCard(cs.cardid);
            // Only cards with pinzhi 4 or higher can be fired by tapping; lower ones do nothing
            // here.
            if (card.pinzhi >= 4)
            {
                gDefine.UseCard(cs.cardid);
                CSaveCard csc = gDefine.gPlayerData.GetCard(cs.cardid);
                // Cooldown length depends on the card and on the player's star count for it.
                mCardCoolDown[slot - 1] = gDefine.GetCardCoolDown(card, csc.starnum);

                // Because node is passed by ref, the caller's reference now points at the
                // effect-frame node instead of the tapped button.
                node = mNode.FindById(41 + slot - 1, false);
                node.mVisible = true;
                node.mFrameImageId = gDefine.gZhuDongSEImage;
                node.mFrameTexRect = node.mCurRect;
                Rect r = new Rect();
                node.mFrameTex = gDefine.gCImage.GetTex(gDefine.gZhuDongSEImage, ref r);
                node.mFrameAnim = gDefine.gAnim.CreateAnim(gDefine.gZhuDongSEImage, true);
                node.mFrameAnim.Begin(false);
            }
        }
    }
    /// <summary>
    /// Sets the smile or cry face, then queues a texture change back to the normal portrait;
    /// clearing first drops any pending change.
    /// </summary>
    public void SetFace(bool isSmile)
    {
        CResSpriteData spriteData = gDefine.gResSprite.Get(gDefine.gCurSpriteId);
        if (isSmile)
        {
            mFaceNode.mComImageId = spriteData.char_smile;
        }
        else
        {
            mFaceNode.mComImageId = spriteData.char_cry;
        }
        mFaceNode.UpdateState();
        gDefine.gUIManager.mUIAction.Clear(mFaceNode);
        gDefine.gUIManager.mUIAction.AddEffectChangeTex(mFaceNode, 1, spriteData.char_pic);
    }
    /// <summary>
    /// Loads on first use; if loading yields no node, the call does nothing.
    /// </summary>
    public void Show(bool visible = true)
    {
        if (mNode == null) { Load(); }
        if (mNode == null) { return; }
        if (visible)
        {
            ReSetParam();
            ResetPos();
            mNode.UpdateState();
        }
        mNode.mVisible = visible;
    }
    /// <summary>
    /// Wires buttons and caches the time bar and face node; it must run once after Load, because
    /// ReSetParam and Update look these ids up.
    /// </summary>
    void InitGirdButton()
    {
        uinode node = mNode.FindById(1, false);
        node.mCallBack = CallBack;
        node.mIsButton = true;
        node.mIsBigButton = true;

        node = mNode.FindById(11, false);
        node.mCallBack = CallBack;
        node.mIsButton = true;
        node.mIsBigButton = true;

        node = mNode.FindById(14, false);
        node.mCallBack = CallBack;
        node.mIsButton = true;
        node.mIsBigButton = true;

        node = mNode.FindById(17, false);
        node.mCallBack = CallBack;
        node.mIsButton = true;
        node.mIsBigButton = true;

        // Time-bar node; its width and image rect are rewritten every Update.
        mTimeCtl = mNode.FindById(20, false);

        node = mNode.FindById(30, false);
        node.mIsButton = true;
        node.mCallBack = CallBack;

        node = mNode.FindById(31, false);
        mFaceNode = node;

        // Effect frames 41 to 43 start hidden with no image, and are shown only when a card effect
        // plays.
        node = mNode.FindById(41, false);
        node.mComImageId = -1;
        node.mVisible = false;

        node = mNode.FindById(42, false);
        node.mComImageId = -1;
        node.mVisible = false;

        node = mNode.FindById(43, false);
        node.mComImageId = -1;
        node.mVisible = false;

    }
    /// <summary>
    /// Rebuilds each slot from save data; slot i uses nodes 11 + 3i (back), 12 + 3i (icon) and 13 +
    /// 3i (cooldown mask), so slot 2 uses nodes 14, 15 and 16.
    /// </summary>
    void ReSetParam()
    {
        uinode node = null;
        for (int i = 0; i < 3; i++)
        {
            // The callback is cleared first so only slots holding a card become tappable below.
            node = mNode.FindById(11 + i * 3, false);
            node.mCallBack = null;
            CSaveSolt cs = gDefine.gPlayerData.GetSlot(1 + i);
            if (cs.used == false)
            {
                node.mComImageId = gDefine.gLockIconNewLvL0Icon;
                node.mIconImageId = gDefine.gLockIcon;
                node = mNode.FindById(12 + i * 3, false);
                node.mVisible = false;

                node = mNode.FindById(13 + i * 3, false);
                node.mVisible = false;
            }
            else
            {
                // A slot that is open but has no card shows the lock background, with the icon and
                // mask hidden.
                if (cs.cardid <= 0)
                {
                    node.mComImageId = gDefine.gLockIconNewLvL0Icon;
                    node = mNode.FindById(12 + i * 3, false);
                    node.mVisible = false;
                    node.mComImageId = gDefine.GetSlotBackByPinZhi(-1);

                    node = mNode.FindById(13 + i * 3, false);
                    node.mVisible = false;
                }
                else
                {
                    CResCard card = gDefine.gResCard.GetCard(cs.cardid);
                    CSaveCard cSaveCard = gDefine.gPlayerData.GetCard(cs.cardid);
                    node.mComImageId = gDefine.GetSlotBackByPinZhi(card.pinzhi);
                    node.mCallBack = CardCallBack;
                    node.mIsButton = true;
                    node.mIsBigButton = true;

                    node = mNode.FindById(12 + i * 3, false);
                    node.mVisible = true;
                    node.mComImageId = card.icon;

                    node = mNode.FindById(13 + i * 3, false);
                    node.mNeedChangeTexColor = true;
                    // A mask fraction of 0.5 means half the cooldown remains; it sets both the red
                    // channel and the vertical fill.
                    if (mCardCoolDown[i] > 0)
                    {
                        float maxt = gDefine.GetCardCoolDown(card, cSaveCard.starnum);
                        float pr = mCardCoolDown[i] / maxt;
                        node.mColorR = pr;
                        node.mIsPercY = true;
                        node.mCurPercWidth = pr;
                        node.mText = string.Empty;
                    }
                    else
                    {
                        node.mVisible = false;
                    }

                    node = mNode.FindById(41 + i, false);
                    node.mVisible = true;
                    // Card types 1 and 2 get the passive frame image; other types get no frame.
                    if (card.type == 1 || card.type == 2) //1:被动，2：主动，其他：运营
                    {
                        node.mFrameImageId = gDefine.gBeiDongSEImage;
                    }
                    else
                    {
                        node.mFrameImageId = -1;
                    }
                }
            }
        }

        node = mNode.FindById(31, false);
        CResSpriteData spriteData = gDefine.gResSprite.Get(gDefine.gCurSpriteId);
        node.mComImageId = spriteData.char_pic;

        node = mNode.FindById(33, false);
        node = mNode.FindById(32, false);

        // Sprite-skill cooldown mask, shaded by remaining over full cooldown in the same way as
        // the card masks.
        node = mNode.FindById(34, false);
        node.mNeedChangeTexColor = true;
        if (mSpriteCoolDown > 0)
        {
            node.mVisible = true;
            float maxt = gDefine.GetCurSpriteSkillCoolDown(gDefine.gCurSpriteId);
            float pr = mSpriteCoolDown / maxt;
            node.mColorR = pr;
            node.mIsPercY = true;
            node.mText = string.Empty;
        }
        else
        {
            node.mVisible = false;
        }
    }
    /// <summary>
    /// Registers the root with the UI manager before wiring, so the buttons exist when
    /// InitGirdButton looks them up.
    /// </summary>
    public void Load()
    {
        mNode = gDefine.gUIManager.LoadInGame("ui_game");
        gDefine.gUIManager.AddUinode(mNode);
        InitGirdButton();
    }
    /// <summary>
    /// Places the root at the top-left and stretches it to screen width; the time-bar width is read
    /// only after rescaling, so it matches the current resolution.
    /// </summary>
    void ResetPos()
    {
        Rect r = gDefine.CalcUIPos(mNode.mRect, false);
        float scale = gDefine.CalcUIScale();

        mNode.mCurRect = r;
        mNode.mCurRect.y = 0;
        mNode.mCurRect.x = 0;
        mNode.ReClcPos(scale, false);
        mNode.mCurRect.width = Screen.width;

        uinode time = mNode.FindById(20, false);
        mTimeLineWidth = time.mCurRect.width;
    }
    /// <summary>
    /// Only a visible HUD is re-laid out; a hidden one is laid out the next time Show is called.
    /// </summary>
    public void ChangeResolution()
    {
        if (mNode != null && mNode.mVisible)
        {
            ResetPos();
        }
    }


    void Start()
    {

    }
    /// <summary>
    /// Uses game delta time rather than Unity's frame time, and does nothing in edit mode or
    /// outside a running fight.
    /// </summary>
    public void Update()
    {
        if (gDefine.gEditMode) { return; }
        float deltaTime = gDefine.gGameDeltTime;

        if (mNode != null && mNode.mVisible && gDefine.mGame.mIsInGame)
        {
            uinode node;
            // When a cooldown crosses zero, its mask is hidden right away.
            if (mSpriteCoolDown > 0)
            {
                mSpriteCoolDown -= deltaTime;
                if (mSpriteCoolDown <= 0)
                {
                    node = mNode.FindById(34, false);
                    node.mVisible = false;
                }
            }
            for(int i = 0; i < 3; i++)
            {
                if (mCardCoolDown[i] > 0)
                {
                    mCardCoolDown[i] -= deltaTime;
                    if (mCardCoolDown[i] <= 0)
                    {
                        node = mNode.FindById(13 + i * 3, false);
                        node.mVisible = false;
                    }
                }
            }
            // When a frame animation has ended, it is cleared and the slot's cooldown mask is
            // shown again in place of the frame.
            for(int i = 0; i < 3; i++)
            {
                node = mNode.FindById(41 + i, false);
                if (node.mFrameAnim != null)
                {
                    if (node.mFrameAnim.actEnd)
                    {
                        node.mFrameImageId = -1;
                        node.mFrameTex = null;
                        node.mFrameAnim = null;
                        node.mVisible = false;

                        node = mNode.FindById(13 + i * 3, false);
                        node.mVisible = true;
                    }
                }
            }
            // Cooldowns and frames keep ticking while the win display shows, but the timer and bar
            // stop here.
            if (gDefine.mGame.mWinShowtime > 0)
            {
                return;
            }
            if (mChange)
            {
                mChange = false;
                ReSetParam();
                ResetPos();
                mNode.UpdateState();
            }

            // Bonus time drains first; stage time falls only once the bonus reaches zero, and it
            // is held at zero.
            if (mTimeAdd > 0)
            {
                mTimeAdd -= deltaTime;
            }
            else
            {
                mTimeCount -= deltaTime;
                if (mTimeCount < 0) { mTimeCount = 0; }
            }
            // The time warning shows while fewer than 24 seconds remain in total.
            if (GetCurTime() < 24)
            {
                gDefine.mGame.BeginShowTimeAlter();
            }
            else
            {
                gDefine.mGame.CloseTimeAlter();
            }

            // When time runs out the fight stops, the lose screen opens and queued commands are
            // cleared; returning skips the bar update.
            if (GetCurTime() <= 0)
            {
                gDefine.mGame.mIsInGame = false;
                gDefine.gLoseUI.Show();
                gDefine.mGame.mCommand.ClearCommand();
                return;
            }

            // With 30 stage seconds and 10 bonus left out of 60 stage seconds, p = 40 / 70, so the
            // bar is about 57% wide and its texture crop matches.
            float p = (GetCurTime()) / (GetMaxTime());
            mTimeCtl.mCurRect.width = mTimeLineWidth * p;
            Rect r = new Rect();
            gDefine.gCImage.GetTex(mTimeCtl.mComImageId, ref r);
            mTimeCtl.mImageRect.width = r.width * p;

            // Refreshes each slot's mask every frame, and hides it once the slot has no card or no
            // cooldown.
            for (int i = 0; i < 3; i++)
            {
                CSaveSolt cs = gDefine.gPlayerData.GetSlot(1 + i);
                uinode node2 = mNode.FindById(13 + i * 3, false);
                if (cs.used == true && cs.cardid > 0 && mCardCoolDown[i] > 0)
                {
                    CResCard card = gDefine.gResCard.GetCard(cs.cardid);
                    CSaveCard cSaveCard = gDefine.gPlayerData.GetCard(cs.cardid);
                    float maxt = gDefine.GetCardCoolDown(card, cSaveCard.starnum);
                    float pr = mCardCoolDown[i] / maxt;
                    node2.mColorR = pr;
                    node2.mIsPercY = true;
                    node2.mCurPercWidth = pr;
                    node2.mText = string.Empty;
                }
                else
                {
                    node2.mVisible = false;
                }
            }
            node = mNode.FindById(34, false);
            // This mask is refreshed only while it is already visible; once hidden, it stays
            // hidden until ReSetParam shows it again.
            if(mSpriteCoolDown > 0 && node.mVisible)
            {
                node.mVisible = true;
                float maxt = gDefine.GetCurSpriteSkillCoolDown(gDefine.gCurSpriteId);
                float pr = mSpriteCoolDown / maxt;
                node.mColorR = pr;
                node.mIsPercY = true;
                node.mCurPercWidth = pr;
                node.UpdateState();
                node.mText = string.Empty;
            }
            else
            {
                node.mVisible = false;
            }
        }
    }
}
