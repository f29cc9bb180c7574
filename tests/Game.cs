using System.IO;
using Xunit;

/// <summary>
/// The game started once in the test process through the host, for tests that look at the
/// game's own objects; the tests of this collection run one at a time.
/// </summary>
public class GameFixture
{
    public GameFixture()
    {
        Host.Start(640, 960);
    }

    public void Run(params string[] commands)
    {
        foreach (string c in commands)
            Host.Execute(c, TextWriter.Null);
    }
}

[CollectionDefinition("game")]
public class GameCollection : ICollectionFixture<GameFixture>
{
}
