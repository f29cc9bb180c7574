using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Heroes and cards as a user reaches them: level-up, hero choice, draws, album, change cards.</summary>
public class CardTests
{
    static Session.Item Exact(Session s, string text, int nth = 0)
    {
        return s.Screen().Where(i => i.Kind == "text" && i.Text == text).OrderBy(i => i.Y).ThenBy(i => i.X).ElementAt(nth);
    }

    static Session StartGame()
    {
        Session s = new Session();
        s.Do("wait 1");
        s.Tap("开始游戏");
        return s;
    }

    // The crystal shop's first-purchase pack: 200 crystals, 1000 coins, ten tickets 301 and two items 201.
    static void BuyFirstPack(Session s)
    {
        s.TapAt(Exact(s, "购买"));
        s.Tap("返回");
    }

    static string TicketCount(Session s)
    {
        List<Session.Item> items = s.Screen();
        Session.Item label = items.Last(i => i.Text == "中级抽卡券");
        return items.Where(i => i.Kind == "text" && i.Y == label.Y && i.X > label.X).OrderBy(i => i.X).First().Text;
    }

    // An item used with none left opens its shop: a 大可乐 costs 35 crystals and gives 100 exp.
    [Fact]
    public void ExpItemIsBoughtForCrystalsAndRaisesTheHeroLevel()
    {
        using (Session s = StartGame())
        {
            s.Tap("升级");
            s.TapAt(Exact(s, "使用", 2));
            Assert.NotNull(s.Find("大可乐x1"));
            s.Tap("+");
            BuyFirstPack(s);
            s.TapAt(Exact(s, "购买"));
            Assert.Contains(s.Screen(), i => i.Text == "165");
            s.Tap("返回");
            Assert.NotNull(s.Find("EXP： 0/100"));
            s.TapAt(Exact(s, "使用", 2));
            Assert.Contains(s.Screen(), i => i.Text == "Lv.2");
            Assert.NotNull(s.Find("EXP： 0/200"));
            Assert.NotNull(s.Find("生命：110"));
        }
    }

    // Hero 2 waits for hero 1's level 3; hero 3 costs 1000 money and 100 crystals once, and the
    // crystal shop it opens when they are short returns to the choice.
    [Fact]
    public void HeroChoiceChangesTheCurrentHeroOnItsTerms()
    {
        using (Session s = StartGame())
        {
            s.Tap("伙伴");
            s.Tap("下一个");
            s.Tap("确定");
            Assert.NotNull(s.Find("选择伙伴"));
            s.Tap("下一个");
            Assert.NotNull(s.Find("星之精灵"));
            s.Tap("确定");
            s.Tap("返回");
            // The lower confirm button (选 择) has no text while the hero is not owned.
            s.TapAt(s.Screen().Last(i => i.Kind == "button" && i.Y == 880));
            BuyFirstPack(s);
            Assert.NotNull(s.Find("选择伙伴"));
            Assert.Contains(s.Screen(), i => i.Text == "200");
            s.Tap("确定");
            Assert.Null(s.Find("选择伙伴"));
            Assert.NotNull(s.Find("星之精灵"));
            Assert.NotNull(s.Find("生命 120"));
            Assert.Contains(s.Screen(), i => i.Text == "5000");
            Assert.Contains(s.Screen(), i => i.Text == "100");
            // Owned, hero 3 is chosen again with 80 crystals (a 中可乐 costs 20).
            s.Tap("升级");
            s.TapAt(Exact(s, "使用", 1));
            s.TapAt(Exact(s, "购买"));
            s.Tap("返回");
            foreach (string confirm in new[] { "选 择", "确定" })
            {
                s.Tap("更换伙伴");
                Assert.Contains(s.Screen(), i => i.Text == "80");
                s.Tap(confirm);
                Assert.NotNull(s.Find("英雄升级"));
            }
        }
    }

