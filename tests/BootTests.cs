using System;
using System.Collections.Generic;
using System.IO;
using Fentera.Settings;
using Xunit;

public class BootTests
{
    [Fact]
    public void BootsThroughInitToTheStartScreenWithTheProfileAndSettingsLoaded()
    {
        TestEngine.Fresh();
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N")));

        Boot.Build();

        Assert.True(Boot.RunToStartScreen(3600));
        Assert.Equal(new List<string> { "GameState_Init", "GameState_StartScreen" }, Boot.StatesEntered);
        Assert.True(ProfileManager.Instance.IsProfileLoaded);
        Assert.True(SettingsManager.Instance.SettingsHaveBeenLoaded);
        Assert.NotNull(Player.Instance);
    }
}
