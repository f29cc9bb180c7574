using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// The shops, the slot-open prompt and screen sizes, run as a user does: taps and drags at the
/// rects the frame drew. Crystals start at 0 and money at 5000.
/// </summary>
public class ShopTests
{
    /// <summary>The button drawn in the same row as, and right of, the last text holding text.</summary>
    static Session.Item ButtonBy(Session s, string text)
    {
        List<Session.Item> all = s.Screen();
        Session.Item t = all.Last(i => i.Kind == "text" && i.Text.Contains(text));
        return all.Last(i => i.Kind == "button" && Math.Abs(i.CY - t.CY) < 40 && i.X >= t.X);
    }

    static Session.Item Nth(Session s, string text, int n)
    {
        return s.Screen().Where(i => i.Kind == "text" && i.Text == text).ElementAt(n);
    }

    // The main menu's slot 3 frame is a button (150 high) only while the slot is locked.
    static Session.Item Slot3(Session s)
    {
        return s.Screen().SingleOrDefault(i => i.Kind == "button" && i.H == 150);
    }

    // The change-cards screen's slot 2 (its slots are 140 high).
    static Session.Item Slot2(Session s)
    {
        return s.Screen().Where(i => i.Kind == "button" && i.H == 140).ElementAt(1);
    }

    [Fact]
    public void StaminaIsBoughtForCrystals()
    {
        using (Session s = new Session())
        {
            s.Do("wait 1").Tap("开始游戏").Tap("开始冒险").Tap("进入关卡");
            string enter = Session.TapCommand(s.Find("进入关卡"));
            s.Tap("进入关卡", 0.1f);
            string back = Session.TapCommand(s.Find("返回"));
            s.Tap("返回", 0.1f);
            for (int i = 1; i < 10; i++)
                s.Do(enter).Do("wait 0.1").Do(back).Do("wait 0.1");
            s.Tap("进入关卡").Tap("购买");
            // The pack's button lies over the energy shop's close button.
            s.TapAt(ButtonBy(s, "￥ 10.00"), 0.7f);
            s.Tap("返回");
            Assert.NotNull(s.Find("1000"));
            s.Tap("购买");
            Assert.NotNull(s.Find("10/10"));
            Assert.Null(s.Find("购买体力"));
        }
    }

    [Fact]
    public void PackAddsItsCrystals()
    {
        using (Session s = new Session())
        {
            s.Do("wait 1").Tap("开始游戏").Tap("+");
            Assert.Null(s.Find("￥ 30.00"));
            s.Do("drag 320 800 320 300").Do("wait 0.2");
            s.TapAt(ButtonBy(s, "￥ 30.00"), 0.7f);
            Assert.NotNull(s.Find("3000"));
            s.Do("drag 320 300 320 800").Do("wait 0.2");
            s.TapAt(ButtonBy(s, "￥ 1.00"), 0.7f);
            Assert.Null(s.Find("首充"));
            s.Tap("返回");
            Assert.NotNull(s.Find("3200"));
            Assert.NotNull(s.Find("6000"));
            Assert.NotNull(s.Find("19"));
        }
    }

    [Fact]
    public void SlotIsOpenedThroughThePrompt()
    {
        using (Session s = new Session())
        {
            s.Do("wait 1").Tap("开始游戏").Tap("+");
            s.TapAt(ButtonBy(s, "￥ 1.00"), 0.7f);
            s.TapAt(ButtonBy(s, "￥ 2.00"), 0.7f);
            s.Tap("返回");
            s.TapAt(Slot3(s), 0.7f);
            s.Tap("确定");
            Assert.Contains(s.Screen(), i => i.Kind == "text" && i.Text == "100");
            Assert.Null(Slot3(s));
        }
    }

    [Fact]
    public void ScreensAreLaidOutAgainForANewSize()
    {
        using (Session s = new Session())
        {
            s.Do("wait 1").Do("size 480 800").Tap("开始游戏");
            List<Session.Item> main = s.Screen();
            Assert.All(main, i => Assert.True(i.X >= 0 && i.Y >= 0 && i.X + i.W <= 481 && i.Y + i.H <= 801, i.Text));
            // The speech bubble (top left, under the money) shows a line on the first frames of the main menu.
            Assert.Contains(main, i => i.Kind == "text" && i.X < 240 && i.Y > 60 && i.Y < 300);
            // The design screen (640 x 960) at 0.75, centred in height.
            Session.Item go = main.Last(i => i.Text == "开始冒险");
            Assert.Equal((128f, 573f, 225f, 68f), (go.X, go.Y, go.W, go.H));
            s.Tap("成就");
            Assert.NotNull(s.Find("初出茅庐"));
        }
    }

