/*
 * Runs each test against a fresh GameHost, drives the prepare screen through text commands and
 * then reads widgets, save data and managers directly to check the outcome. Three helpers sit
 * under the tests: Find picks a live scene object, Text reads a label held in a private field, and
 * WarningShown checks the warning popup and then runs the warning command. Several tests call
 * Restart to show that prefs and save data carry over into a new run. Each test ends by asserting
 * that Debug.ErrorCount is zero.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The prepare screen's lists, map, menu, language, purchases and audio, and the rules they rest on.</summary>
public class ScreenTests
{
    /// <summary>
    /// Returns the first live object of type T that passes match, or the first one found when match
    /// is null; First throws if nothing matches.
    /// </summary>
    static T Find<T>(Func<T, bool> match = null) where T : Object
    {
        return Object.FindObjectsOfType<T>().First(match ?? (o => true));
    }

    /// <summary>
    /// Reads the text of a UILabel stored in the named field of owner, going through
    /// GameHost.Field, which takes field names as strings.
    /// </summary>
    static string Text(GameHost game, object owner, string field)
    {
        return game.Field<UILabel>(owner, field).text;
    }

    /// <summary>
    /// True only when the show output lists a warning and the WarningContent label reads exactly
    /// text.
    /// </summary>
    static bool WarningShown(GameHost game, string text)
    {
        // Because of the short-circuit, the label is only looked up when the show output lists a
        // warning.
        bool shown = game.Run("show").Contains("+ warning") && Find<UILocalizedLabel>(l => l.name == "WarningContent").text == text;
        // Runs whether or not the warning was found, so a later check does not see a warning left
        // over from this one.
        game.Run("warning");
        return shown;
    }

    [Fact]
    public void HeroesAreRecruitedWithGlorySelectedAndUpgradedAtTheCostFormula()
    {
        using (GameHost game = new GameHost())
        {
            SaveDataAsset save = DataManagerEssential.Saves;
            // With no glory yet, recruiting hero 2 fails and the warning appears.
            game.Run("skip", "hero 2");
            Assert.True(WarningShown(game, "Not enough glory."));
            Assert.False(save.HasHero(2));

            // 31 glory is exactly enough: the save test shows hero 2 costs 30, which leaves 1 for
            // the first hit-point upgrade, and glory ends at 0.
            save.AddResource(ResourceCode.Glory, 31);
            game.Run("hero 2", "herostat 2 hp");
            Assert.True(save.HasHero(2));
            Assert.Equal(2, Manager.Battle.SelectedHero);
            // The selected hero is written to PlayerPrefs as well as to the battle manager.
            Assert.Equal(2, PlayerPrefs.GetInt("SelectedHero"));
            Assert.Equal(0, save.Glory);
            Assert.Equal(1, save.m_Heroes[2].GetUpgradeLv(UpgradeType.HeroHitPoint));
            HeroUpgradeBox box = Find<HeroUpgradeBox>(b => b.m_HeroIndex == 2);
            UpgradeButton hp = game.Field<UpgradeButton>(box, "m_HPUpgrade");
            Assert.Equal("176", hp.m_CurrentValueLabel.text);
            // The next hit-point level costs 2; the label carries a colour prefix while the 0
            // glory left is below that cost.
            Assert.Equal("[ff0000]2", hp.m_CostLabel.text);
            Assert.Equal("Ready", Text(game, box, "m_ActiveLabel"));
            // The newly recruited hero reads Ready, and hero 1, no longer selected, reads Resting.
            Assert.Equal("Resting", Text(game, Find<HeroUpgradeBox>(b => b.m_HeroIndex == 1), "m_ActiveLabel"));

            game.Run("herostat 2 str");
            Assert.True(WarningShown(game, "Not enough glory."));
            // The failed strength upgrade leaves the level at 0, so nothing is half-applied.
            Assert.Equal(0, save.m_Heroes[2].GetUpgradeLv(UpgradeType.HeroStrength));

            // Hero 3 waits for map point 5: its box says so, and the badge counts heroes 1 and 2 only.
            save.AddResource(ResourceCode.Glory, 100);
            HeroUpgradeBox locked = Find<HeroUpgradeBox>(b => b.m_HeroIndex == 3);
            Assert.Equal("Clear Iron Keep to unlock", Text(game, locked, "m_LockedLabel"));
            Assert.Equal("2", Text(game, Find<HeroListController>(), "m_BadgeLabel"));
            Assert.Equal(0, Debug.ErrorCount);
        }
    }

    [Fact]
    public void GearsAreBoughtWithIronAndSummonedSoldiersCarryTheirUpgrades()
    {
        using (GameHost game = new GameHost())
        {
            SaveDataAsset save = DataManagerEssential.Saves;
            game.Run("skip", "gear 2");
            Assert.True(WarningShown(game, "Not enough iron."));
            Assert.False(save.HasGear(2));

            // 17 iron pays for gear 2 and two gear 1 upgrades; the third upgrade fails and iron
            // ends at exactly 0.
            save.AddResource(ResourceCode.Iron, 17);
            Assert.Equal("3", Text(game, Find<UnitListController>(), "m_BadgeLabel"));
            game.Run("gear 2", "gearstat 1 hp", "gearstat 1 str", "gearstat 1 hp");
            Assert.True(WarningShown(game, "Not enough iron."));
            Assert.True(save.HasGear(2));
            Assert.Equal(0, save.Iron);
            UnitUpgradeBox box = Find<UnitUpgradeBox>(b => b.m_GearIndex == 1);
            Assert.Equal("44", game.Field<GearUpgradeButton>(box, "m_HPUpgrade").m_CurrentValueLabel.text);

            // The first tutorial's last press summons five Spearmen (gear 1).
            game.Run("march", "wait 1", "press 0 0", "wait 1", "press 4 0", "wait 1", "press 2 0", "wait 1", "press 3 0", "wait 1",
                "press 2 0", "wait 1", "press 2 0", "wait 2");
            // Profile index 11 is the unit that gear 1 summons; the false argument is passed as it
            // stands.
            List<BattleObject> soldiers = ManagerEssential.Entity.GetBattleObjectsByOwner(BattleOwner.Player, false)
                .Where(o => o.m_ProfileIndex == 11).ToList();
            Assert.Equal(5, soldiers.Count);
            // 44 hit points match the box's shown value after one hit-point level, and 4.4
            // strength reflects the one strength level bought.
            Assert.All(soldiers, o => Assert.Equal(44f, o.m_MaxHitPoint, 3));
            Assert.All(soldiers, o => Assert.Equal(4.4f, o.m_Strength, 3));
            Assert.Equal(0, Debug.ErrorCount);
        }
    }

    [Fact]
    public void MapShowsPointsByStageStatusAndThePointTappedAndTheRecord()
    {
        using (GameHost first = new GameHost())
        {
            first.Run("skip");
            // A fresh save shows only map points 1 and 2.
            Assert.Equal(new[] { 1, 2 }, Object.FindObjectsOfType<MapPoint>().Select(p => p.Index).OrderBy(i => i));
            // These save changes are made before Restart, so the new run starts with stage 2
            // cleared and the record set.
            DataManagerEssential.Saves.m_StagesClears[2] = true;
            DataManagerEssential.Saves.RecordDistance = 1234;
            using (GameHost game = first.Restart())
            {
                game.Run("skip", "map 3");
                Assert.Equal(new[] { 1, 2, 3 }, Object.FindObjectsOfType<MapPoint>().Select(p => p.Index).OrderBy(i => i));
                // Tapping a point that is not shown is refused with a message instead of selecting
                // it.
                Assert.Contains("map point 4 is not on the map", game.Run("map 4"));
                // The uncleared point 3 is drawn black while the cleared point 2 is white.
                Assert.Equal(Color.black, game.Field<UISprite>(Find<MapPoint>(p => p.Index == 3), "m_PointSprite").color);
                Assert.Equal(Color.white, game.Field<UISprite>(Find<MapPoint>(p => p.Index == 2), "m_PointSprite").color);
                MapController map = Find<MapController>();
                Assert.Equal("Misty Marsh", Text(game, map, "m_NameLabel"));
                Assert.Equal("A witch hides in the fog.", Text(game, map, "m_DescLabel"));
                Assert.Equal("300m", Text(game, map, "m_DistanceLabel"));
                Assert.Equal("15", Text(game, map, "m_RewardLabel"));
                Assert.True(game.Field<GameObject>(map, "m_RewardWidget").activeSelf);
                // The record is printed with a thousands separator: 1234 becomes 1,234m.
                Assert.Equal("1,234m", Text(game, map, "m_DistanceRecordLabel"));
                // The tapped point is kept in a static field on MapController.
                Assert.Equal(3, MapController.m_SelectedMapPoint);
                Assert.Equal(0, Debug.ErrorCount);
            }
        }
    }

    [Fact]
    public void MenuOpensTabsKeepsVolumesAndReachesSignInShareAndLinks()
    {
        using (GameHost game = new GameHost())
        {
            int disconnected = 0;
            // Subscribed before any command runs, so every disconnect raised by the menu is
            // counted.
            UM_GameServiceManager.OnPlayerDisconnected += () => disconnected++;
            game.Run("skip", "menu", "tab 2");
            MenuUIController menu = Find<MenuUIController>();
            List<GameObject> tabs = game.Field<List<GameObject>>(menu, "m_Contents");
            // Tab 2 makes only the third of the four content panels active.
            Assert.Equal(new[] { false, false, true, false }, tabs.Select(t => t.activeSelf));
            Assert.True(menu.m_ShareWidget.activeSelf);
            // Outside a battle the in-battle widget stays hidden while the share widget shows.
            Assert.False(menu.m_InBattleWidget.activeSelf);
            MobileAppLinks links = Find<MobileAppLinks>();
            Assert.Equal(Vector3.right * 220, game.Field<GameObject>(links, "m_GooglePlay").transform.localPosition);
            StringWriter log = new StringWriter();
            TextWriter console = Console.Out;
            // The share and link commands write their results to the console, so it is captured
            // here and restored in finally even if a command throws.
            Console.SetOut(log);
            try
            {
                game.Run("share facebook", "share twitter", "link");
            }
            finally
            {
                Console.SetOut(console);
            }
            // The captured text should hold one line per share target and one OpenURL line per
            // store link.
            string text = log.ToString();
            Assert.Contains("(Facebook): http://onelink.to/gc6cjy", text);
            Assert.Contains("(Twitter): My army is marching on the Royal Capital.", text);
            Assert.Contains("OpenURL: http://store.steampowered.com/app/355980", text);
            Assert.Contains("OpenURL: https://itunes.apple.com/app/id100000001", text);
            Assert.Contains("OpenURL: https://play.google.com/store/apps/details?id=com.example.othergame", text);

            game.Run("close", "tab 1", "leaderboard", "achievements", "close", "tab 0", "bgm 0.25", "sfx 0.5", "menu");
            Assert.False(tabs[2].activeSelf);
            // The disconnect event fires twice over the close, tab, leaderboard and achievements
            // commands.
            Assert.Equal(2, disconnected);
            // The final menu command closes the menu again, so the first line of show no longer
            // names it.
            Assert.DoesNotContain("menu", game.Run("show").Split('\n')[0]);
            Assert.Equal(0.25f, ManagerEssential.Audio.m_BGMSource.volume);
            Assert.Equal(0, Debug.ErrorCount);
            using (GameHost again = game.Restart())
            {
                again.Run("skip", "menu", "tab 0");
                // Both volumes set before the restart come back in the new run, on the manager,
                // the audio source and the slider alike.
                Assert.Equal(0.25f, ManagerEssential.Audio.BGMVolume);
                Assert.Equal(0.5f, ManagerEssential.Audio.m_AudioSource.volume);
                Assert.Equal(0.5f, again.Field<UISlider>(Find<MenuUIController>(), "m_SFXVolumeBar").value);
                Assert.Equal(0, Debug.ErrorCount);
            }
        }
    }

    [Fact]
    public void LanguagePopupRelocalizesEveryLabelAndIsKeptForTheNextStart()
    {
        using (GameHost game = new GameHost())
        {
            game.Run("skip", "language Korean");
            // Choosing Korean sets country code 1 and stores it in PlayerPrefs under LanguageCode.
            Assert.Equal(1, ManagerEssential.CountryCode);
            Assert.Equal(1, PlayerPrefs.GetInt("LanguageCode"));
            // Only labels with a localisation key are checked; labels without one keep whatever
            // text they had.
            UILocalizedLabel[] labels = Object.FindObjectsOfType<UILocalizedLabel>().Where(l => !string.IsNullOrEmpty(l.m_Localize.key)).ToArray();
            Assert.True(labels.Length > 10);
            // Column 1 of each dictionary entry is the Korean text, matching the stored country
            // code.
            Assert.All(labels, l => Assert.Equal(Localization.dictionary[l.m_Localize.key][1], l.text));
            Assert.Equal("대장", Text(game, Find<HeroUpgradeBox>(b => b.m_HeroIndex == 1), "m_SoldierNameLabel"));
            Assert.Equal(0, Debug.ErrorCount);
            using (GameHost again = game.Restart())
            {
                again.Run("skip");
                Assert.Equal("Korean", Localization.language);
                // After the restart the popup list shows the saved language as well as the
                // Localization state.
                Assert.Equal("Korean", again.Field<UIPopupList>(Manager.Battle, "m_LanguagePopupList").value);
                Assert.Equal("산적 소굴", Text(again, Find<MapPoint>(p => p.Index == 2), "m_NameLabel"));
                Assert.Equal("출전 중", Text(again, Find<HeroUpgradeBox>(b => b.m_HeroIndex == 1), "m_ActiveLabel"));
                Assert.Equal(0, Debug.ErrorCount);
            }
        }
    }

    [Fact]
    public void PurchasesAnswerUnpaidCloseTheMaskGrantNothingAndAdsStayUnlessDoublerIsOwned()
    {
        using (GameHost game = new GameHost())
        {
            game.Run("skip", "menu", "tab 3");
            IAPController iap = Find<IAPController>();
            Assert.Equal("Your income is always doubled.", iap.m_IAPDoublerLabel.text);
            // While the doubler is not owned, the cost label is empty; it changes only once the
            // doubler is owned.
            Assert.Equal("", iap.m_IAPCostLabel.text);
            Assert.Equal("1000", iap.m_GloryLabel.text);
            Assert.Equal("2500", iap.m_IngotLabel.text);
            Assert.True(iap.m_StarterPackAmounts.activeSelf);
            int purchases = 0;
            // A success adds 100 and a failure adds 1, so the total shows how many finished flows
            // succeeded.
            UM_InAppPurchaseManager.OnPurchaseFlowFinishedAction += r => purchases += r.isSuccess ? 100 : 1;
            game.Run("buy doubler", "buy starter", "wait 0.5");
            // 2 means both purchases finished and both failed.
            Assert.Equal(2, purchases);
            // After the half-second wait the connecting mask is closed again, even though both
            // purchases failed.
            Assert.False(iap.m_ServerConnectMask.activeSelf);
            Assert.False(ManagerEssential.IsAdRemoved);
            Assert.Equal(0, DataManagerEssential.Saves.Glory);
            Assert.Equal(0, DataManagerEssential.Saves.Iron);
            // A failed starter pack grants no glory, no iron and is not marked as applied.
            Assert.Equal(0, DataManagerEssential.Saves.m_StarterPackApplied);
            Manager manager = Find<Manager>();
            int banner = game.Field<int>(manager, "m_BannerIndex");
            Assert.True(UM_AdManager.IsBannerOnScreen(banner));
            // With ads kept, the advertise area's top anchor is 180 to leave room for the banner.
            Assert.Equal(180, game.Field<UIWidget>(Manager.Battle, "m_AdvertiseArea").topAnchor.absolute);
            Assert.Equal(0, Debug.ErrorCount);

            // Owned only by this test's hand: the battle scene loads again with no new banner and no ad space.
            HashSet<string> owned = (HashSet<string>)typeof(UM_InAppPurchaseManager)
                .GetField("s_Owned", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
            owned.Add("Doubler");
            // Reloading the battle scene makes the manager read ownership again.
            Application.LoadLevel(1);
            game.Run("wait 0.1", "skip", "menu", "tab 3");
            // The banner index is unchanged, so no new banner was requested once the doubler is
            // owned.
            Assert.Equal(banner, game.Field<int>(manager, "m_BannerIndex"));
            Assert.Equal(60, game.Field<UIWidget>(Manager.Battle, "m_AdvertiseArea").topAnchor.absolute);
            Assert.Equal("Thank you for your support!", Find<IAPController>().m_IAPCostLabel.text);
            Assert.Equal(0, Debug.ErrorCount);
        }
    }

    [Fact]
    public void AudioPlaysTheBgmOfEachStateCapsEffectsPerFrameAndMutesAtZero()
    {
        using (GameHost game = new GameHost())
        {
            AudioManager audio = ManagerEssential.Audio;
            // No background music plays before the skip command.
            Assert.False(audio.m_BGMSource.isPlaying);
            game.Run("skip");
            Assert.Equal("Town", audio.m_BGMSource.clip.name);
            Assert.True(audio.m_BGMSource.isPlaying);
            game.Run("march", "wait 1");
            Assert.Equal("Run", audio.m_BGMSource.clip.name);
            game.Run("press 0 0");
            // The first tutorial press plays exactly one effect.
            Assert.Equal(1, audio.m_AudioSource.oneShotCount);

            for (int i = 0; i < 7; i++)
                audio.PlayOneShot("Iron@Collect");
            audio.PlayOneShot("House@Collect");
            // Of the eight calls made in one frame only six are counted, taking the count from 1
            // to 7.
            Assert.Equal(7, audio.m_AudioSource.oneShotCount);
            // Advancing one frame resets the cap, so the next effect is counted again.
            Engine.Frame(Program.FRAME);
            audio.PlayOneShot("Iron@Collect");
            Assert.Equal(8, audio.m_AudioSource.oneShotCount);
            // A looping clip is started here to check that a one-shot effect does not stop it.
            audio.PlayLoop("House@Collect");
            audio.PlayOneShot("Iron@Collect");                // an effect over a loop keeps it looping
            Assert.True(audio.m_AudioSource.loop && audio.m_AudioSource.isPlaying);

            game.Run("menu", "tab 0", "sfx 0", "close", "menu");
            audio.PlayOneShot("Iron@Collect");
            // At effect volume 0 the call is still counted, so the shown code mutes by volume
            // rather than by skipping the call.
            Assert.Equal(9, audio.m_AudioSource.oneShotCount);
            Assert.Equal(0, Debug.ErrorCount);
        }
    }

    [Fact]
    public void FormulaCostsAndStatsFollowTheSavedLevelsAndUnknownIndicesGiveNothing()
    {
        using (GameHost game = new GameHost())
        {
            SaveDataAsset save = DataManagerEssential.Saves;
            // The saved levels are set directly, so the formulas below read them without any
            // purchase.
            save.m_Heroes[1].m_UpgradeStates[(int)UpgradeType.HeroHitPoint] = 6;
            save.m_Heroes[1].m_UpgradeStates[(int)UpgradeType.HeroStrength] = 2;
            save.m_Heroes[1].m_UpgradeStates[(int)UpgradeType.HeroConstitution] = 4;
            save.m_Gears[2].m_UpgradeStates[(int)UpgradeType.GearHitPoint] = 3;
            save.m_Gears[2].m_UpgradeStates[(int)UpgradeType.GearStrength] = 5;
            // Costs follow the stored levels: hero 1 hit point at level 6 costs 9, strength at
            // level 2 costs 3, and gear 2 strength at level 5 costs 7.
            Assert.Equal(9, GameFormula.GetUpgradeCost(1, UpgradeType.HeroHitPoint));
            Assert.Equal(3, GameFormula.GetUpgradeCost(1, UpgradeType.HeroStrength));
            Assert.Equal(4, GameFormula.GetUpgradeCost(2, UpgradeType.Weapon));
            Assert.Equal(7, GameFormula.GetUpgradeCost(2, UpgradeType.GearStrength));
            // An unknown index costs int.MaxValue, so no amount of resources can ever cover it.
            Assert.Equal(int.MaxValue, GameFormula.GetUpgradeCost(9, UpgradeType.HeroConstitution));
            Assert.Equal(int.MaxValue, GameFormula.GetUpgradeCost(9, UpgradeType.Armor));

            // Hero 1 is unit 1 (200 + 20/lv hp, 8 + 0.8/lv str, 10 + 2.5/lv con); gear 2 is unit 12 (30 + 3, 4 + 0.4).
            Assert.Equal(320f, GameFormula.HeroMaxHitPoint());
            Assert.Equal(340f, GameFormula.HeroMaxHitPoint(1, 1));
            Assert.Equal(9.6f, GameFormula.HeroStrength(0, 1), 4);
            Assert.Equal(20f, GameFormula.HeroConstitution(0, 1));
            Assert.Equal(2f, GameFormula.GetRegenValue(GameFormula.HeroConstitution(0, 1)), 4);
            // Gear 2: 30 + 3 × 3 = 39, 42 with one extra level, and 4 + 0.4 × 5 = 6.
            Assert.Equal(39f, GameFormula.GearMaxHitPoint(2));
            Assert.Equal(42f, GameFormula.GearMaxHitPoint(2, 1));
            Assert.Equal(6f, GameFormula.GearStrength(2), 4);
            // Any unknown index gives -1 in place of a stat.
            Assert.Equal(-1f, GameFormula.HeroMaxHitPoint(0, 9));
            Assert.Equal(-1f, GameFormula.HeroStrength(0, 9));
            Assert.Equal(-1f, GameFormula.HeroConstitution(0, 9));
            Assert.Equal(-1f, GameFormula.GearMaxHitPoint(9));
            Assert.Equal(-1f, GameFormula.GearStrength(9));
            Assert.Equal(0, Debug.ErrorCount);
        }
    }

    [Fact]
    public void SaveBuysAndUpgradesOnlyWhatTheResourcesCoverAndSpendsFloored()
    {
        using (GameHost game = new GameHost())
        {
            SaveDataAsset save = DataManagerEssential.Saves;
            // Hero 2 can neither be checked nor bought with no glory.
            Assert.False(save.CanBuyHero(2));
            Assert.False(save.BuyHero(2));
            Assert.False(save.CanBuyHero(9));
            save.AddResource(ResourceCode.Glory, 30);
            // An unknown hero is refused even when glory would cover a purchase.
            Assert.False(save.BuyHero(9));
            Assert.False(save.HasHero(9));
            Assert.True(save.BuyHero(2));
            Assert.True(save.HasHero(2));
            Assert.Equal(0, save.Glory);
            save.AddResource(ResourceCode.Glory, 3);
            Assert.False(save.CanUpgradeHero(8, UpgradeType.HeroHitPoint));
            Assert.False(save.DoUpgradeHero(8, UpgradeType.HeroHitPoint));
            // With 3 glory, two constitution levels cost 1 and then 2, which leaves nothing for a
            // third.
            Assert.True(save.DoUpgradeHero(2, UpgradeType.HeroConstitution));
            Assert.True(save.DoUpgradeHero(2, UpgradeType.HeroConstitution));
            Assert.False(save.CanUpgradeHero(2, UpgradeType.HeroConstitution));
            Assert.False(save.DoUpgradeHero(2, UpgradeType.HeroConstitution));
            Assert.Equal(2, save.GetHeroUpgradeState(2)[(int)UpgradeType.HeroConstitution]);
            Assert.Equal(0, save.Glory);

            Assert.False(save.BuyGear(3));
            // The fractional 40.9 iron covers gear 3, and Iron then reads 0.
            save.AddResource(ResourceCode.Iron, 40.9f);
            Assert.True(save.BuyGear(3));
            Assert.Equal(0, save.Iron);
            save.AddResource(ResourceCode.Iron, 1);
            Assert.False(save.CanUpgradeGear(8, UpgradeType.GearHitPoint));
            Assert.False(save.DoUpgradeGear(8, UpgradeType.GearHitPoint));
            Assert.True(save.DoUpgradeGear(3, UpgradeType.GearStrength));
            Assert.False(save.DoUpgradeGear(3, UpgradeType.GearHitPoint));
            // One GearStrength upgrade shows up under the Armor slot, so the two types read the
            // same entry.
            Assert.Equal(1, save.GetGearUpgradeState(3)[(int)UpgradeType.Armor]);
            // An unknown gear gives an empty state in place of null.
            Assert.Empty(save.GetGearUpgradeState(8));
            // Gear 1 is owned from the start, and gear 3 was bought above.
            Assert.Equal(new[] { 1, 3 }, save.GetGearIndices());

            // Spending is not refused when the balance is short: 2.9 glory from 0 reads back as
            // -2.
            save.SpendResource(ResourceCode.Glory, 2.9f);
            // With the iron entry removed, spending 5 treats the missing balance as 0 and gives
            // -5.
            save.m_ResourcesStorage.Remove((int)ResourceCode.Iron);
            save.SpendResource(ResourceCode.Iron, 5);
            Assert.Equal(-2, save.Glory);
            Assert.Equal(-5, save.Iron);
            Assert.Equal(0, Debug.ErrorCount);
        }
    }

    [Fact]
    public void ProfileStringsFallBackToEnglishAndDuplicateIndicesKeepTheFirst()
    {
        using (GameHost game = new GameHost())
        {
            ProfileDataAssetEssential profiles = DataManagerEssential.Profiles;
            // Removing Korean entry 401 makes the lookup fall back to the English text.
            profiles.m_LocalizedStringDictionary[(int)CountryCode.Korean].Remove(401);
            ManagerEssential.CountryCode = (int)CountryCode.Korean;
            Assert.Equal("Hometown", profiles.GetString(401));
            Assert.Equal("산적 소굴", profiles.GetString(402));
            // An unknown index gives a placeholder string made from the index instead of failing.
            Assert.Equal("Unknown_String9999", profiles.GetString(9999));

            // A new asset with two string profiles sharing index 9001 checks how Init treats
            // duplicates.
            ProfileDataAssetEssential asset = ScriptableObject.CreateInstance<ProfileDataAssetEssential>();
            asset.m_SampleProfiles = new List<Profile>();
            asset.m_StringProfiles = new List<StringProfile>
            {
                new StringProfile { m_Index = 9001, m_English = "first", m_Korean = "k1", m_Japanese = "j1" },
                new StringProfile { m_Index = 9001, m_English = "second", m_Korean = "k2", m_Japanese = "j2" },
            };
            asset.Init();
            // Only the first profile for 9001 is kept, in both the English and Korean tables.
            Assert.Single(asset.m_StringProfileDicts);
            Assert.Equal("first", asset.m_StringProfileDicts[9001].m_English);
            Assert.Equal("k1", asset.m_LocalizedStringDictionary[1][9001]);
            // Init also registers the text with Localization under a key that pads the index to
            // six digits, so 9001 becomes 009001.
            Assert.Equal("first", Localization.dictionary["Moonshine_009001"][0]);
            Assert.Equal("Moonshine_009001", asset.m_KeyDicts[9001]);
            Assert.Equal(0, Debug.ErrorCount);
        }
    }
}
