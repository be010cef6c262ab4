using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void StartLoadsDataSaveAndLanguageThenShowsTheOpening()
    {
        using (GameHost game = new GameHost())
        {
            Assert.Equal(1, Application.loadedLevel);
            Assert.NotNull(DataManagerEssential.Profiles.Hero(1));
            Assert.True(DataManagerEssential.Saves.HasHero(1));
            Assert.Equal("English", Localization.language);
            Assert.StartsWith("screen: opening", game.Run("show"));
            Assert.Equal(0, Debug.ErrorCount);
        }
    }
}
