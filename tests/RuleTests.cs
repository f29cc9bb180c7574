/*
 * Tests that call game code inside the test process: XML parsing, card cool-down, clicks in a
 * scrolled view, colour restore, path crossing, NPC paths and reading data under a comma-decimal
 * culture. They change static state such as gDefine's data, GUI.color and the current culture, so
 * they share one xUnit collection, whose tests never run in parallel.
 */
using System.Globalization;
using Mono.Xml;
using Xunit;

[Collection("game")]
public class RuleTests
{
    [Fact]
    public void SecurityParserGivesTheElementTree()
    {
        SecurityParser parser = new SecurityParser();
        // The comment is not a child, so root has two rows; &amp; comes back as a plain ampersand.
        parser.LoadXml("<?xml version=\"1.0\"?><root><!-- rows --><row ID=\"7\" name=\"a&amp;b\"><sub/></row><row ID=\"8\"/></root>");
        System.Security.SecurityElement root = parser.ToXml();
        Assert.Equal("root", root.Tag);
        Assert.Equal(2, root.Children.Count);
        System.Security.SecurityElement row = (System.Security.SecurityElement)root.Children[0];
        Assert.Equal("7", row.Attribute("ID"));
        Assert.Equal("a&b", row.Attribute("name"));
        Assert.Null(row.Attribute("missing"));
        Assert.Single(row.Children);
    }

    [Fact]
    public void ParserReportsWhereTheTextIsBroken()
    {
        SecurityParser parser = new SecurityParser();
        System.Exception e = Assert.ThrowsAny<System.Exception>(() => parser.LoadXml("<root>\n<row></root>"));
        Assert.Contains("At (2,", e.Message);
    }

    [Fact]
    public void CardCoolDownShortensWithEachStar()
    {
        // The asserts fit a cool-down of CD plus add_CD for each copy after the first: three
        // copies give 20 + 2 × -2 = 16.
        gDefine.gResCard.mCard[90] = new CResCard { id = 90, pinzhi = 4, CD = 20, add_CD = -2 };
        gDefine.gPlayerData.AddCard(90);
        Assert.Equal(20f, gDefine.GetCardCoolDown(90));
        gDefine.gPlayerData.AddCard(90);
        gDefine.gPlayerData.AddCard(90);
        Assert.Equal(16f, gDefine.GetCardCoolDown(90));
    }

    [Fact]
    public void AClickInAScrolledViewReachesTheChildUnderIt()
    {
        bool hit = false;
        uinode view = new uinode { mIsScroll = true, mCurRect = new UnityEngine.Rect(100, 0, 200, 100), mScrollPos = new UnityEngine.Vector2(150, 0) };
        // In content coordinates the child spans x 200 to 300, so the click at 210 lands on it.
        view.child = new uinode { mIsButton = true, mCurRect = new UnityEngine.Rect(200, 0, 100, 100), mCallBack = (int id, ref uinode n) => hit = true };
        // 60 into the view, scrolled by 150, is 210 into the content.
        Assert.True(view.OnClick(160, 50));
        Assert.True(hit);
    }

    [Fact]
    public void ANodeDrawnAtItsOwnAlphaGivesTheColourBack()
    {
        UnityEngine.GUI.color = new UnityEngine.Color(1, 1, 1, 1);
        // The node draws at alpha 0.5; the check below expects alpha 1 again once it has drawn.
        new uinode { mNeedChangeTexColor = true, mColorA = 0.5f }.OnGUI();
        Assert.Equal(1f, UnityEngine.GUI.color.a);
    }

    [Fact]
    public void AStraightStepThatCutsAcrossThePathCrossesIt()
    {
        CPath path = new CPath();
        path.Add(new UnityEngine.Vector3(0, 50, 0));
        path.Add(new UnityEngine.Vector3(100, 50, 0));
        path.Add(new UnityEngine.Vector3(100, 150, 0));
        // The path runs right along y 50, then down x 100; this step meets the first leg at (50,
        // 50).
        Assert.True(path.IsCross(50, 0, 50, 100));
        Assert.True(path.IsCross(50, 100, 150, 100));
        // From y 60 to 100 at x 50 it meets neither leg.
        Assert.False(path.IsCross(50, 60, 50, 100));
    }

    [Fact]
    public void AOneNodePathKeepsTheNpcOnItsNode()
    {
        NpcPathData path = new NpcPathData();
        path.path.Add(new UnityEngine.Vector3(32, 64, 0));
        // With one node the next index still gives that node, so y stays 64.
        Assert.Equal(64, path.GetPos(path.GetNextPosIndex(0)).y);
    }

    [Fact]
    public void DataDecimalsReadTheSameInACommaCulture()
    {
        CultureInfo was = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        CImage images = new CImage();
        CResSkill skills = new CResSkill();
        try
        {
            images.LoadData();
            skills.Load();
        }
        finally
        {
            // Restored in finally, so a failed load cannot leave later tests under de-DE.
            CultureInfo.CurrentCulture = was;
        }
        Assert.Equal(0.1f, images.GetImageData(96).frameT);
        Assert.Equal(0.5f, skills.Get(1).add_1);
    }
}
