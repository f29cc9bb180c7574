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
        gDefine.gResCard.mCard[90] = new CResCard { id = 90, pinzhi = 4, CD = 20, add_CD = -2 };
        gDefine.gPlayerData.AddCard(90);
        Assert.Equal(20f, gDefine.GetCardCoolDown(90));
        gDefine.gPlayerData.AddCard(90);
        gDefine.gPlayerData.AddCard(90);
        Assert.Equal(16f, gDefine.GetCardCoolDown(90));
    }

    [Fact]
    public void AOneNodePathKeepsTheNpcOnItsNode()
    {
        NpcPathData path = new NpcPathData();
        path.path.Add(new UnityEngine.Vector3(32, 64, 0));
        Assert.Equal(64, path.GetPos(path.GetNextPosIndex(0)).y);
    }

    [Fact]
    public void ImageDecimalsReadTheSameInACommaCulture()
    {
        CultureInfo was = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        CImage images = new CImage();
        try
        {
            images.LoadData();
        }
        finally
        {
            CultureInfo.CurrentCulture = was;
        }
        Assert.Equal(0.1f, images.GetImageData(96).frameT);
    }
}
