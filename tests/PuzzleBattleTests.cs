/*
 * Tests the puzzle board, the battle, global buffs, the state machine and the views, mostly in a
 * march booted with both tutorials done. The static Play helper lays out a 5 by 5 board from short
 * cell codes through the game's own EntityManager, reads slots back as Type/size text, and creates
 * or lists units; tests then step time with wait commands or Engine.Frame and assert on slots,
 * units, buffs and visual transforms. Private fields and methods are reached by reflection through
 * Scenes and MethodInfo. GlobalBuff and StateMachine are checked without any scene.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Boots with both tutorials done, marches, and sets up boards and units through the game's own EntityManager.</summary>
static class Play
{
    /// <summary>
    /// The flags are set after a first boot and carried by Restart, which reboots on the same
    /// folder, so the returned host starts with both tutorials done; the first host is not
    /// disposed.
    /// </summary>
    public static GameHost March()
    {
        GameHost game = new GameHost();
        PlayerPrefs.SetInt("TutorialPlayed", 1);
        PlayerPrefs.SetInt("GraveTutorialInformed", 1);
        game = game.Restart();
        game.Run("skip", "march", "wait 1");
        return game;
    }

    public static PuzzleSlot[,] Slots { get { return Manager.Puzzle.m_PuzzleBoard.m_PuzzleSlots; } }

    /// <summary>Rows from the top (y 4) down. Cells: W/F + b|g|r (weapon, farmer of a colour), C/I/A + size (camp, ingot, army), G (grave), B (boss block).</summary>
    public static void Board(params string[] rows)
    {
        // rows[0] is the top row, so board row y reads rows[4 - y]; every row must hold exactly
        // five cells split by single spaces.
        for (int y = 0; y < 5; y++)
        {
            string[] cells = rows[4 - y].Split(' ');
            for (int x = 0; x < 5; x++)
            {
                string c = cells[x];
                // The cell's first letter is looked up in "?WFAICGB" and its position becomes the
                // BlockType, so W is 1, F 2, A 3, I 4, C 5, G 6 and B 7.
                BlockType type = (BlockType)"?WFAICGB".IndexOf(c[0]);
                // A digit in second place is the size, otherwise 1: I5 is an ingot of size 5, Wb a
                // weapon of size 1.
                int size = c.Length > 1 && char.IsDigit(c[1]) ? c[1] - '0' : 1;
                // A second letter b, g or r gives colour 0, 1 or 2; a digit or no second character
                // falls back to 0 through Math.Max, so every sized block gets colour 0.
                BlockColor color = (BlockColor)Math.Max(0, "bgr".IndexOf(c.Length > 1 ? c[1] : 'b'));
                // The block already in the slot is forced into ReadyToRemove before the slot is
                // given the new one.
                if (Slots[x, y].m_ReservedBlock != null)
                    Slots[x, y].m_ReservedBlock.SetState(typeof(BlockState_ReadyToRemove), true);
                Block block = ManagerEssential.Entity.CreateBlock(x, y, color, type, size);
                // An army of size n gets n soldiers, each with gear 1, since At reports an army's
                // size as its soldier count.
                for (int i = 0; type == BlockType.Army && i < size; i++)
                    block.m_SummonData.Add(new SummonData { m_GearIndex = 1 });
                Slots[x, y].m_ReservedBlock = block;
            }
        }
        Engine.Frame(Program.FRAME);
    }

    /// <summary>"Type/size" of the block in a slot (size: index, or soldiers for an army).</summary>
    public static string At(int x, int y)
    {
        Block b = Slots[x, y].m_ReservedBlock;
        // Armies report their soldier count, other blocks Index, e.g. "Army/2" or "Ingot/3"; an
        // empty slot gives ".".
        return b == null ? "." : b.Type + "/" + (b.Type == BlockType.Army ? b.m_SummonData.Count : b.Index);
    }

    public static List<BattleObject> Units(BattleOwner owner)
    {
        // Only units of that owner that are still valid targets are kept, so dying units drop out
        // of the count.
        return Scenes.Get<List<BattleObject>>(ManagerEssential.Entity, "m_BattleObjects").Where(o => o.m_Owner == (int)owner && o.IsValidTarget).ToList();
    }

    public static BattleObject Unit(int profile, BattleOwner owner, float x, float y = 2f)
    {
        return ManagerEssential.Entity.CreateBattleObject(profile, owner, x, y);
    }

    public static T Get<T>(object target, string field) { return Scenes.Get<T>(target, field); }

    public static InBattleUIController BattleUI { get { return Get<InBattleUIController>(Manager.Battle, "m_InBattleUIController"); } }
}

public class PuzzleTests
{
    /// <summary>
    /// A row of full ingots, used as filler that joins nothing, since CheckValue refuses full
    /// ingots.
    /// </summary>
    const string I5ROW = "I5 I5 I5 I5 I5";

    [Fact]
    public void PressesMakeArmiesCampsAndIngotsCollectFullOnesAndTheBoardRefills()
    {
        using (GameHost game = Play.March())
        {
            Play.Board(I5ROW,
                       "C2 C3 I5 A2 A3",
                       "Fg Fg Fg I5 C5",
                       "Fb Wb I5 Wr A5",
                       "Fb Wb I5 Wr I5");
            // Press order: C2 joins C3 and A2 joins A3 in row 3, then the full camp, army and
            // ingot in column 4 are collected, then the green farmers, the blue farmers with their
            // weapons, and the red weapons.
            game.Run("press 0 3", "press 3 3", "press 4 2", "press 4 1", "press 4 0", "press 0 2", "press 0 0", "press 3 0", "wait 1");

            Assert.Equal("Army/2", Play.At(0, 0));   // 2 farmers + 2 weapons
            Assert.Equal("Camp/3", Play.At(0, 1));   // 3 farmers, fallen one row
            Assert.Equal("Camp/5", Play.At(0, 2));   // camps 2 + 3, fallen one row
            Assert.Equal("Ingot/2", Play.At(3, 0));  // 2 weapons
            Assert.Equal("Army/5", Play.At(3, 2));   // armies 2 + 3, fallen one row
            // Collecting C5 adds 1 glory and collecting I5 adds 1 iron, on top of the march's
            // starting amount.
            Assert.Equal(1.25f, Manager.Battle.Glory); // a march starts at 0.25
            Assert.Equal(1.25f, Manager.Battle.Iron);
            // The five soldiers come from the full A5 army collected at (4,1).
            Assert.Equal(5, Play.Units(BattleOwner.Player).Count(u => u.m_ProfileIndex == 11));
            Assert.All(Play.Slots.Cast<PuzzleSlot>(), s => Assert.Equal(typeof(BlockState_Stable), s.State));
            Assert.Equal(0, Debug.ErrorCount);
        }
    }

    [Fact]
    public void GravesBecomeABossBlockThatSummonsTheBlockBoss()
    {
        using (GameHost game = Play.March())
        {
            Play.Board(I5ROW, I5ROW, I5ROW, "G I5 I5 I5 I5", "G G I5 I5 I5");
            // The three connected graves at (0,0), (0,1) and (1,0) become one boss block at the
            // pressed slot, and the grave above it is replaced.
            game.Run("press 0 0", "wait 1");
            Assert.Equal("Boss/0", Play.At(0, 0));
            Assert.NotEqual(BlockType.Grave, Play.Slots[0, 1].m_ReservedBlock.Type);

            // Pressing the boss block summons a single enemy of profile 103 more than 10 left of
            // the camera centre, and the slot gets a block of another type.
            game.Run("press 0 0", "wait 0.1");
            BattleObject boss = Play.Units(BattleOwner.Enemy).Single();
            Assert.Equal(103, boss.m_ProfileIndex);
            Assert.True(boss.Position.x < Manager.Battle.CamCenter - 10);
            Assert.NotEqual(BlockType.Boss, Play.Slots[0, 0].m_ReservedBlock.Type);
            Assert.Equal(0, Debug.ErrorCount);
        }
    }

    [Fact]
    public void WithNothingToMatchTheBoardPanicsOverAFullBlockOrElseTurnsToGraves()
    {
        using (GameHost game = Play.March())
        {
            // Every row shifts the r, b, g cycle by one, so neighbours differ in colour both
            // across and down, e.g. column 0 reads r, b, g, r, b.
            string[] unmatched = { "Wr Wb Wg Wr Wb", "Wb Wg Wr Wb Wg", "Wg Wr Wb Wg Wr", "Wr Wb Wg Wr Wb", "Wb Wg Wr Wb Wg" };
            // Swapping one full camp into the bottom right corner makes the board panic rather
            // than turn to graves; the fully unmatched board turns to graves within 2 s and ends
            // any panic.
            Play.Board(unmatched.Take(4).Concat(new[] { "Wb Wg Wr Wb C5" }).ToArray());
            game.Run("wait 0.5");
            Assert.True(Manager.Puzzle.IsPanic);
            Assert.DoesNotContain(Play.Slots.Cast<PuzzleSlot>(), s => s.m_ReservedBlock.Type == BlockType.Grave);

            Play.Board(unmatched);
            game.Run("wait 2");
            Assert.All(Play.Slots.Cast<PuzzleSlot>(), s => Assert.Equal(BlockType.Grave, s.m_ReservedBlock.Type));
            Assert.False(Manager.Puzzle.IsPanic);
            Assert.Equal(0, Debug.ErrorCount);
        }
    }

    [Fact]
    public void CheckValueAndTheFloodFillJoinOnlyStableSameColouredBlocksThatAreNotFull()
    {
        using (GameHost game = Play.March())
        {
            Play.Board(I5ROW,
                       "Wb I5 A5 A2 I5",
                       "I5 Wb C5 C2 I5",
                       "Wb Wb I5 B B",
                       "Wb Wr I5 Fg Fg");
            PuzzleBoard board = Manager.Puzzle.m_PuzzleBoard;
            // CheckValue(x1, y1, x2, y2) tells whether two slots may join: same colour, both
            // inside the board, filled and stable, and neither a full ingot, army or camp nor a
            // boss block; a slot paired with itself always passes.
            Assert.True(board.CheckValue(0, 0, 0, 1));
            Assert.False(board.CheckValue(0, 0, 1, 0));   // colour
            Assert.False(board.CheckValue(0, 0, -1, 0));  // outside
            Assert.True(board.CheckValue(2, 0, 2, 0));    // itself, even full
            Assert.False(board.CheckValue(2, 0, 2, 1));   // full ingots
            Assert.False(board.CheckValue(3, 3, 2, 3));   // full army on either side
            Assert.False(board.CheckValue(2, 3, 3, 3));
            Assert.False(board.CheckValue(3, 2, 2, 2));   // full camp on either side
            Assert.False(board.CheckValue(2, 2, 3, 2));
            Assert.False(board.CheckValue(3, 1, 4, 1));   // boss blocks
            Assert.True(board.CheckValue(3, 0, 4, 0));
            // Forcing BlockState_Init makes the block unstable; Clear then empties the slot, and
            // CheckValue refuses the pair either way.
            Play.Slots[4, 0].m_ReservedBlock.SetState(typeof(BlockState_Init), true);
            Assert.False(board.CheckValue(3, 0, 4, 0));   // not stable
            Play.Slots[4, 0].Clear();
            Assert.False(board.CheckValue(3, 0, 4, 0));   // empty

            // The fill follows (0,0)-(0,1)-(1,1), skips the unstable (1,2) and the diagonal (0,3).
            Play.Slots[1, 2].m_ReservedBlock.SetState(typeof(BlockState_Init), true);
            // Three blue weapons press into an ingot of size 3 at the pressed slot; the fill list
            // is read back after the press from the board's private field.
            Manager.Puzzle.PressAt(0, 0);
            List<PuzzleSlot> fill = Play.Get<List<PuzzleSlot>>(board, "m_FloodFillSlots");
            Assert.Equal("0,0 0,1 1,1", string.Join(" ", fill.Select(s => s.x + "," + s.y)));
            Assert.Equal("Ingot/3", Play.At(0, 0));
        }
    }

    [Fact]
    public void BlocksFallIntoTheLowestEmptySlotAndTheTopRowRefills()
    {
        using (GameHost game = Play.March())
        {
            PuzzleBoard board = Manager.Puzzle.m_PuzzleBoard;
            Block[] column = Enumerable.Range(0, 5).Select(y => Play.Slots[0, y].m_ReservedBlock).ToArray();
            Play.Slots[0, 0].Clear();
            Play.Slots[0, 2].Clear();
            // With y 0 and y 2 emptied, the block at y 1 falls to 0 and the one at y 3 to 2, each
            // to the lowest empty slot below; y 1 starts a fall, while y 2, being empty, does not.
            Assert.Equal(0, board.GetCollapseTarget(0, 1));
            Assert.Equal(2, board.GetCollapseTarget(0, 3));
            Assert.True(board.IsStartFall(0, 1));
            Assert.False(board.IsStartFall(0, 2));
            // The two blocks taken out of their slots are forced into ReadyToRemove as well.
            column[0].SetState(typeof(BlockState_ReadyToRemove), true);
            column[2].SetState(typeof(BlockState_ReadyToRemove), true);

            // After a second the three remaining blocks sit at y 0 to 2 in their old order, and y
            // 3 and 4 hold new blocks, all stable.
            game.Run("wait 1");
            Assert.Same(column[1], Play.Slots[0, 0].m_ReservedBlock);
            Assert.Same(column[3], Play.Slots[0, 1].m_ReservedBlock);
            Assert.Same(column[4], Play.Slots[0, 2].m_ReservedBlock);
            Assert.Equal(new Vector2(0, 2), column[4].Position);
            Assert.DoesNotContain(Play.Slots[0, 3].m_ReservedBlock, column);
            Assert.DoesNotContain(Play.Slots[0, 4].m_ReservedBlock, column);
            Assert.All(Play.Slots.Cast<PuzzleSlot>(), s => Assert.Equal(typeof(BlockState_Stable), s.State));
        }
    }
}

public class BattleTests
{
    [Fact]
    public void TheHeroMarchesToTheFirstVillageAndBeatsItWhileItsArcherShootsBack()
    {
        using (GameHost game = Play.March())
        {
            // 24 s in, the first village stands in spawn order: three of 101, two of 102 and one
            // archer of 104, whose arrows have hurt the hero, now past 38 m.
            game.Run("wait 24");
            List<BattleObject> village = Play.Units(BattleOwner.Enemy);
            Assert.Equal("101 101 101 102 102 104", string.Join(" ", village.Select(u => u.m_ProfileIndex)));
            Assert.True(Manager.Battle.m_MyHero.m_HitPoint < 200);   // arrows
            Assert.True(Manager.Battle.RunMeter > 38);

            // By 60 s every villager is in ReadyToRemove, the hero is back at 200 hit points and
            // has marched on past 60 m.
            game.Run("wait 36");
            Assert.Empty(Play.Units(BattleOwner.Enemy));
            Assert.All(village, u => Assert.Equal(typeof(BattleObjectState_ReadyToRemove), u.CurrentState()));
            Assert.Equal(200, Manager.Battle.m_MyHero.m_HitPoint);    // regenerated
            Assert.True(Manager.Battle.RunMeter > 60);                  // marching on

            // At m_EnemyHpLevel 2 the raised wall's maximum is its profile's m_HitpointMax plus
            // two times m_HitpointBonus.
            Scenes.Set(Manager.Battle, "m_EnemyHpLevel", 2);
            Play.Unit(109, BattleOwner.Enemy, Manager.Battle.m_MyHero.Position.x + 8).ExecuteSkillEffect();   // the engineer raises a wall
            game.Run("wait 0.1");
            BattleObject wall = Play.Units(BattleOwner.Enemy).Single(u => u.m_ProfileIndex != 109);
            UnitProfile walls = DataManagerEssential.Profiles.Unit(wall.m_ProfileIndex);
            Assert.Equal(walls.m_HitpointMax + 2 * walls.m_HitpointBonus, wall.m_MaxHitPoint);
            Assert.Equal(0, Debug.ErrorCount);
        }
    }

    [Fact]
    public void KillingTheBlockBossGrantsOneGlobalBuff()
    {
        using (GameHost game = Play.March())
        {
            // The boss needs a frame to be listed; setting its hit points to 0 and waiting a
            // second lets it die and grant the buff.
            Manager.Battle.SpawnBlockBoss();
            game.Run("wait 0.1");
            Play.Units(BattleOwner.Enemy).Single().m_HitPoint = 0;
            game.Run("wait 1");

            // Exactly one buff type must be above 1, at 1.1; its icon in the battle UI is found by
            // the buff type's value and shows +10%.
            GlobalBuffType[] gained = Enum.GetValues(typeof(GlobalBuffType)).Cast<GlobalBuffType>()
                .Where(t => Manager.Battle.GetGlobalBuff(t).GetMultiplier() > 1).ToArray();
            Assert.Single(gained);
            Assert.Equal(1.1f, Manager.Battle.GetGlobalBuff(gained[0]).GetMultiplier(), 4);
            GlobalBuffIcon icon = Play.Get<List<GlobalBuffIcon>>(Play.BattleUI, "m_GlobalBuffIcons")[(int)gained[0]];
            Assert.True(icon.gameObject.activeSelf);
            Assert.Equal("+10%", Play.Get<UILabel>(icon, "m_ValueLabel").text);
            Assert.Equal(0, Debug.ErrorCount);
        }
    }

    [Fact]
    public void TheHerosDeathEndsTheMarchWithTheDeathCinematicThenTheResult()
    {
        using (GameHost game = Play.March())
        {
            // Zero hit points bring the game-over screen within 0.2 s with the death cinematic
            // shown and the puzzle stopped; 10 s later the result screen replaces it and the
            // cinematic is hidden.
            Manager.Battle.m_MyHero.m_HitPoint = 0;
            game.Run("wait 0.2");
            Assert.StartsWith("screen: game over", game.Run("show"));
            Assert.True(Play.Get<GameObject>(Play.BattleUI, "m_HeroDeathCinematic").activeSelf);
            Assert.False(Manager.Battle.CanPuzzleProgress);

            game.Run("wait 10");
            Assert.StartsWith("screen: result", game.Run("show"));
            Assert.False(Play.Get<GameObject>(Play.BattleUI, "m_HeroDeathCinematic").activeSelf);
            Assert.Equal(0, Debug.ErrorCount);
        }
    }

    [Fact]
    public void ClearingMapPoint13ClearsTheStagePaysItsRewardAndWinsTheGame()
    {
        using (GameHost game = Play.March())
        {
            // Forcing the next spawn to map point 13 brings its boss, profile 118, with the
            // village within 20 s.
            Scenes.Set(Manager.Battle, "m_SpawnInfo", DataManagerEssential.Profiles.m_MapProfileDicts[13]);
            Scenes.Set(Manager.Battle, "m_ToSpawnMapPoint", true);
            game.Run("wait 20");
            List<BattleObject> enemies = Play.Units(BattleOwner.Enemy);
            Assert.Contains(enemies, u => u.m_ProfileIndex == 118);   // the point's boss, with the village

            // Killing them all clears stage 13, adds 80 on top of the starting 0.25 glory, sets
            // m_IsVictory, shows the point's victory label and leads to the result.
            enemies.ForEach(u => u.m_HitPoint = 0);
            game.Run("wait 1");
            Assert.True(DataManagerEssential.Saves.IsStageCleared(13));
            Assert.Equal(80.25f, Manager.Battle.Glory);
            Assert.True(Manager.Battle.m_IsVictory);
            string labels = game.Run("labels");
            Assert.Contains("m_PointVictoryNameLabel: Royal Capital conquered!", labels);
            Assert.StartsWith("screen: result", game.Run("show"));
            Assert.Equal(0, Debug.ErrorCount);
        }
    }

    [Fact]
    public void DamageToThePlayersSideIsCutByTheDefenceBuffButNeverBelowOne()
    {
        using (GameHost game = Play.March())
        {
            BattleObject mine = Play.Unit(11, BattleOwner.Player, 0);
            BattleObject enemy = Play.Unit(106, BattleOwner.Enemy, 1);
            Manager.Battle.GetGlobalBuff(GlobalBuffType.Defence).AddGrade();
            Manager.Battle.GetGlobalBuff(GlobalBuffType.Defence).AddGrade();   // x1.3: 0.3 off each hit
            // The player's soldier has 40 hit points: a hit of 5 loses the 0.3 cut and costs 4.7,
            // leaving 35.3, while a hit of 0.5 still costs the minimum of 1.
            mine.ApplyDamage(5);
            Assert.Equal(35.3f, mine.m_HitPoint, 4);
            mine.ApplyDamage(0.5f);
            Assert.Equal(34.3f, mine.m_HitPoint, 4);
            // The enemy side gets neither the cut nor the minimum: its 35 less 0.5 is 34.5.
            enemy.ApplyDamage(0.5f);
            Assert.Equal(34.5f, enemy.m_HitPoint, 4);

            Manager.Battle.GetGlobalBuff(GlobalBuffType.Melee).AddGrade();    // x1.1 on the player's melee only
            mine.m_Target = enemy;
            mine.ExecuteSkillEffect();
            // The soldier's hit of 4 varies between 0.9 and 1.1 times and gets the 1.1 melee buff;
            // the enemy's hit of 4 varies the same but loses 0.3 to the defence cut.
            Assert.InRange(34.5f - enemy.m_HitPoint, 4 * 0.9f * 1.1f, 4 * 1.1f * 1.1f);
            enemy.m_Target = mine;
            enemy.ExecuteSkillEffect();
            Assert.InRange(34.3f - mine.m_HitPoint, 4 * 0.9f - 0.3f, 4 * 1.1f - 0.3f);
        }
    }

    [Fact]
    public void SoldiersWeighDistanceAttackersAndWallsButTheHeroTakesTheNearestBeyondItsMinimumRange()
    {
        using (GameHost game = Play.March())
        {
            BattleObject soldier = Play.Unit(11, BattleOwner.Player, 0);
            BattleObject wall = Play.Unit(101, BattleOwner.Enemy, 1);
            BattleObject near = Play.Unit(106, BattleOwner.Enemy, 2);
            BattleObject far = Play.Unit(106, BattleOwner.Enemy, 3);
            // A forced rebuild of list 2 lets the search see the units made in this tick.
            ManagerEssential.Entity.BuildSearchList(2, true);
            Assert.Equal(1 + 100, soldier.CalcAggro(wall));   // (distance² + cannot attack) x multiplier
            Assert.Equal(4, soldier.CalcAggro(near));
            // FindTarget picks the lowest aggro: near scores 4 against the wall's 101.
            Assert.True(soldier.FindTarget());
            Assert.Same(near, soldier.m_Target);

            // Three other soldiers declaring attacks on near add 3² = 9, making 13, so far, at 9,
            // now wins.
            for (int i = 0; i < 3; i++)
                near.DeclareAttack(Play.Unit(11, BattleOwner.Player, 0));
            Assert.Equal(4 + 9, soldier.CalcAggro(near));      // other attackers², not itself
            Assert.True(soldier.FindTarget());
            Assert.Same(far, soldier.m_Target);
            Assert.Equal(9 + 0, soldier.CalcAggro(far));

            BattleObject ranger = Play.Unit(2, BattleOwner.Player, 0);   // bow: minimum range 2
            ranger.m_IsHero = true;
            wall.Position = new Vector2(2.5f, 2);
            near.Position = new Vector2(1, 2);
            // As a hero the ranger does not weigh aggro: with near at 1, inside its minimum range
            // of 2, it takes the wall at 2.5; once every enemy is inside 2, it falls back to the
            // nearest, near at 1.
            Assert.True(ranger.FindTarget());
            Assert.Same(wall, ranger.m_Target);
            wall.Position = new Vector2(1.5f, 2);
            far.Position = new Vector2(1.8f, 2);
            Assert.True(ranger.FindTarget());                  // all inside the minimum range: the nearest
            Assert.Same(near, ranger.m_Target);
        }
    }

    [Fact]
    public void TargetsAreInRangeFromTheMinimumUpToButNotAtTheMaximum()
    {
        using (GameHost game = Play.March())
        {
            BattleObject archer = Play.Unit(104, BattleOwner.Enemy, 10);   // bow: 2 to 7
            BattleObject target = Play.Unit(11, BattleOwner.Player, 12);
            archer.m_Target = target;
            // Distances from the archer at 10: 2 and 6.9 are in range, 7 and 1.9 are not, so the
            // minimum counts and the maximum does not.
            Assert.True(archer.IsTargetInRange);
            target.Position = new Vector2(16.9f, 2);
            Assert.True(archer.IsTargetInRange);
            target.Position = new Vector2(17, 2);
            Assert.False(archer.IsTargetInRange);
            target.Position = new Vector2(11.9f, 2);
            Assert.False(archer.IsTargetInRange);

            float cam = Manager.Battle.CamCenter;
            // The visible field reaches at least 8.9 right of the camera centre and stops before 9
            // left of it.
            archer.Position = new Vector2(cam + 8.9f, 2);
            Assert.True(archer.IsInVisibleField);
            archer.Position = new Vector2(cam - 9, 2);
            Assert.False(archer.IsInVisibleField);

            // An attack made this instant blocks the next; 1.6 s later, past the 1.5 s bow
            // animation, another may begin.
            archer.m_LastAttackTime = Time.time;
            Assert.False(archer.CanAttackNow);
            archer.m_LastAttackTime = Time.time - 1.6f;   // bow animation 1.5 s
            Assert.True(archer.CanAttackNow);
        }
    }

    [Fact]
    public void ArrowsArcToTheirTargetAndArealHitsStayInTheirCircleAndCapAtEight()
    {
        using (GameHost game = Play.March())
        {
            BattleObject wall = Play.Unit(102, BattleOwner.Enemy, 20);
            DelivererObject arrow = ManagerEssential.Entity.CreateDeliverer(1, 1, new Vector2(14, 2), 5, new Vector2(0, 1), wall);
            float top = 0;
            // Frames are stepped one by one, at most 60, until the arrow reaches its dying state,
            // keeping the highest point of its arc.
            for (int i = 0; i < 60 && arrow.CurrentState() != typeof(DelivererObjectState_Dying); i++)
            {
                Engine.Frame(Program.FRAME);
                top = Math.Max(top, arrow.m_CurrentHeight);
            }
            Assert.InRange(top, 2f, 2.05f);     // launched at 1, arcing 1.5 higher mid-way
            Assert.True(Vector2.Distance(wall.Position, arrow.m_Position) < 0.01f);
            Assert.Equal(35, wall.m_HitPoint);

            BattleObject inside = Play.Unit(101, BattleOwner.Enemy, 20, 2.7f);   // y counts double: 1.4 away
            BattleObject outside = Play.Unit(101, BattleOwner.Enemy, 21.6f);
            ManagerEssential.Entity.BuildSearchList(2, true);
            arrow = ManagerEssential.Entity.CreateDeliverer(1, 1, new Vector2(14, 2), 5, new Vector2(0, 1), wall);
            // Made areal with radius 1.5, the arrow also hurts by 5 the unit 1.4 away, its 0.7 y
            // offset counted double, while the one 1.6 away keeps its 30.
            arrow.m_IsAreal = true;
            arrow.m_ArealRadius = 1.5f;
            game.Run("wait 1");
            Assert.Equal(30, wall.m_HitPoint);
            Assert.Equal(25, inside.m_HitPoint);
            Assert.Equal(30, outside.m_HitPoint);

            // Ten units stand on the spot the hammer's skill targets, yet only eight of them take
            // damage.
            BattleObject hammer = Play.Unit(13, BattleOwner.Player, 0);
            List<BattleObject> crowd = Enumerable.Range(0, 10).Select(i => Play.Unit(101, BattleOwner.Enemy, 30)).ToList();
            ManagerEssential.Entity.BuildSearchList(2, true);
            hammer.m_TargetPosition = new Vector2(30, 2);
            hammer.ExecuteSkillEffect();
            Assert.Equal(8, crowd.Count(u => u.m_HitPoint < 30));
            Assert.Equal(0, Debug.ErrorCount);
        }
    }

    [Fact]
    public void SearchListsAreRebuiltOncePerTickOrWhenForcedAndGiveThePowerRatio()
    {
        using (GameHost game = Play.March())
        {
            EntityManager entity = ManagerEssential.Entity;
            entity.BuildSearchList(1, true);
            entity.BuildSearchList(2, true);
            Assert.Equal(0.5f, entity.PowerRatio);       // the hero does not count: (0+1) / (0+1 + 0+1)

            // Units made after this tick's build stay out of the lists until a forced rebuild.
            Play.Unit(11, BattleOwner.Player, 0);
            BattleObject raider = Play.Unit(106, BattleOwner.Enemy, 5);
            Assert.Empty(entity.GetBattleObjectsByOwner(BattleOwner.Enemy));   // built already this tick
            entity.BuildSearchList(1, true);
            entity.BuildSearchList(2, true);
            Assert.Single(entity.GetBattleObjectsByOwner(BattleOwner.Enemy));
            // Matches the soldier's 40 and the raider's 35 hit points from the damage test, each
            // side plus 1: 41 / (41 + 36).
            Assert.Equal(41f / (41 + 36), entity.PowerRatio, 4);
            Assert.Equal(2, Manager.Battle.MaxArmy);
            // Circles count y double, as arrows do: 0.6 up is 1.2 away and inside 1.5, 0.8 up is
            // 1.6 and outside.
            Assert.Single(entity.GetBattleObjectInCircle(BattleOwner.Enemy, new Vector2(5, 2.6f), 1.5f));
            Assert.Empty(entity.GetBattleObjectInCircle(BattleOwner.Enemy, new Vector2(5, 2.8f), 1.5f));

            raider.m_HitPoint = 0;
            game.Run("wait 0.2");
            Assert.Empty(entity.GetBattleObjectsByOwner(BattleOwner.Enemy));   // the dying are left out
        }
    }

    [Fact]
    public void VillagesGrowWithTheirNumber()
    {
        using (GameHost game = Play.March())
        {
            List<BattleObject> all = Play.Get<List<BattleObject>>(ManagerEssential.Entity, "m_BattleObjects");
            Func<int, string> village = n =>
            {
                // Each call sets the spawn count, builds a village at x 100 and groups only the
                // units added by it, by profile in order of first appearance.
                int first = all.Count;
                Scenes.Set(Manager.Battle, "m_SpawnCount", n);
                Manager.Battle.MakeEnemyVillage(100);
                return string.Join(" ", all.Skip(first).GroupBy(u => u.m_ProfileIndex).Select(g => g.Key + "x" + g.Count()));
            };
            Assert.Equal("101x3 102x2 104x1", village(1));
            Assert.Equal("101x8 102x7 104x2 105x1 106x3", village(6));     // armoured raiders from the 6th
            int first20 = all.Count;
            Assert.Equal("101x18 102x17 104x5 105x4 106x10", village(20)); // 9 archers: halved, 2 levels stronger
            // The first archer of the 20th village has 20 + 2 * 2 maximum hit points, a base of 20
            // and two levels of a 2-point bonus.
            Assert.Equal(20 + 2 * 2, all.Skip(first20).First(u => u.m_ProfileIndex == 104).m_MaxHitPoint);
        }
    }

    [Fact]
    public void VillagesComeEvery51MetresAndMapPointsAtTheirRunMeterInStoryOrEvery250InInfinite()
    {
        using (GameHost game = Play.March())
        {
            System.Reflection.MethodInfo setNext = typeof(BattleManager).GetMethod("SetNextVillage", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // Each call runs the private SetNextVillage once and returns where the next spawn is,
            // with @ and the point's index when that spawn is a map point.
            Func<string> next = () =>
            {
                setNext.Invoke(Manager.Battle, null);
                MapPointProfile point = Play.Get<MapPointProfile>(Manager.Battle, "m_SpawnInfo");
                return Play.Get<float>(Manager.Battle, "m_NextVillageAt") + (Play.Get<bool>(Manager.Battle, "m_ToSpawnMapPoint") ? "@" + point.m_Index : "");
            };
            Assert.Equal(51f, Play.Get<float>(Manager.Battle, "m_NextVillageAt"));
            Assert.Equal("102 150@2", next() + " " + next());
            // With the point flag cleared, villages step 51 m on from the point, 150 + 51 = 201,
            // then 252, until point 3 cuts the step short at 300.
            Scenes.Set(Manager.Battle, "m_ToSpawnMapPoint", false);
            Assert.Equal("201 252 300@3", next() + " " + next() + " " + next());

            game.Run("menu", "retreat", "accept");
            // In infinite mode points come every 250 m, at 250 and 500, numbered 1 and 2, and each
            // one's boss is drawn from GameConstants.BOSS_INDICES.
            Manager.Battle.StoryMode = false;
            game.Run("march", "wait 0.1");
            Assert.Equal("102 153 204 250@1", next() + " " + next() + " " + next() + " " + next());
            Assert.Contains(Play.Get<MapPointProfile>(Manager.Battle, "m_SpawnInfo").m_BossIndex, GameConstants.BOSS_INDICES);
            Scenes.Set(Manager.Battle, "m_ToSpawnMapPoint", false);
            Assert.Equal("301 352 403 454 500@2", string.Join(" ", Enumerable.Range(0, 5).Select(i => next())));
            Assert.Equal(0, Debug.ErrorCount);
        }
    }
}

public class GlobalBuffTests
{
    [Fact]
    public void EachGradeAddsTenPercentMoreThanTheLast()
    {
        // Multipliers grow by 0.1, then 0.2, then 0.3 per grade, giving 1.1, 1.3 and 1.6, while
        // the margin grows by 0.1 each, giving 0.1, 0.2 and 0.3.
        GlobalBuff three = new GlobalBuff(GlobalBuffType.Melee);
        for (int i = 0; i < 3; i++)
            three.AddGrade();
        Assert.Equal(1.6f, three.GetMultiplier(), 4);
        Assert.Equal(0.3f, three.GetMargin(), 4);

        GlobalBuff one = new GlobalBuff(GlobalBuffType.Defence);
        Assert.Equal(1f, one.GetMultiplier());
        Assert.Equal(0f, one.GetMargin());
        one.AddGrade();
        Assert.Equal(1.1f, one.GetMultiplier(), 4);
        Assert.Equal(0.1f, one.GetMargin(), 4);
        one.AddGrade();
        Assert.Equal(1.3f, one.GetMultiplier(), 4);
        Assert.Equal(0.2f, one.GetMargin(), 4);
    }
}

public class StateMachineTests
{
    class Counted : State
    {
        /// <summary>
        /// Static counters shared by all instances and keyed by the concrete type, so every
        /// subclass is counted apart.
        /// </summary>
        public static Dictionary<Type, int> Made = new Dictionary<Type, int>(), Begun = new Dictionary<Type, int>(), Ended = new Dictionary<Type, int>();
        public StateMachine Parent { get { return m_Parent; } }
        public Counted() { Add(Made); }
        void Add(Dictionary<Type, int> d) { d[GetType()] = d.TryGetValue(GetType(), out int n) ? n + 1 : 1; }
        public override void OnBegin() { Add(Begun); }
        public override void OnEnd() { Add(Ended); }
    }
    class Ground : Counted { }
    class Other : Counted { }
    /// <summary>
    /// Upper and Top set m_Layer to 1 and 2; Fall sits on layer 2 and returns Ground from OnState
    /// to ask for a change on layer 0.
    /// </summary>
    class Upper : Counted { public Upper() { m_Layer = 1; } }
    class Top : Counted { public Top() { m_Layer = 2; } }
    class Fall : Top { public override Type OnState() { return typeof(Ground); } }

    [Fact]
    public void ALowerLayerChangeEndsTheLayersAboveAndEndedStatesAreReused()
    {
        StateMachine a = new StateMachine();
        a.Init();
        Assert.Null(a.CurrentState());
        // Ground takes layer 0 and Upper layer 1; StateString lists each filled layer as
        // layer:type.
        a.SetState(typeof(Ground));
        a.SetState(typeof(Upper));
        Assert.Equal(new[] { "0:" + typeof(Ground), "1:" + typeof(Upper) }, a.StateString);

        a.SetState(typeof(Ground));            // same state: nothing happens
        Assert.Equal(1, Counted.Begun[typeof(Ground)]);
        // Forcing the layer 0 state ends the layer above it too, so layer 1 is empty afterwards.
        a.SetState(typeof(Ground), true);      // forced: ends both layers, begins again
        Assert.Equal(2, Counted.Begun[typeof(Ground)]);
        Assert.Equal(1, Counted.Ended[typeof(Upper)]);
        Assert.Null(a.CurrentState(1));

        StateMachine b = new StateMachine();
        b.Init();
        b.SetState(typeof(Other));
        b.SetState(typeof(Upper));              // the ended Upper comes from the pool
        Assert.Equal(1, Counted.Made[typeof(Upper)]);
        Assert.Equal(typeof(Upper), b.CurrentState(1));

        // Setting a layer 2 state while only layer 0 is filled must log exactly one error.
        int errors = Debug.ErrorCount;
        b.SetState(typeof(Other), true);
        b.SetState(typeof(Top));                // layer 2 over a single layer
        Assert.Equal(errors + 1, Debug.ErrorCount);

        // With layers 0 to 2 filled, one OnUpdate lets Fall's OnState set Ground on layer 0, which
        // ends Upper and Fall and leaves a single layer.
        b.SetState(typeof(Upper));
        b.SetState(typeof(Fall));
        b.OnUpdate();                           // layer 2 hands over to layer 0
        Assert.Equal(new[] { "0:" + typeof(Ground) }, b.StateString);
    }
}

public class ViewTests
{
    [Fact]
    public void TheCameraFollowsAndShakesAndUnitArrowEffectTerrainAndPortalVisualsFollow()
    {
        using (GameHost game = Play.March())
        {
            // The hero is stopped at x 10 so the camera, visuals and terrain settle on fixed
            // numbers.
            BattleObject hero = Manager.Battle.m_MyHero;
            hero.m_MoveSpeed = 0;
            hero.Position = new Vector2(10, 2);              // run meter 17
            BattleObject raider = Play.Unit(106, BattleOwner.Enemy, 19);
            DelivererObject arrow = ManagerEssential.Entity.CreateDeliverer(1, 2, raider.Position, 1, new Vector2(0.5f, 1), hero);
            EffectObject smash = ManagerEssential.Entity.CreateEffect(1, new Vector2(12, 1));
            game.Run("wait 0.1");
            Assert.Equal(11.5f, Manager.Battle.CamCenter);   // hero + sword's reach
            // Unit visuals sit at their world position; the hero faces right with scale x 1 and
            // the raider left with -1.
            Assert.Equal(hero.Visual.GetWorldPosition(hero.Position), hero.Visual.transform.localPosition);
            Assert.Equal(1, hero.Visual.transform.localScale.x);
            Assert.Equal(-1, raider.Visual.transform.localScale.x);
            // The arrow is drawn at its ground point raised by its height and offset -0.01 in z;
            // its angle lies between 90 and 270 degrees because it flies left.
            Assert.Equal(arrow.Visual.GetWorldPosition(arrow.m_Position + Vector2.up * arrow.m_CurrentHeight) + Vector3.forward * -0.01f, arrow.Visual.transform.localPosition);
            Assert.InRange(arrow.Visual.transform.localEulerAngles.z, 90, 270);   // flying left
            Vector3 smashAt = smash.Visual.GetWorldPosition(smash.m_Position);
            // The smash effect is drawn at z 49.5 and the portal at z -0.115.
            Assert.Equal(new Vector3(smashAt.x, smashAt.y, 49.5f), smash.Visual.transform.localPosition);
            Assert.Equal(-0.115f, UnityEngine.Object.FindObjectOfType<PortalVisual>().transform.localPosition.z, 4);

            TerrainScroller terrain = UnityEngine.Object.FindObjectOfType<TerrainScroller>();
            // At hero x 10 the terrain strip sits at -9.1, the near layer at -6.4 and the far
            // layer at 3.9.
            Assert.Equal(-9.1f, terrain.transform.localPosition.x, 3);
            Assert.Equal(-6.4f, terrain.m_NearBg.transform.localPosition.x, 3);
            Assert.Equal(3.9f, terrain.m_FarBg.transform.localPosition.x, 3);
            hero.Position = new Vector2(11, 2);
            game.Run("wait 0.1");
            Assert.Equal(-8.4f, terrain.m_NearBg.transform.localPosition.x, 3);   // near layer twice the run
            Assert.Equal(4.4f, terrain.m_FarBg.transform.localPosition.x, 3);     // far layer half of it
            // Moving on to 19.2 crosses one 9.2 m terrain piece, so the strip jumps from -9.1 to
            // -9.1 + 9.2 = 0.1.
            hero.Position = new Vector2(19.2f, 2);
            game.Run("wait 0.1");
            Assert.Equal(0.1f, terrain.transform.localPosition.x, 3);              // one 9.2 m piece on

            // Damage to the hero shakes the camera off its resting y of 4 and makes the sky box
            // visible, while the camera centre follows the hero into 20.4 to 21.
            hero.ApplyDamage(1);
            game.Run("wait 0.1");
            Assert.NotEqual(4f, Manager.Battle.CameraPosition.y);
            Assert.InRange(Manager.Battle.CamCenter, 20.4f, 21f);
            Assert.True(Play.Get<UISprite>(Manager.Battle, "m_SkyBox").color.a > 0);
            // The smash effect is hidden within a second.
            game.Run("wait 1");
            Assert.False(smash.Visual.gameObject.activeSelf);
            Assert.Equal(0, Debug.ErrorCount);
        }
    }

    [Fact]
    public void BlocksShowConnectorsHeightIconsAndTheirArmyAndCollectedResourcesFlyToTheCounter()
    {
        using (GameHost game = Play.March())
        {
            // The 2 by 2 blue square in the corner shows which of a block's seven connectors light
            // up; the bottom rows hold one block of every icon type.
            Play.Board("I5 I5 I5 I5 I5",
                       "I5 I5 I5 I5 I5",
                       "Wb Wb I5 I5 I5",
                       "Wb Wb Fg A2 C5",
                       "G B I2 C3 I5");
            game.Run("wait 1");
            Func<int, int, NGUIBlockVisual> view = (x, y) => Play.Slots[x, y].m_ReservedBlock.m_Visual;
            Func<int, int, string> connectors = (x, y) => string.Concat(view(x, y).m_Connectors.Select(c => c.activeSelf ? "1" : "0"));
            Assert.Equal("1110001", connectors(0, 1));   // right, top, right+top, and the top-right corner
            Assert.Equal("0000010", connectors(1, 2));   // left+bottom
            Assert.Equal("0000000", connectors(2, 1));
            // Paired by index with at: grave, boss block, ingot 2, camp 3, weapon, farmer, army,
            // camp 5; a widget's height is 170 plus the listed extra, left unchecked where the
            // extra is 10.
            string[] icons = { "Grave", "BlockBoss", "Ingot_2", "Wheat_3", "Unit_Spearman", "Man", "ArmyFlag", "Wheat_5" };
            int[] heights = { 5, 30, 25, 25, 10, 10, 25, 40 };
            int[,] at = { { 0, 0 }, { 1, 0 }, { 2, 0 }, { 3, 0 }, { 0, 1 }, { 2, 1 }, { 3, 1 }, { 4, 1 } };
            for (int i = 0; i < icons.Length; i++)
            {
                Assert.Equal(icons[i], view(at[i, 0], at[i, 1]).m_IconSprite.spriteName);
                if (heights[i] != 10)
                    Assert.Equal(170 + heights[i], view(at[i, 0], at[i, 1]).m_Widget.height);
            }
            BlockArmyVisual army = view(3, 1).m_ArmyVisual;
            Assert.True(army.gameObject.activeSelf);
            Assert.Equal(2, army.transform.childCount);
            // The two soldiers of the A2 army are laid out from the bottom left, the first at
            // (-19, -30, -1).
            Assert.True(Vector3.Distance(new Vector3(-19, -30, -1), army.transform.GetChild(0).localPosition) < 0.01f);   // bottom left
            Play.Slots[3, 1].m_ReservedBlock.m_SummonData.Add(new SummonData { m_GearIndex = 99 });   // a gear the profiles lack
            // A soldier with an unknown gear must not hang the frame loop: the frames run on a
            // background thread and must end within 10 s, with the army view still showing two
            // soldiers.
            System.Threading.Thread frames = new System.Threading.Thread(() => game.Run("wait 0.1")) { IsBackground = true };
            frames.Start();
            Assert.True(frames.Join(10000));   // the frames end
            Assert.Equal(2, army.transform.childCount);

            // Pressing the full C5 camp sends a resource icon up from the block; a second later it
            // is hidden, having reached the glory counter.
            Vector3 start = view(4, 1).transform.localPosition;
            game.Run("press 4 1");
            ResourceIcon icon = Manager.Puzzle.m_PuzzleBoard.GetComponentInChildren<ResourceIcon>(true);
            Assert.True(icon.gameObject.activeSelf);
            Assert.Equal("Wheat_5", Play.Get<UISprite>(icon, "m_Sprite").spriteName);
            Assert.True(icon.transform.localPosition.y > start.y);
            game.Run("wait 1");
            Assert.False(icon.gameObject.activeSelf);
            Assert.Equal(new Vector3(372, 1680, 0), Play.Get<Vector3>(icon, "m_Center"));   // at the glory counter
            Assert.Equal(0, Debug.ErrorCount);
        }
    }

    [Fact]
    public void TheNewBuffIconAndTheDeadBossIconsFlyIntoPlace()
    {
        using (GameHost game = Play.March())
        {
            // The cinematic shows the new projectile grade as +10% with the arrows icon, rises
            // above its start at y 300, then settles on the projectile icon in the buff bar, index
            // 1, at -480 from it in x and y 523, shrunk to nothing.
            Manager.Battle.GetGlobalBuff(GlobalBuffType.Projectile).AddGrade();
            Play.BattleUI.StartBlockBossVictoryCinematic(new Vector3(0, 300, 0), GlobalBuffType.Projectile);
            NewGainBuff gain = Play.Get<NewGainBuff>(Play.BattleUI, "m_NewGainBuff");
            Assert.Equal("+10%", Play.Get<UILabel>(gain, "m_ValueLabel").text);
            Assert.Equal("Icon_Arrows_128", Play.Get<UISprite>(gain, "m_IconSprite").spriteName);
            game.Run("wait 0.4");
            Assert.True(gain.transform.localPosition.y > 300);
            game.Run("wait 1");
            GlobalBuffIcon target = Play.Get<List<GlobalBuffIcon>>(Play.BattleUI, "m_GlobalBuffIcons")[1];
            Assert.Equal(new Vector3(-480 + target.transform.localPosition.x, 523, 0), gain.transform.localPosition);
            Assert.Equal(Vector3.zero, gain.transform.localScale);

            // With stages 2 and 3 cleared, the result after a retreat shows their bosses by name
            // and sprite, each crossed out, at x -350 and -200.
            DataManagerEssential.Saves.StageClear(2);
            DataManagerEssential.Saves.StageClear(3);
            game.Run("menu", "retreat", "wait 2");
            DeadBossIcon[] bosses = UnityEngine.Object.FindObjectsOfType<DeadBossIcon>();
            Assert.Equal(new[] { "Bandit Camp", "Misty Marsh" }, bosses.Select(b => Play.Get<UILocalizedLabel>(b, "m_NameLabel").text));
            Assert.Equal(new[] { "Boss_BanditChief", "Boss_MarshWitch" }, bosses.Select(b => Play.Get<UISprite>(b, "m_BossSprite").spriteName));
            Assert.Equal(new[] { -350f, -200f }, bosses.Select(b => b.transform.localPosition.x));
            Assert.All(bosses, b => Assert.True(Play.Get<GameObject>(b, "m_CrossSprite").activeSelf));
            Assert.Equal(0, Debug.ErrorCount);
        }
    }
}
