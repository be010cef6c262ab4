/*
 * Starts the game through GameHost and, once startup is done, checks the loaded level, the profile
 * data, the save data, the language and the first screen. The `using` block disposes the host
 * after the checks.
 */
using System.Linq;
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
            ProfileDataAsset profiles = DataManagerEssential.Profiles;
            Assert.NotNull(profiles.Hero(1));
            Assert.NotNull(profiles.Gear(1));
            foreach (int unit in new[] { 101, 102, 103, 104, 105, 106 }.Concat(GameConstants.BOSS_INDICES))
                Assert.NotNull(profiles.Unit(unit));
            // Each of map points 1 to 13 must name a boss index that resolves to a unit profile.
            for (int point = 1; point <= 13; point++)
                Assert.NotNull(profiles.Unit(profiles.m_MapProfileDicts[point].m_BossIndex));
            foreach (int text in new[] { 13, 50, 63, 64, 67, 68, 69, 70 })
                Assert.DoesNotContain("Unknown", profiles.GetString(text));
            // The text with id 67 must match exactly, beyond simply being known.
            Assert.Equal("Tutorial", profiles.GetString(67));
            Assert.True(DataManagerEssential.Saves.HasHero(1));
            Assert.Equal("English", Localization.language);
            Assert.StartsWith("screen: opening", game.Run("show"));
            // Every step of the startup counts, since any error logged during it fails the test.
            Assert.Equal(0, Debug.ErrorCount);
        }
    }
}