    // Swipes up a face-down card for each card the draw gives; the names on the revealed card
    // fronts, then the album opens.
    static List<string> Reveal(Session s, int cards)
    {
        for (int n = 1; n <= cards; n++)
        {
            Session.Item back = s.Screen().First(i => i.Text == "tex/card_back");
            s.Do(string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {0} {2}", back.CX, back.CY, back.CY - 300));
            s.Do(n < cards ? "wait 3" : "wait 1.6");
        }
        List<Session.Item> all = s.Screen();
        List<Session.Item> fronts = all.Where(i => i.Text == "tex/card_front").ToList();
        s.Do("wait 12");
        return all.Where(t => t.Kind == "text" && fronts.Any(f => t.X >= f.X && t.Y >= f.Y && t.X + t.W <= f.X + f.W && t.Y + t.H <= f.Y + f.H)).Select(t => t.Text).ToList();
    }

    // The money draw (one card) costs 1000 once in 12 hours; the middle one (two cards) takes ten
    // tickets, else 500 crystals, else opens the crystal shop.
    [Fact]
    public void EachDrawChargesItsPriceAndTheAlbumShowsItsCards()
    {
        using (Session s = StartGame())
        {
            s.TapAt(Exact(s, "抽卡"));
            s.TapAt(Exact(s, "抽卡", 0));
            Assert.Single(Reveal(s, 1));
            s.Tap("返回");
            Assert.Contains(s.Screen(), i => i.Text.StartsWith("11:5"));
            s.TapAt(Exact(s, "抽卡", 0));
            Assert.Contains(s.Screen(), i => i.Text == "4000");
            // Nine tickets and no crystals; the shop's first pack gives 200 crystals and ten tickets, the next 600 crystals.
            s.TapAt(Exact(s, "抽卡", 1));
            Assert.NotNull(s.Find("钻石商店"));
            s.TapAt(Exact(s, "购买"));
            s.TapAt(Exact(s, "购买", 1));
            s.Tap("返回");
            Assert.Contains(s.Screen(), i => i.Text == "x10");
            s.TapAt(Exact(s, "抽卡", 1));
            List<string> names = Reveal(s, 2);
            Assert.Equal(2, names.Count);
            List<string> album = s.Screen().Select(i => i.Text).ToList();
            Assert.Contains("卡牌图鉴", album);
            Assert.All(names, n => Assert.Contains(n, album));
            s.Tap("返回");
            Assert.Contains(s.Screen(), i => i.Text == "800");
            s.TapAt(Exact(s, "抽卡", 1));
            Assert.Equal(2, Reveal(s, 2).Count);
            s.Tap("返回");
            Assert.Contains(s.Screen(), i => i.Text == "300");
            s.Tap("关闭");
            Assert.Equal("9", TicketCount(s));
        }
    }

    [Fact]
    public void AlbumShowsAnOwnedCardsFront()
    {
        using (Session s = StartGame())
        {
            s.TapAt(Exact(s, "抽卡"));
            s.Tap("图鉴");
            Assert.NotNull(s.Find("长按卡牌查看说明"));
            Assert.NotNull(s.Find("护盾"));
            Assert.Null(s.Find("沙漏"));
        }
    }

    [Fact]
    public void LongPressShowsTheCardTipUntilReleased()
    {
        using (Session s = StartGame())
        {
            s.Tap("换卡");
            Session.Item card = Exact(s, "护盾");
            s.Do(string.Format(CultureInfo.InvariantCulture, "press {0} {1}", card.CX, card.Y - 40)).Do("wait 1");
            Assert.NotNull(s.Find("被敌人撞到时少损失1秒"));
            s.Do("release").Do("wait 0.5");
            Assert.Null(s.Find("被敌人撞到时少损失"));
        }
    }

    [Fact]
    public void ChangeCardsEquipsClearsAndOpensASlot()
    {
        using (Session s = StartGame())
        {
            s.Tap("换卡");
            Assert.Null(s.Find("开始冒险"));
            s.Tap("护盾");
            Assert.Equal(2, s.Screen().Count(i => i.Text == "护盾"));
            s.TapAt(Exact(s, "护盾"));
            Assert.Equal(3, s.Screen().Count(i => i.Text == "卡牌槽位"));
            s.TapAt(Exact(s, "卡牌槽位", 1));
            Assert.NotNull(s.Find("通关第一章达到解锁条件"));
            s.Tap("确定");
            Assert.NotNull(s.Find("卡牌槽（点击卸下）"));
            Assert.Null(s.Find("收集25颗星星解锁该卡槽栏位"));
            s.Tap("出战", 5);
            Assert.NotNull(s.Find("暂停"));
            // Stage 0 lies outside the chapters: won, it still ends on the win screen.
            for (int i = 0; i < 4 && s.Find("挑战成功") == null; i++)
                s.Do("drag 320 700 320 500").Do("wait 8");
            Assert.NotNull(s.Find("挑战成功"));
        }
    }

    // The release that closes a long press's tip does not also equip the card; a tap still does.
    [Fact]
    public void LongPressOnACardDoesNotEquipIt()
    {
        using (Session s = StartGame())
        {
            void HoldShield()
            {
                Session.Item card = Exact(s, "护盾");
                s.Do(string.Format(CultureInfo.InvariantCulture, "hold {0} {1} 0.5", card.CX, card.CY)).Do("wait 1");
                Assert.Single(s.Screen(), i => i.Text == "护盾");
            }
            s.Tap("换卡");
            HoldShield();
            s.Tap("关闭").Tap("开始冒险").Tap("进入关卡").Tap("进入关卡");
            HoldShield();
            s.Tap("护盾");
            Assert.Equal(2, s.Screen().Count(i => i.Text == "护盾"));
        }
    }

    [Fact]
    public void ChangeCardsDrawAndHeroChoiceReturnToTheMainMenu()
    {
        using (Session s = StartGame())
        {
            foreach ((string open, string close) in new[] { ("抽卡", "关闭"), ("换伙伴", "返回") })
            {
                s.Tap("换卡").Tap(open).Tap(close);
                Assert.NotNull(s.Find("开始冒险"));
            }
        }
    }

    [Fact]
    public void TitleLeadsToTheDrawScreenAndTheLevelUp()
    {
        using (Session s = new Session())
        {
            s.Do("wait 1").Tap("卡牌图鉴");
            Assert.NotNull(s.Find("抽取卡牌"));
            s.Tap("关闭").Tap("英雄升级");
            Assert.NotNull(s.Find("EXP"));
            s.Tap("返回");
            Assert.NotNull(s.Find("开始游戏"));
        }
    }
}

[Collection("game")]
public class CardRuleTests
{
    readonly GameFixture game;

