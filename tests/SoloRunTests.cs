using Xunit;

public class SoloRunTests
{
    [Fact]
    public void SceneStartsOnTheMenu()
    {
        using var play = new Play().Start();
        play.Do("wait 1");
        Assert.Contains("Complete", play.Show());
    }
}
