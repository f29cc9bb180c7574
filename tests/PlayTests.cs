/*
 * Stage play is checked two ways. PlayTests drives a fresh Session per test through taps, drags
 * and waits, and reads the screen's items by kind, text and position. PlayRuleTests shares one
 * running game through GameFixture in the "game" collection, so its tests run one at a time. They
 * set gDefine's global objects directly, run the host for a few frames and read the results. Some
 * of them put back the values they changed before asserting, so a failed assert does not leave
 * altered data for the next test in the collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Playing a stage from the host: pickers, pre-fight, a won and a lost fight.</summary>
public class PlayTests
{
    /// <summary>
    /// Returns the same session, so a test can create it inside its using statement and land
    /// straight on the pre-fight screen.
    /// </summary>
    static Session ToPreFight(Session s)
    {
        s.Do("wait 1");
        s.Tap("开始游戏");
        s.Tap("开始冒险");
        s.Tap("进入关卡");
        s.Tap("进入关卡");
        return s;
    }

    // The area of the cover over the picture, as the world is drawn.
    static float Cover(Session s)
    {
        // The sum of every cover sprite's area; a cut that removes columns shrinks it in
        // proportion, which the pause test checks as a fraction.
        return s.Screen().Where(i => i.Kind == "sprite" && i.Text == "tex/cover").Sum(i => i.W * i.H);
    }

    static float TimeBar(Session s)
    {
        // The time bar is the only image at y 80 and 14 high; Single throws if the screen shows
        // none or several.
        return s.Screen().Single(i => i.Kind == "image" && i.Y == 80 && i.H == 14).W;
    }

    [Fact]
    public void PickersReachThePreFightScreenForOneStamina()
    {
        using (Session s = new Session())
        {
            s.Do("wait 1");
            s.Tap("开始游戏");
            s.Tap("开始冒险");
            // "1/10" is the first chapter's progress. There is no earlier chapter on the first,
            // and none after the second.
            Assert.NotNull(s.Find("1/10"));
            Assert.Null(s.Find("上一章"));
            s.Tap("下一章");
            Assert.NotNull(s.Find("0/10"));
            Assert.Null(s.Find("下一章"));
            s.Tap("进入关卡");
            Assert.NotNull(s.Find("x110"));
            // A drag to the left moves the stage picker on one stage; the drag back to the right
            // returns to the first.
            s.Do("drag 500 240 200 240").Do("wait 1");
            Assert.NotNull(s.Find("关卡： 2-10"));
            s.Do("drag 200 240 500 240").Do("wait 1");
            Assert.NotNull(s.Find("关卡： 1-10"));
            s.Tap("返回");
            s.Tap("上一章");
            s.Tap("进入关卡");
            Assert.NotNull(s.Find("x60"));
            Assert.NotNull(s.Find("10/10"));
            // The stamina shown drops from 10/10 to 9/10 once the pre-fight screen has been
            // entered and left.
            s.Tap("进入关卡");
            Assert.NotNull(s.Find("出战准备"));
            s.Tap("返回");
            Assert.NotNull(s.Find("9/10"));
        }
    }

    [Fact]
    public void ACardIsEquippedInThePreFightSlot()
    {
        using (Session s = ToPreFight(new Session()))
        {
            s.Tap("护盾");
            // The equipped copy is the one above y 400, in the slot row; tapping it takes the card
            // off again.
            Session.Item slot = s.Screen().Single(i => i.Text == "护盾" && i.Y < 400);
            s.TapAt(slot);
            Assert.DoesNotContain(s.Screen(), i => i.Text == "护盾" && i.Y < 400);
            // Ordered by x, the second slot is the locked one, and tapping it shows its unlock
            // condition.
            Session.Item locked = s.Screen().Where(i => i.Text == "卡牌槽位").OrderBy(i => i.X).ElementAt(1);
            s.TapAt(locked);
            Assert.NotNull(s.Find("通关第一章达到解锁条件"));
        }
    }

    [Fact]
    public void ALongPressThenAMoveSteersThePin()
    {
        using (Session s = ToPreFight(new Session()))
        {
            s.Tap("出战", 6);
            float Pin() => s.Screen().Single(i => i.Text == "tex/pin").CX;
            // The pin's horizontal centre before any steering, kept to compare both moves against.
            float start = Pin();
            // Held past a second, the finger becomes the virtual pad: right of its centre steers right.
            s.Do("press 320 600").Do("wait 1.3").Do("move 420 600").Do("wait 1");
            Assert.True(Pin() > start + 100);
            s.Do("move 220 600").Do("wait 1").Do("release");
            Assert.True(Pin() < start);
        }
    }

    [Fact]
    public void ATipIsDrawnInTheMiddleOfTheScreen()
    {
        using (Session s = new Session())
        {
            s.Do("wait 1").Tap("开始游戏").Tap("设置");
            Session.Item tip = s.Find("该功能即将开放");
            // 320 is the horizontal centre the assertion expects; the vertical centre is only
            // bounded to between 400 and 480.
            Assert.Equal(320, tip.CX);
            Assert.InRange(tip.CY, 400, 480);
        }
    }

    [Fact]
    public void PauseStopsTheClockAndCutsWinWithStarsSaved()
    {
        using (Session s = ToPreFight(new Session()))
        {
            // The clock stands still through the countdown and while paused.
            s.Tap("出战");
            // The bar's width is read after the fight screen opens, so the two equality checks can
            // show the countdown and the pause both freeze it.
            float bar = TimeBar(s);
            s.Do("wait 3");
            Assert.Equal(bar, TimeBar(s));
            s.Do("wait 2").Tap("暂停");
            bar = TimeBar(s);
            s.Do("wait 2");
            Assert.Equal(bar, TimeBar(s));
            s.Tap("暂停");
            // After the second pause tap the bar is shorter than its paused width, so the clock
            // has run again.
            Assert.True(TimeBar(s) < bar);
            // A tap on the bottom edge walks the pin to x 64: the cut there hides 4 of 32 columns.
            s.Do("tap 128 890").Do("wait 1.5");
            float cover = Cover(s);
            // Before any cut the cover is 512 by 720. With the 32 columns this test counts, each
            // column is 16 wide, so a cut at x 64 removes the 4 leftmost.
            Assert.Equal(512 * 720, cover);
            s.SwipeUp(128, "完成进度：41.66%");
            // 28 of 32 columns remain, so the cover area falls to 7/8 of its earlier value.
            Assert.Equal(cover * 28 / 32, Cover(s));
            // One column more on the right makes 5 of 32: the hundredths keep their leading zero.
            s.Do("tap 560 890").Do("wait 3");
            s.SwipeUp(560, "完成进度：52.08%");
            s.Do("tap 320 890").Do("wait 3");
            s.SwipeUp(320, "挑战成功");
            s.Await("确定", 10);
            // Enemies that meet the line cost time, and the time left gives one to three stars.
            int stars = s.Screen().Count(i => i.Text == "tex/star_lit");
            Assert.InRange(stars, 1, 3);
            s.Tap("确定");
            Assert.NotNull(s.Find("关卡： 2-10"));
            // Stage 1's card, left of stage 2's, shows the stars won; stage 2's shows three dark ones.
            List<Session.Item> picker = s.Screen();
            // Stage 1's card lies left of x 200 and stage 2's between 200 and 400. The star counts
            // are taken from those bands.
            Assert.Equal(stars, picker.Count(i => i.Text == "tex/star_lit" && i.X < 200));
            Assert.Equal(3, picker.Count(i => i.Text == "tex/star_dark" && i.X > 200 && i.X < 400));
            Assert.NotNull(s.Find("进入关卡"));
            s.Tap("返回");
            // The chapter total shows the stars just won out of 100, and the chapter progress has
            // moved to 2/10.
            Assert.NotNull(s.Find(stars + "/100"));
            Assert.NotNull(s.Find("2/10"));
        }
    }

    [Fact]
    public void AFightFromChangeCardsLostOnTimeIsRevivedAtARisingPriceAndEndsOnThePickers()
    {
        using (Session s = new Session())
        {
            // 20 crystals: the first pack's 200 less 180 for cola.
            s.Do("wait 1").Tap("开始游戏").Tap("+");
            s.TapAt(s.Screen().First(i => i.Text == "购买"));
            s.Tap("返回").Tap("升级");
            // Using the second item with none left opens its shop, where the purchases below are
            // made.
            s.TapAt(s.Screen().Where(i => i.Text == "使用").ElementAt(1));
            // One purchase from row 1 and four from row 0 spend 180 of the pack's 200 crystals,
            // leaving 20.
            foreach (int row in new[] { 1, 0, 0, 0, 0 })
                s.TapAt(s.Screen().Where(i => i.Text == "购买").ElementAt(row));
            s.Tap("返回").Tap("返回").Tap("换卡");
            s.Tap("出战", 126);
            Assert.NotNull(s.Find("挑战失败"));
            s.Tap("复活");
            Assert.Null(s.Find("挑战失败"));
            // The time bar is back to 60 of 180 seconds, and it runs down again.
            float bar = TimeBar(s);
            s.Do("wait 2");
            // The bar must have lost at least one unit in two seconds and still be at least 100
            // wide.
            Assert.InRange(TimeBar(s), 100, bar - 1);
            // The first revival cost 10; the second costs 15, more than the 10 left.
            Assert.NotNull(s.Await("挑战失败", 62));
            s.Tap("复活");
            Assert.NotNull(s.Find("钻石商店"));
            // Two back taps leave the crystal shop and return to the fight-end panel the loop
            // starts from.
            s.Tap("返回").Tap("返回");
            // The fight-end panel opens the level-up and the draw screen, each back to it, then goes on.
            foreach ((string open, string seen, string back) in new[] { ("英雄升级", "EXP", "返回"), ("抽取卡牌", "普通抽卡", "关闭") })
            {
                s.Tap(open);
                Assert.NotNull(s.Find(seen));
                s.Tap(back);
                Assert.NotNull(s.Find("战斗结束"));
            }
            s.Tap("继续冒险");
            // The fight from change cards (stage 0) ends on the pickers at stage 1-1.
            Assert.NotNull(s.Find("关卡： 1-10"));
            Assert.NotNull(s.Find("x60"));
            s.Tap("返回");
            Assert.NotNull(s.Find("选择章节"));
        }
    }
}

[Collection("game")]
public class PlayRuleTests
{
    readonly GameFixture game;

    public PlayRuleTests(GameFixture game)
    {
        this.game = game;
    }

    [Fact]
    public void TheCutRemovesTheSmallerSide()
    {
        foreach (float x in new[] { 64f, 448f })
        {
            // The field is rebuilt for each x as a rectangle on the area's four corners, so the
            // cut at 64 does not carry over into the run for 448.
            gDefine.gArea.ReInit(gDefine.mPartXNum, gDefine.mPartYNum);
            gDefine.gArea.AddOriPoint(new Vector3(0, 0, 0));
            gDefine.gArea.AddOriPoint(new Vector3(gDefine.mArea.width, 0, 0));
            gDefine.gArea.AddOriPoint(new Vector3(gDefine.mArea.width, gDefine.mArea.height, 0));
            gDefine.gArea.AddOriPoint(new Vector3(0, gDefine.mArea.height, 0));
            gDefine.mPath.ReInit();
            gDefine.mPath.Add(new Vector3(x, 0, 0));
            gDefine.mPath.Add(new Vector3(x, gDefine.mArea.height, 0));
            gDefine.gArea.CalcResult();
            int[] mask = gDefine.gArea.GetMask();
            // Each cut cell is mapped to its column, index modulo the column count.
            int[] cut = Enumerable.Range(0, mask.Length).Where(i => mask[i] == -1).Select(i => i % gDefine.mPartXNum).ToArray();
            Assert.Equal(4 * gDefine.mPartYNum, cut.Length);
            // x 256 is half of the 512-wide field. A cut at 64 must remove columns 0 to 3 and one
            // at 448 columns 28 to 31, the smaller side each time.
            Assert.All(cut, c => Assert.True(x < 256 ? c < 4 : c >= 28));
        }
    }

    [Fact]
    public void AOneCellStripJoinedToTheFieldIsKept()
    {
        gDefine.mGame.ReInitMask();
        gDefine.gArea.ReInitMask();
        gDefine.gBlock.ReInit();
        gDefine.gBombSE.ReInit(73);
        int[] mask = gDefine.gArea.GetMask();
        // All of the lower 15 rows is cut but column 0, which still joins the field above.
        for (int i = 0; i < 15 * gDefine.mPartXNum; i++)
            if (i % gDefine.mPartXNum > 0)
                mask[i] = -1;
        gDefine.gArea.ReCalcAll();
        Assert.Equal(mask.Length - 15 * (gDefine.mPartXNum - 1), gDefine.gArea.GetCurMaskNum());
    }

    [Fact]
    public void TheSlowStateSlowsTheBall()
    {
        gDefine.mGame.ReInitMask();
        gDefine.gArea.ReInitMask();
        // The global ball speed is saved and restored, because other tests in the collection read
        // it.
        float speed = gDefine.mBallV;
        gDefine.mBallV = 100;
        float Walk(bool slow)
        {
            GameObject obj = new GameObject();
            MySprite ball = new MySprite();
            // A new object and sprite for each walk, so the slow state from one run cannot affect
            // the other.
            ball.ReInit(obj);
            ball.ResetBeginPos(new Vector3(0, 0, 0));
            ball.mSpeed.Clear();
            if (slow)
                ball.AddBadState(gDefine.eState.eState_Bad_Slow, 5);
            Command cmd = new Command();
            cmd.AddCommand(Command.eCommand.eCommand_MoveRight);
            // Three updates of 0.1 seconds each at speed 100 make the unslowed distance positive.
            Time.deltaTime = 0.1f;
            for (int i = 0; i < 3; i++)
                ball.Update(cmd);
            return obj.transform.position.x;
        }
        float fast = Walk(false), slowed = Walk(true);
        // The speed is restored before the asserts, so a failure does not leave it at 100.
        gDefine.mBallV = speed;
        Assert.True(fast > 0);
        // The slowed walk must cover half the distance, compared to one decimal place.
        Assert.Equal(fast / 2, slowed, 1);
    }

    [Fact]
    public void StarsFollowTheTimeLeft()
    {
        gDefine.gCurChapter = gDefine.gStage.GetCurChapter(2);
        foreach ((int stage, float left, int stars) in new[] { (12, 72f, 3), (14, 33f, 2), (16, 29.5f, 1) })
        {
            gDefine.gCurStage = gDefine.gStage.Get(stage);
            gDefine.gFightUpUI.Reset();
            // The added time is the target minus the current clock, so the clock reads exactly 72,
            // 33 or 29.5 before the win is scored.
            gDefine.gFightUpUI.AddTimeAdd(left - gDefine.gFightUpUI.GetCurTime());
            gDefine.gWinUI.ReClear();
            Assert.Equal(stars, gDefine.gPlayerData.GetStageSaveData(stage).starNum);
            // Scoring one stage must not give stars to the next one.
            Assert.Equal(0, gDefine.gPlayerData.GetStageSaveData(stage + 1).starNum);
        }
    }

    [Fact]
    public void CardDefenceOfEverySlotIsAdded()
    {
        CSaveSolt one = gDefine.gPlayerData.GetSlot(1), two = gDefine.gPlayerData.GetSlot(2);
        (int card1, int card2, bool used2) = (one.cardid, two.cardid, two.used);
        (one.cardid, two.cardid, two.used) = (2, 8, true);
        float defence = gDefine.mGame.mSprite.GetSpriteAtkDef();
        (one.cardid, two.cardid, two.used) = (card1, card2, used2);
        Assert.True(defence > 0);
        // Card 2 is in slot 1 and card 8 in the used slot 2, and the total must equal card 2's
        // defence alone.
        Assert.Equal(gDefine.GetAtkDefFromPassiveCard(2), defence);
    }

    [Fact]
    public void DropsStayWithinTheStageRanges()
    {
        foreach (int id in new[] { 1, 10 })
        {
            CStageData stage = gDefine.gStage.Get(id);
            for (int n = 0; n < 200; n++)
            {
                gDefine.gDropSys.CalcDrop(id);
                var drop = gDefine.gDropSys.mDrop;
                // Exp items are ids 201 to 249, worth their value2 each. Coins are ids 251 to 299,
                // counted by itemNum.
                int exp = drop.Where(d => d.itemid / 100 == 2 && d.itemid < 250).Sum(d => gDefine.gItem.Get(d.itemid).value2);
                int coin = drop.Where(d => d.itemid > 250 && d.itemid < 300).Sum(d => d.itemNum);
                // The lower bound is rounded down to a multiple of ten (an exp0 of 35 allows 30),
                // and the upper bound excludes exp1 itself.
                Assert.InRange(exp, stage.exp0 / 10 * 10, stage.exp1 - 1);
                Assert.InRange(coin, stage.coin0 / 10 * 10, stage.coin1 - 1);
                // Each ticket kind drops at most once, and not at all when the stage's ticket0 or
                // ticket1 is 0.
                Assert.InRange(drop.Count(d => d.itemid == 301), 0, Math.Min(1, stage.ticket0));
                Assert.InRange(drop.Count(d => d.itemid == 302), 0, Math.Min(1, stage.ticket1));
            }
        }
    }

    [Fact]
    public void StaminaSpentIsTheCostAsked()
    {
        PlayerData p = new PlayerData();
        p.SpendTiLi(3);
        // A new player starts with 10 stamina, so spending 3 leaves 7.
        Assert.Equal(7, p.GetPlayerTiLi());
    }

    [Fact]
    public void StaminaRefillsOnePointPerHalfHour()
    {
        PlayerData p = gDefine.gPlayerData;
        // DateTime ticks are 100 nanoseconds, so a second is 10^7 ticks.
        long halfHour = 30 * 60 * 10000000L;
        // 65 minutes gives 2 points, 5 to 7. From 9 the total stops at 10. 20 minutes, under half
        // an hour, gives none.
        foreach ((int before, long ago, int after) in new[] { (5, 65 * 60 * 10000000L, 7), (9, 65 * 60 * 10000000L, 10), (5, 20 * 60 * 10000000L, 5) })
        {
            p.mPlayerTiLi = before;
            long start = DateTime.Now.Ticks - ago;
            p.mFreeTiLiTime = start;
            // One short run lets the game's update apply the refill.
            game.Run("wait 0.02");
            Assert.Equal(after, p.mPlayerTiLi);
            if (after == 7)
                Assert.Equal(start + 2 * halfHour, p.mFreeTiLiTime);
        }
    }

    // Stage 7's third enemy walks a looped path right along y 420, then up x 392: moving on one
    // axis, it keeps its route past blocks at the bottom and the left edge of the field.
    [Fact]
    public void AnEnemyOnAStraightPathKeepsItsRoute()
    {
        gDefine.mGame.Begin(7);
        game.Run("wait 6");
        gDefine.gBlock.Edit_AddBlock(1, new Vector3(330, 10, 0));
        gDefine.gBlock.Edit_AddBlock(1, new Vector3(10, 500, 0));
        CNpc npc = gDefine.gNpc.Get(3);
        game.Run("wait 2");
        bool alongX = npc.refNpcPath != null;
        game.Run("wait 3");
        bool alongY = npc.refNpcPath != null && npc.pos.y > 500;
        // The fight is stopped and closed before asserting, so later tests in the collection do
        // not start with it running.
        gDefine.mGame.mIsInGame = false;
        gDefine.mGame.CloseAll();
        Assert.True(alongX);
        Assert.True(alongY);
    }
}
