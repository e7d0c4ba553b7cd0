using System.IO;
using Xunit;

/// <summary>One test a job of shared/JOBS.md, through the example as it joins the game's code.</summary>
public class JobTests
{
    public JobTests() { Harness.Wipe(); }

    [Fact]
    public void PromoScreenShowsTheAppAndOpensItsLink()
    {
        string output = Harness.Run("", "promo", "tap:MainScene/AdBtn", "escape");
        Assert.Contains("MainScene/AdBtn sprite=Promo/Winter", output);
        Assert.Contains("screen Winter", output);
        Assert.Contains("Sound: Sounds/click", output);
        Assert.Contains("event Winter/select", output);
        Assert.Contains("OpenURL: https://apps.example/winter", output);
        Assert.Contains("visit flags: Winter=1", output);
        Assert.EndsWith("LoadLevel: MainMenu", output.Substring(0, output.IndexOf("--- escape")).Trim());
    }
}