    [Fact]
    public void TooFewCrystalsOpenTheCrystalShopAndBackReturns()
    {
        using (Session s = new Session())
        {
            s.Do("wait 1").Tap("开始游戏").Tap("升级");
            s.TapAt(Nth(s, "使用", 0), 0.7f);
            s.TapAt(Nth(s, "购买", 0), 0.7f);
            Assert.NotNull(s.Find("钻石商店"));
            Assert.Null(s.Find("购买经验道具"));
            s.Tap("返回");
            Assert.NotNull(s.Find("购买经验道具"));
            s.Tap("返回").Tap("返回");
            s.TapAt(Slot3(s), 0.7f);
            s.Tap("确定");
            Assert.NotNull(s.Find("钻石商店"));
            s.Tap("返回");
            Assert.NotNull(s.Find("是否消耗水晶"));
            s.Tap("取消");
            Assert.NotNull(Slot3(s));
        }
    }

    [Fact]
    public void PromptReturnsToTheScreenThatAsked()
    {
        using (Session s = new Session())
        {
            s.Do("wait 1").Tap("开始游戏").Tap("换卡");
            s.TapAt(Slot2(s), 0.7f);
            Assert.NotNull(s.Find("通关第一章"));
            s.Tap("取消");
            Assert.NotNull(s.Find("关闭"));
            s.Tap("关闭");
            s.TapAt(Slot3(s), 0.7f);
            s.Tap("取消");
            Assert.Null(s.Find("关闭"));
        }
    }
}

/// <summary>
/// Achievements count a chapter's stars, which only won fights give: stage 1 won with three stars
/// reaches 初出茅庐 (three stars in chapter 1, 500 money).
/// </summary>
public class AchievementTests
{
    // The items drawn in the achievement row titled name.
    static List<Session.Item> Row(Session s, string name)
    {
        List<Session.Item> all = s.Screen();
        Session.Item title = all.Last(i => i.Text == name);
        return all.Where(i => i.Y >= title.Y && i.Y < title.Y + 100).ToList();
    }

    static string Progress(Session s, string name)
    {
        return Row(s, name).Single(i => i.Kind == "text" && i.Text.Contains("/")).Text;
    }

    static Session.Item Claim(Session s, string name)
    {
        return Row(s, name).SingleOrDefault(i => i.Kind == "button");
    }

    // The main menu's mark sits on the corner of the achievements button.
    static bool Marked(Session s)
    {
        Session.Item b = s.Find("成就");
        return s.Screen().Any(i => i.Kind == "image" && i.X == b.X + 150 && i.Y == b.Y - 6);
    }

    // The main menu draws the money first.
    static int Money(Session s)
    {
        return int.Parse(s.Screen().First(i => i.Kind == "text").Text);
    }

    [Fact]
    public void AchievementReachedByStarsIsClaimedOnceForItsAward()
    {
        using (Session s = new Session())
        {
            s.Do("wait 1").Tap("开始游戏");
            Assert.False(Marked(s));
            // A win nearly always gives three stars; stage 1 is won again, at most twice, until it has them.
            for (int i = 0; i < 3 && Session.WinStage1(s) < 3; i++)
            {
            }
            Assert.True(Marked(s));
            int money = Money(s);
            s.Tap("成就");
            Assert.Equal(new[] { "3/3", "3/10", "0/3" }, new[] { "初出茅庐", "小有成就", "再接再厉" }.Select(n => Progress(s, n)));
            Assert.Null(Claim(s, "小有成就"));
            Session.Item claim = Claim(s, "初出茅庐");
            s.TapAt(claim).TapAt(claim);
            Assert.Null(Claim(s, "初出茅庐"));
            s.Tap("返回");
            Assert.Equal(money + 500, Money(s));
            Assert.False(Marked(s));
        }
    }
}