    public CardRuleTests(GameFixture game)
    {
        this.game = game;
    }

    // Open during the basic draw's 12-hour cooldown, the draw screen shows its price again once it ends.
    [Fact]
    public void BasicDrawPriceShowsAgainWhenItsCooldownEnds()
    {
        ui_ChooseCard draw = gDefine.gChooseCardUI;
        gDefine.gPlayerData.mFreeChouQuTime = System.DateTime.Now.Ticks;
        draw.Show();
        game.Run("wait 0.1");
        Assert.False(draw.mNode.FindById(18).mVisible);
        gDefine.gPlayerData.mFreeChouQuTime = System.DateTime.Now.Ticks - 13 * 3600 * 10000000L;
        game.Run("wait 0.1");
        bool shown = draw.mNode.FindById(17).mVisible && draw.mNode.FindById(18).mVisible;
        draw.Show(false);
        Assert.True(shown);
    }

    // With slots 11 to 13 taken, a fourth and fifth card are still revealed and the album opens.
    [Fact]
    public void FiveQueuedCardsAreAllRevealed()
    {
        ui_ChooseCardStep1 step = gDefine.gChooseCardStep1UI;
        step.Show();
        step.Clear();
        for (int id = 1; id <= 5; id++)
            step.SetNewCard(id);
        step.Begin();
        game.Run("wait 1");
        for (int n = 0; n < 5; n++)
        {
            Rect back = Enumerable.Range(21, 20).Select(i => step.mNode.FindById(i)).First(b => b.mVisible).mCurRect;
            game.Run(string.Format(CultureInfo.InvariantCulture, "drag {0} {1} {0} {2}", back.x + back.width / 2, back.y + back.height / 2, back.y - 250), "wait 3");
        }
        bool open = step.IsVisible();
        gDefine.gCardmapUI.Show(false);
        Assert.False(open);
    }

    // A card queued while the album plays one waits for it; a clear ends it; either way the card
    // is back at its grid place.
    [Fact]
    public void AlbumNewCardSequenceEndsWithTheCardInPlace()
    {
        ui_cardmap map = gDefine.gCardmapUI;
        map.Show();
        uinode first = (uinode)map.mItemUsed[0];
        Rect place = first.mCurRect;
        map.SetNewCard(1);
        game.Run("wait 1.5");
        map.SetNewCard(1);
        game.Run("wait 12");
        (bool shown, Rect at) = (first.mVisible, first.mCurRect);
        map.SetNewCard(1);
        game.Run("wait 1.5");
        map.ClearNewCard();
        game.Run("wait 0.5");
        map.Show(false);
        Assert.Equal((true, place), (shown, at));
        Assert.Equal((true, place), (first.mVisible, first.mCurRect));
    }

    [Fact]
    public void ExpCarriesOverAtALevelUpAndStopsAtTheTop()
    {
        CSaveSprite hero = new CSaveSprite { id = 1, lvl = 1, exp = 30 };
        hero.AddExp(150);
        Assert.Equal((2, 80), (hero.lvl, hero.exp));
        hero.AddExp(420);
        Assert.Equal((4, 0), (hero.lvl, hero.exp));
        hero.AddExp(10000);
        Assert.Equal((5, 500), (hero.lvl, hero.exp));
    }

    [Fact]
    public void DrawsPickByTheirWeights()
    {
        // Draw 1: group 1 (80%, cards 1 to 5 alike) or group 2 (20%, cards 6 and 7); the ranges
        // are about five standard deviations wide.
        int[] basic = Enumerable.Range(0, 10000).Select(i => gDefine.gResCard.GetNewCard(1)).ToArray();
        Assert.All(basic, c => Assert.InRange(c, 1, 7));
        Assert.InRange(basic.Count(c => c >= 6), 1800, 2200);
        Assert.InRange(basic.Count(c => c == 3), 1420, 1780);
        Assert.All(Enumerable.Range(0, 500), i => Assert.InRange(gDefine.gResCard.GetNewCard(6), 8, 12));
        Assert.Equal(-1, gDefine.gResCard.GetNewCard(99));
        CCardGroup half = new CCardGroup();
        half.Clear();
        half.card[0] = 5;
        half.rate[0] = 5000;
        Assert.InRange(Enumerable.Range(0, 4000).Count(i => half.ChooseCard() == -1), 1840, 2160);
    }
}
