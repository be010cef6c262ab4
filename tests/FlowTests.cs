/*
 * Drives the game through its player command interpreter, each test on a save folder of its own,
 * and checks screens, labels, saves and PlayerPrefs after each step; the last tests call the
 * game's classes directly to pin down tutorial indices, stage status and doubled gains. Commands
 * such as skip, march, wait, tap and press go through GameHost.Run, and private fields are read by
 * name through Field. A Restart boots again on the same folder, so whatever a test expects to
 * survive it must have been written to disk or PlayerPrefs. Most tests end by asserting
 * Debug.ErrorCount is zero, so any logged error fails them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Opening, prepare, march, tutorials, result, retreat, last result, save and warning popup through the start's scenes, then the rules they rest on.</summary>
public class FlowTests
{
    static readonly string[] TUTORIAL_PRESSES = { "press 0 0", "press 4 0", "press 2 0", "press 3 0", "press 2 0", "press 2 0" };

    /// <summary>A player who has played the first tutorial: the mode popup shows and a march starts without it.</summary>
    static GameHost Returning()
    {
        // GameHost's constructor reloads PlayerPrefs while it resets statics, so the flag file is
        // written before it runs for the boot to see TutorialPlayed as 1.
        string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        File.WriteAllText(Path.Combine(dir, "PlayerPrefs.json"), "{\"TutorialPlayed\": 1}");
        return new GameHost(dir);
    }

    static string Screen(GameHost game)
    {
        // The first line that show prints names the screen, e.g. "screen: prepare + warning";
        // anything after it is dropped.
        return game.Run("show").Split('\n')[0];
    }

    static string Text(GameHost game, object owner, string field)
    {
        return game.Field<UILabel>(owner, field).text;
    }

    [Fact]
    public void OpeningTypesEachLineTapsAdvanceAndTheTapPastTheLastLinePrepares()
    {
        using (GameHost game = new GameHost())
        {
            UILabel label = game.Field<UILabel>(UnityEngine.Object.FindObjectOfType<OpeningController>(), "m_OpeningTextLabel");
            // Each opening line must type out gradually: 0.2 s in, the label holds a strict prefix
            // longer than one character, one tap completes the line, and the tap after that starts
            // the next line.
            foreach (string key in new[] { "TEXT_OPENING_1", "TEXT_OPENING_2", "TEXT_OPENING_3", "TEXT_OPENING_4" })
            {
                string line = Localization.Get(key);
                game.Run(key == "TEXT_OPENING_1" ? "wait 0" : "tap", "wait 0.2");   // the first line types with no tap
                Assert.True(label.text.Length > 1 && label.text.Length < line.Length && line.StartsWith(label.text), label.text);
                game.Run("tap", "wait 0.1");
                Assert.Equal(line, label.text);
            }
            // After the fourth line, a tap and a full second still leave the opening on screen;
            // only one more tap moves on to prepare.
            game.Run("tap", "wait 1");
            Assert.Equal("screen: opening", Screen(game));
            game.Run("tap");
            Assert.Equal("screen: prepare", Screen(game));
            Assert.Equal(0, Debug.ErrorCount);
        }
    }

    [Fact]
    public void PrepareShowsSavedResourcesAndTheModePopupThatRelocalizes()
    {
        using (GameHost game = new GameHost())
        {
            // On a first run, with no TutorialPlayed, the mode popup stays hidden and the mode
            // command reports that instead of choosing a mode.
            game.Run("skip");
            Assert.False(game.Field<UIPopupList>(Manager.Battle, "m_ModePopupList").gameObject.activeSelf);
            Assert.Equal("the mode popup is not on screen\n", game.Run("mode Story"));
            // Resources and the tutorial flag are set and then a Restart follows, so the labels
            // prove they were saved and loaded; glory is shown on the label named Wheat.
            DataManagerEssential.Saves.AddResource(ResourceCode.Iron, 120);
            DataManagerEssential.Saves.AddResource(ResourceCode.Glory, 45);
            PlayerPrefs.SetInt("TutorialPlayed", 1);
            GameHost again = game.Restart();
            string labels = again.Run("skip", "labels");
            Assert.Contains("m_CurrentIronLabel: 120\n", labels);
            Assert.Contains("m_CurrentWheatLabel: 45\n", labels);
            UIPopupList mode = again.Field<UIPopupList>(Manager.Battle, "m_ModePopupList");
            Assert.True(mode.gameObject.activeInHierarchy);
            // With no stage cleared only Tutorial and Story are offered and Story is preselected;
            // an unknown name makes the command list the choices.
            Assert.Equal(new[] { "Tutorial", "Story" }, mode.items);
            Assert.Equal("Story", mode.value);
            Assert.Equal("mode choices: Tutorial, Story\n", again.Run("mode Nonsense"));
            Assert.Equal(0, Debug.ErrorCount);

            // Marking stage 13 cleared and restarting adds Infinite and preselects it; switching
            // language then rewrites both the item list and the current value.
            DataManagerEssential.Saves.m_StagesClears[13] = true;
            GameHost third = again.Restart();
            third.Run("skip");
            mode = third.Field<UIPopupList>(Manager.Battle, "m_ModePopupList");
            Assert.Equal(new[] { "Tutorial", "Story", "Infinite" }, mode.items);
            Assert.Equal("Infinite", mode.value);
            third.Run("language Korean");
            Assert.Equal(new[] { "튜토리얼", "스토리", "무한" }, mode.items);
            Assert.Equal("무한", mode.value);
            Assert.Equal(0, Debug.ErrorCount);
        }
    }

    [Fact]
    public void MarchSpawnsTheSelectedHeroResetsBuffsFillsTheBoardAndPlaysRun()
    {
        using (GameHost game = Returning())
        {
            // A first march gets a melee grade and 30 glory, is retreated from and accepted, and
            // hero 2 is picked back on the prepare screen, where the Town music plays.
            game.Run("skip", "march", "wait 1");
            Manager.Battle.GetGlobalBuff(GlobalBuffType.Melee).AddGrade();
            DataManagerEssential.Saves.AddResource(ResourceCode.Glory, 30);
            game.Run("menu", "retreat", "accept", "hero 2");
            Assert.Equal("Town", ManagerEssential.Audio.m_BGMSource.clip.name);
            // The second march must use hero 2's unit profile, start with the melee multiplier
            // back at 1 despite the earlier grade, have no empty slot and play the Run music.
            game.Run("march", "wait 2");
            Assert.Equal(DataManagerEssential.Profiles.Hero(2).m_UnitIndex, Manager.Battle.m_MyHero.m_ProfileIndex);
            Assert.True(Manager.Battle.m_MyHero.IsValidTarget);
            Assert.Equal(1f, Manager.Battle.GetGlobalBuff(GlobalBuffType.Melee).GetMultiplier());
            foreach (PuzzleSlot slot in Manager.Puzzle.m_PuzzleBoard.m_PuzzleSlots)
                Assert.False(slot.IsEmpty);
            Assert.Equal("Run", ManagerEssential.Audio.m_BGMSource.clip.name);
            Assert.True(ManagerEssential.Audio.m_BGMSource.isPlaying);
            Assert.Equal(0, Debug.ErrorCount);
        }
    }

    [Fact]
    public void FirstTutorialAdvancesOnEachPressAndEndsThenTheGraveTutorialRuns()
    {
        using (GameHost game = new GameHost())
        {
            game.Run("skip", "march", "wait 1");
            TutorialController tutorial = Manager.Battle.m_TutorialController;
            // Before each press the command label must show TEXT_TUTORIAL_TITLE_ plus the step, so
            // the first tutorial's steps are numbered 0 to 5 without gaps.
            for (int step = 0; step < TUTORIAL_PRESSES.Length; step++)
            {
                Assert.True(Manager.Battle.IsInTutorial);
                Assert.Equal(step, tutorial.Index);
                Assert.Equal(Localization.Get("TEXT_TUTORIAL_TITLE_" + step), tutorial.m_CommandLabel.text);
                game.Run(TUTORIAL_PRESSES[step], "wait 1");
            }
            // The sixth press ends the tutorial, hides its object and saves TutorialPlayed as 1.
            Assert.False(Manager.Battle.IsInTutorial);
            Assert.False(tutorial.gameObject.activeSelf);
            Assert.Equal(1, PlayerPrefs.GetInt("TutorialPlayed", 0));

            // Nothing connects: a grave appears and the grave tutorial starts.
            PuzzleSlot[,] slots = Manager.Puzzle.m_PuzzleBoard.m_PuzzleSlots;
            foreach (PuzzleSlot slot in slots)
            {
                // (x + y) % 2 colours the farmers as a checkerboard, e.g. (0,0) red, (1,0) blue,
                // (0,1) blue, so no two side-by-side slots share a colour and no press can join
                // anything.
                slot.m_ReservedBlock.Type = BlockType.Farmer;
                slot.m_ReservedBlock.Color = (slot.x + slot.y) % 2 == 0 ? BlockColor.Red : BlockColor.Blue;
            }
            game.Run("wait 2");
            // The grave tutorial is numbered from 100; while it shows, CanBattleProgress is false,
            // and two presses end it, save GraveTutorialInformed and let the battle go on.
            Assert.Equal(100, tutorial.Index);
            Assert.Equal(Localization.Get("TEXT_TUTORIAL_TITLE_100"), tutorial.m_CommandLabel.text);
            Assert.False(Manager.Battle.CanBattleProgress);
            game.Run("press 2 0", "wait 1");
            Assert.Equal(101, tutorial.Index);
            game.Run("press 2 0", "wait 1");
            Assert.False(tutorial.gameObject.activeSelf);
            Assert.Equal(1, PlayerPrefs.GetInt("GraveTutorialInformed", 0));
            Assert.True(Manager.Battle.CanBattleProgress);
            Assert.Equal(0, Debug.ErrorCount);
        }
    }

    [Fact]
    public void ResultCountsUpCannotDoubleWithoutAVideoAndAcceptAddsTheGains()
    {
        using (GameHost game = Returning())
        {
            game.Run("skip", "march", "wait 3");
            // Fractional gains show the panel's flooring: 37.6 iron and 12.3 glory must end on
            // screen as 37 and 12.
            Manager.Battle.Iron = 37.6f;
            Manager.Battle.Glory = 12.3f;
            game.Run("menu", "retreat");
            // The run meter is cut to whole metres, the number the distance label must settle on.
            int meter = (int)Manager.Battle.RunMeter;
            Assert.True(meter >= 3);
            ResultPanelController result = game.Field<ResultPanelController>(Manager.Battle, "m_ResultController");
            List<string> distances = new List<string>(), irons = new List<string>(), glories = new List<string>();
            // 90 single frames are stepped so each intermediate label value is recorded; the
            // count-up must pass through 2m, 20 and 6 on its way and stop at the exact values.
            for (int i = 0; i < 90; i++)
            {
                Engine.Frame(Program.FRAME);
                distances.Add(Text(game, result, "m_Distances"));
                irons.Add(Text(game, result, "m_InitialIronLabel"));
                glories.Add(Text(game, result, "m_InitialWheatLabel"));
            }
            Assert.Contains("2m", distances);
            Assert.Equal(meter + "m", distances.Last());
            Assert.Contains("20", irons);
            Assert.Equal("37", irons.Last());
            Assert.Contains("6", glories);
            Assert.Equal("12", glories.Last());

            // With no video available, double changes nothing: the result stays undoubled, the
            // iron label keeps 37, both texts switch to their unable versions and the button's
            // collider is turned off.
            game.Run("double", "wait 1");
            Assert.False(DataManagerEssential.Saves.m_BattleResult.m_Doubled);
            Assert.Equal("37", Text(game, result, "m_InitialIronLabel"));
            Assert.Equal(Localization.Get("TEXT_BUTTON_MAKEDOUBLE_UNABLE"), result.m_MakeDoubleButtonLabel.text);
            Assert.Equal(Localization.Get("TEXT_FULLLENGTH_WATCH_AD_UNABLED"), result.m_WatchVideoLabel.text);
            Assert.False(result.m_MakeDoubleButton.GetComponent<BoxCollider>().enabled);

            // Accept returns to prepare, adds the floored gains to the save and stores the run's
            // whole metres as the record distance.
            game.Run("accept");
            Assert.Equal("screen: prepare", Screen(game));
            Assert.Equal(37, DataManagerEssential.Saves.Iron);
            Assert.Equal(12, DataManagerEssential.Saves.Glory);
            Assert.Equal(meter, DataManagerEssential.Saves.RecordDistance);
            Assert.Equal(0, Debug.ErrorCount);
        }
    }

    [Fact]
    public void RetreatFromTheMenuEndsTheTutorialMarchAndShowsTheResult()
    {
        using (GameHost game = new GameHost())
        {
            game.Run("skip", "march", "wait 1", "menu");
            Assert.Equal("screen: battle (tutorial) + menu", Screen(game));
            game.Run("retreat");
            Assert.Equal("screen: result", Screen(game));
            Assert.False(Manager.Battle.IsInTutorial);
            Assert.False(Manager.Battle.m_TutorialController.gameObject.activeSelf);
            Assert.False(Manager.Battle.CanPuzzleProgress);
            Assert.Equal(0, Debug.ErrorCount);
        }
    }

    [Fact]
    public void AResultLeftByQuittingMidMarchIsShownAndAddedAtTheNextStart()
    {
        using (GameHost game = Returning())
        {
            // Restarting mid-march, without any retreat, must add the march's 20 iron and 8 glory
            // to the save during boot and show them in a LastBattleResultController.
            game.Run("skip", "march", "wait 2");
            Manager.Battle.Iron = 20f;
            Manager.Battle.Glory = 8f;
            GameHost again = game.Restart();
            LastBattleResultController last = UnityEngine.Object.FindObjectOfType<LastBattleResultController>();
            Assert.NotNull(last);
            Assert.Equal(20, DataManagerEssential.Saves.Iron);
            Assert.Equal(8, DataManagerEssential.Saves.Glory);
            // Three seconds in, its labels show the added values; lastresult followed by skip
            // closes it.
            again.Run("wait 3");
            Assert.Equal("8", Text(again, last, "m_GloryValueLabel"));
            Assert.Equal("20", Text(again, last, "m_IronValueLabel"));
            again.Run("lastresult", "skip");
            Assert.False(last.gameObject.activeSelf);
            Assert.Equal(0, Debug.ErrorCount);

            // A further restart must neither show it again nor add the gains a second time.
            again.Restart();
            Assert.Null(UnityEngine.Object.FindObjectOfType<LastBattleResultController>());
            Assert.Equal(20, DataManagerEssential.Saves.Iron);
        }
    }

    [Fact]
    public void PauseSavesProgressTheNextStartRestoresItAndACorruptSaveStartsFresh()
    {
        using (GameHost game = new GameHost())
        {
            SaveDataAsset saves = DataManagerEssential.Saves;
            saves.AddResource(ResourceCode.Glory, 200);
            saves.AddResource(ResourceCode.Iron, 200);
            // The 200 glory and iron added first pay for hero 2, gear 2 and one upgrade on each;
            // stage, record and starter pack are then set on the save directly.
            game.Run("skip", "hero 2", "herostat 2 hp", "gear 2", "gearstat 2 str");
            saves.StageClear(5);
            saves.RecordDistance = 420;
            saves.m_StarterPackApplied = 7;
            game.Run("march", "wait 1");
            Manager.Battle.Iron = 9f;
            // Totals are read before the pause so the boot after it can be compared: iron must
            // come back as this total plus the 9 gained in the march, glory unchanged.
            int iron = saves.Iron, glory = saves.Glory;
            game.Run("pause");

            new GameHost(game.DataPath); // the process ends after the pause, without quitting
            saves = DataManagerEssential.Saves;
            Assert.True(saves.HasHero(2));
            Assert.True(saves.HasGear(2));
            Assert.Equal(1, saves.m_Heroes[2].GetUpgradeLv(UpgradeType.HeroHitPoint));
            Assert.Equal(1, saves.m_Gears[2].GetUpgradeLv(UpgradeType.GearStrength));
            Assert.Equal(iron + 9, saves.Iron);
            Assert.Equal(glory, saves.Glory);
            Assert.True(saves.IsStageCleared(5));
            // Only stage 5 was cleared, so stage 6 must still read as uncleared after the reload.
            Assert.False(saves.IsStageCleared(6));
            Assert.Equal(420, saves.RecordDistance);
            Assert.Equal(7, saves.m_StarterPackApplied);
            // The march cut short by the pause leaves a result for the next start to show.
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<LastBattleResultController>());
            Assert.Equal(0, Debug.ErrorCount);

            // A corrupt inventory.save is deleted at boot without logging an error, and the game
            // starts as a new player: no iron, only hero 1, and the opening scene again.
            string file = Path.Combine(game.DataPath, "inventory.save");
            File.WriteAllText(file, "{ not json");
            GameHost fresh = new GameHost(game.DataPath);
            Assert.False(File.Exists(file));
            Assert.Equal(0, DataManagerEssential.Saves.Iron);
            Assert.False(DataManagerEssential.Saves.HasHero(2));
            Assert.True(DataManagerEssential.Saves.HasHero(1));
            Assert.Equal("screen: opening", Screen(fresh));
            Assert.Equal(0, Debug.ErrorCount);
        }
    }

    [Fact]
    public void SampleSaveDataAssetSavesAndLoadsItsRecordsAndDropsACorruptFile()
    {
        using (GameHost game = new GameHost())
        {
            // Driven through its private fields: a record with index 4 and a dictionary entry
            // under key 2 are saved, then a second instance's Init must read both back.
            SampleSaveDataAsset sample = new SampleSaveDataAsset();
            sample.Init();
            game.Field<SaveRecord>(sample, "m_SaveRecord").m_Index = 4;
            game.Field<Dictionary<int, SaveRecord>>(sample, "m_SaveRecordDicts").Add(2, new SaveRecord { m_Index = 9 });
            sample.Save();

            SampleSaveDataAsset loaded = new SampleSaveDataAsset();
            loaded.Init();
            Assert.Equal(4, game.Field<SaveRecord>(loaded, "m_SaveRecord").m_Index);
            Assert.Equal(9, game.Field<Dictionary<int, SaveRecord>>(loaded, "m_SaveRecordDicts")[2].m_Index);

            // A corrupt SavefileName.save is deleted by Init, which leaves the defaults: record
            // index 0 and an empty dictionary.
            string file = Path.Combine(game.DataPath, "SavefileName.save");
            File.WriteAllText(file, "{ not json");
            SampleSaveDataAsset fresh = new SampleSaveDataAsset();
            fresh.Init();
            Assert.False(File.Exists(file));
            Assert.Equal(0, game.Field<SaveRecord>(fresh, "m_SaveRecord").m_Index);
            Assert.Empty(game.Field<Dictionary<int, SaveRecord>>(fresh, "m_SaveRecordDicts"));
            Assert.Equal(0, Debug.ErrorCount);
        }
    }

    [Fact]
    public void WarningPopupShowsTheLocalizedTextAndCloses()
    {
        using (GameHost game = new GameHost())
        {
            // On a fresh save, asking for gear 2 adds a warning popup over prepare; its content
            // follows the language switched to just before, and the warning command closes it.
            game.Run("skip", "language Korean", "gear 2");
            Assert.Equal("screen: prepare + warning", Screen(game));
            Assert.Contains("WarningContent: 철이 부족합니다.\n", game.Run("labels"));
            game.Run("warning");
            Assert.Equal("screen: prepare", Screen(game));
            Assert.Equal(0, Debug.ErrorCount);
        }
    }

    [Fact]
    public void ProceedTutorialEndsPastTheLastStepAndOnAnIndexBelowMinusOne()
    {
        using (GameHost game = new GameHost())
        {
            TutorialController tutorial = Manager.Battle.m_TutorialController;
            // After ResetTutorial the first ProceedTutorial lands on index 0; StartGraveTutorial
            // then leads to 101 on the next call, and proceeding past 101 returns false and sets
            // the index to -1.
            tutorial.ResetTutorial();
            Assert.True(tutorial.ProceedTutorial());
            Assert.Equal(0, tutorial.Index);
            tutorial.StartGraveTutorial();
            Assert.True(tutorial.ProceedTutorial());
            Assert.Equal(101, tutorial.Index);
            Assert.False(tutorial.ProceedTutorial());
            Assert.Equal(-1, tutorial.Index);

            // A step whose next index is -2, below -1, also makes ProceedTutorial return false,
            // but here the index stays at the current 7.
            Scenes.Set(tutorial, "m_CurrentTutorialInfo", new TutorialInfo { m_Index = 7, m_NextIndex = -2 });
            Assert.False(tutorial.ProceedTutorial());
            Assert.Equal(7, tutorial.Index);
        }
    }

    [Fact]
    public void StageClearMarksTheStageAndPaysItsRewardAndStatusOpensTheNextPoint()
    {
        using (GameHost game = new GameHost())
        {
            game.Run("skip");
            // A SaveDataAsset apart from the loaded one: with nothing cleared, stage 1 has status
            // 2, stage 2 status 1 and stage 3 status 0; clearing stage 2 moves that pattern one
            // stage on.
            SaveDataAsset saves = new SaveDataAsset();
            saves.AdjustSaveFileToProfile();
            saves.ClearResult();
            saves.RefreshStageStatus();
            Assert.Equal(2, saves.StageStatus(1));
            Assert.Equal(1, saves.StageStatus(2));
            Assert.Equal(0, saves.StageStatus(3));
            float glory = Manager.Battle.Glory;
            // StageClear pays the map profile's m_RewardWheat into Manager.Battle.Glory even for
            // this separate save object, and lists each cleared stage in m_ClearedBoss in call
            // order; stage 99 is marked cleared yet keeps status 0.
            saves.StageClear(2);
            saves.StageClear(99);
            Assert.True(saves.IsStageCleared(2));
            Assert.True(saves.IsStageCleared(99));
            Assert.Equal(new[] { 2, 99 }, saves.m_BattleResult.m_ClearedBoss);
            Assert.Equal(glory + DataManagerEssential.Profiles.m_MapProfileDicts[2].m_RewardWheat, Manager.Battle.Glory);
            saves.RefreshStageStatus();
            Assert.Equal(2, saves.StageStatus(2));
            Assert.Equal(1, saves.StageStatus(3));
            Assert.Equal(0, saves.StageStatus(4));
            Assert.Equal(0, saves.StageStatus(99));
            Assert.Equal(0, Debug.ErrorCount);
        }
    }

    [Fact]
    public void BattleResultDoublesFlooredGainsAndThePanelCountsToTheDoubledValues()
    {
        // Doubling comes before flooring: 7.6 gives 7 plain but 15.2, so 15, doubled; 3.5 gives 3
        // plain and exactly 7 doubled, where flooring first would give 14 and 6.
        BattleResult plain = new BattleResult { m_IronGain = 7.6f, m_WheatGain = 3.5f };
        Assert.Equal(7, plain.ResultIron);
        Assert.Equal(3, plain.ResultWheat);
        BattleResult doubled = new BattleResult { m_IronGain = 7.6f, m_WheatGain = 3.5f, m_Doubled = true };
        Assert.Equal(15, doubled.ResultIron);
        Assert.Equal(7, doubled.ResultWheat);

        using (GameHost game = Returning())
        {
            game.Run("skip", "march", "wait 1");
            Manager.Battle.Iron = 7.6f;
            Manager.Battle.Glory = 3.5f;
            game.Run("menu", "retreat", "tap", "tap");
            ResultPanelController result = game.Field<ResultPanelController>(Manager.Battle, "m_ResultController");
            // ConfirmDoubled is called directly, without going through a video; the labels then
            // count to the doubled values wrapped in NGUI's [ff0000]...[-] colour markup, and
            // accept saves 15 and 7.
            result.ConfirmDoubled();
            game.Run("wait 2");
            Assert.Equal("[ff0000]15[-]", Text(game, result, "m_InitialIronLabel"));
            Assert.Equal("[ff0000]7[-]", Text(game, result, "m_InitialWheatLabel"));
            game.Run("accept");
            Assert.Equal(15, DataManagerEssential.Saves.Iron);
            Assert.Equal(7, DataManagerEssential.Saves.Glory);
            Assert.Equal(0, Debug.ErrorCount);
        }
    }
}
