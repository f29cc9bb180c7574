/*
 * Starts the host, taps the start text, and checks that the main menu replaced the title screen.
 */
using Xunit;

public class StartTests
{
    [Fact]
    public void StartButtonOpensTheMainMenu()
    {
        using (Session s = new Session())
        {
            s.Do("wait 1");
            s.Tap("开始游戏");
            Assert.NotNull(s.Find("5000"));
            Assert.NotNull(s.Find("冰雪精灵"));
            Assert.Null(s.Find("开始游戏"));
        }
    }
}
