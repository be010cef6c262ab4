// The start: does the engine's part (scenes, frame loop, taps) and prints what the screen shows.
// Reads one command a line from standard input; see README.md for the list.
using System;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Program
{
    public const float FRAME = 1f / 30f;

    const string USAGE = "commands: wait S | tap | skip | mode NAME | march | press X Y | hero N | herostat N hp|str|regen | gear N | gearstat N hp|str | map N "
        + "| menu | tab N | close | bgm V | sfx V | leaderboard | achievements | share facebook|twitter | link | language NAME | retreat | double | accept "
        + "| lastresult | buy doubler|starter | restore | warning | pause | quit | show | labels";

    public static int Main()
    {
        Console.OutputEncoding = Encoding.UTF8;
        Boot();
        string line;
        while (!Engine.quitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
                continue;
            Console.WriteLine("> " + line);
            if (line == "quit")
                break;
            Console.Write(Run(line));
        }
        if (!Engine.quitRequested)
            Application.Quit();
        return 0;
    }

    /// <summary>Loads the boot scene and runs frames until the battle scene shows the opening or the prepare screen.</summary>
    public static void Boot()
    {
        Scenes.Register();
        Engine.LoadLevelNow(0);
        for (int i = 0; i < 30 * 20 && Application.loadedLevel != 1; i++)
            Engine.Frame(FRAME);
        Engine.Frame(FRAME);
    }

    /// <summary>Runs one command and returns what it prints.</summary>
    public static string Run(string line)
    {
        string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string result = Command(w);
        if (result == null)
            return USAGE + "\n";
        Engine.Frame(FRAME);
        return result;
    }

    static string Command(string[] w)
    {
        int n, x, y;
        float v;
        switch (w[0])
        {
            case "wait":
                if (w.Length != 2 || !Number(w[1], out v) || v < 0)
                    return null;
                Engine.Run(v, FRAME);
                return "";
            case "tap":
                Input.SetMouseButtonDown(0);
                return Click("opening", true);
            case "skip":
            case "march":
            case "retreat":
            case "double":
            case "accept":
            case "leaderboard":
            case "achievements":
            case "restore":
            case "warning":
            case "menu":
                return w.Length == 1 ? Click(w[0]) : null;
            case "link":
                return w.Length == 1 ? Click("link") + Click("linkios") + Click("linkandroid") : null;
            case "share":
                return w.Length == 2 && (w[1] == "facebook" || w[1] == "twitter") ? Click(w[1]) : null;
            case "buy":
                return w.Length == 2 && (w[1] == "doubler" || w[1] == "starter") ? Click(w[1]) : null;
            case "tab":
                return w.Length == 2 && int.TryParse(w[1], out n) && Scenes.Buttons.ContainsKey("tab" + n) ? Click("tab" + n) : null;
            case "close":
                if (w.Length != 1)
                    return null;
                string open = Enumerable.Range(0, 4).Select(i => "close" + i).FirstOrDefault(k => Scenes.Buttons[k].gameObject.activeInHierarchy);
                return open == null ? "nothing to close\n" : Click(open);
            case "bgm":
            case "sfx":
                if (w.Length != 2 || !Number(w[1], out v) || v < 0 || v > 1)
                    return null;
                MenuUIController menu = UnityEngine.Object.FindObjectOfType<MenuUIController>();
                UISlider slider = menu == null ? null : Scenes.Get<UISlider>(menu, w[0] == "bgm" ? "m_BGMVolumeBar" : "m_SFXVolumeBar");
                if (slider == null || !slider.gameObject.activeInHierarchy)
                    return "the volume bars are not on screen (menu, tab 0)\n";
                slider.value = v;
                return "";
            case "press":
                if (w.Length != 3 || !int.TryParse(w[1], out x) || !int.TryParse(w[2], out y) || x < 0 || x > 4 || y < 0 || y > 4)
                    return null;
                PuzzleSlot slot = Manager.Puzzle.m_PuzzleBoard.m_PuzzleSlots[x, y];
                if (slot == null || slot.m_ReservedBlock == null || slot.m_ReservedBlock.m_Visual == null || !slot.m_ReservedBlock.m_Visual.gameObject.activeInHierarchy)
                    return "no block at " + x + " " + y + "\n";
                slot.m_ReservedBlock.m_Visual.gameObject.SendMessage("OnClick");
                return "";
            case "hero":
            case "herostat":
                return Box<HeroUpgradeBox>(w, b => b.m_HeroIndex, new[] { "hp", "str", "regen" }, new[] { "m_HPUpgrade", "m_StrUpgrade", "m_RegenUpgrade" });
            case "gear":
            case "gearstat":
                return Box<UnitUpgradeBox>(w, b => b.m_GearIndex, new[] { "hp", "str" }, new[] { "m_HPUpgrade", "m_StrUpgrade" });
            case "map":
                if (w.Length != 2 || !int.TryParse(w[1], out n))
                    return null;
                MapPoint point = UnityEngine.Object.FindObjectsOfType<MapPoint>().FirstOrDefault(p => p.Index == n);
                if (point == null)
                    return "map point " + n + " is not on the map\n";
                point.gameObject.SendMessage("OnClick");
                return "";
            case "mode":
            case "language":
                if (w.Length < 2)
                    return null;
                UIPopupList popup = Scenes.Get<UIPopupList>(Manager.Battle, w[0] == "mode" ? "m_ModePopupList" : "m_LanguagePopupList");
                if (!popup.gameObject.activeInHierarchy)
                    return "the " + w[0] + " popup is not on screen\n";
                string item = popup.items.FirstOrDefault(i => string.Equals(i, string.Join(" ", w.Skip(1)), StringComparison.OrdinalIgnoreCase));
                if (item == null)
                    return w[0] + " choices: " + string.Join(", ", popup.items) + "\n";
                popup.value = item;
                return "";
            case "lastresult":
                if (w.Length != 1)
                    return null;
                LastBattleResultController last = UnityEngine.Object.FindObjectOfType<LastBattleResultController>();
                if (last == null)
                    return "no last result on screen\n";
                last.gameObject.SendMessage("OnClickClose");
                Manager.Battle.OnLastResultConfirmed();
                return "";
            case "pause":
                if (w.Length != 1)
                    return null;
                Engine.SendToAll("OnApplicationPause", true);
                return "";
            case "show":
                return w.Length == 1 ? Screen() : null;
            case "labels":
                return w.Length == 1 ? Labels() : null;
        }
        return null;
    }

    static bool Number(string word, out float value)
    {
        return float.TryParse(word, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value);
    }

    /// <summary>Taps a button of the scene, as a touch on it would.</summary>
    static string Click(string name, bool quiet = false)
    {
        UIButton button;
        if (!Scenes.Buttons.TryGetValue(name, out button) || button == null || !button.gameObject.activeInHierarchy)
            return quiet ? "" : name + " is not on screen\n";
        button.gameObject.SendMessage("OnClick");
        return "";
    }

    /// <summary>hero N / gear N taps a box; herostat N STAT / gearstat N STAT taps one of its upgrade buttons.</summary>
    static string Box<T>(string[] w, Func<T, int> index, string[] stats, string[] fields) where T : MonoBehaviour
    {
        int n;
        bool stat = w[0].EndsWith("stat");
        if (w.Length != (stat ? 3 : 2) || !int.TryParse(w[1], out n) || (stat && !stats.Contains(w[2])))
            return null;
        T box = UnityEngine.Object.FindObjectsOfType<T>().FirstOrDefault(b => index(b) == n);
        if (box == null)
            return typeof(T).Name + " " + n + " is not on screen\n";
        GameObject target = stat ? Scenes.Get<MonoBehaviour>(box, fields[Array.IndexOf(stats, w[2])]).gameObject : box.gameObject;
        if (!target.activeInHierarchy)
            return w[0] + " " + n + " is not on screen\n";
        target.SendMessage("OnClick");
        return "";
    }

    /// <summary>The state of the screen, the save and the board.</summary>
    public static string Screen()
    {
        BattleManager battle = Manager.Battle;
        StringBuilder sb = new StringBuilder();
        string screen = Scenes.Get<GameObject>(battle, "m_OpeningPanel").activeSelf ? "opening"
            : Scenes.Get<GameObject>(battle, "m_ResultPanelObject").activeSelf ? "result"
            : battle.m_IsPreparing ? "prepare"
            : battle.m_IsHeroDead ? "game over"
            : battle.IsInTutorial ? "battle (tutorial)" : "battle";
        if (Scenes.Get<GameObject>(battle, "m_MenuPopup").activeSelf)
            screen += " + menu";
        if (Scenes.Get<GameObject>(battle, "m_WarningPopup").activeSelf)
            screen += " + warning";
        sb.AppendLine("screen: " + screen);
        sb.AppendLine(string.Format("saved: iron {0:0} glory {1:0}", DataManagerEssential.Saves.Iron, DataManagerEssential.Saves.Glory));
        sb.AppendLine(string.Format("march: iron {0:0} glory {1:0} run meter {2:0.0}", battle.Iron, Math.Max(0f, battle.Glory), Math.Max(0f, battle.RunMeter)));
        if (battle.m_MyHero != null && !battle.m_IsPreparing)
            sb.AppendLine(string.Format("hero: {0:0}/{1:0}", battle.m_MyHero.m_HitPoint, battle.m_MyHero.m_MaxHitPoint));
        System.Collections.Generic.List<BattleObject> objects = Scenes.Get<System.Collections.Generic.List<BattleObject>>(ManagerEssential.Entity, "m_BattleObjects");
        sb.AppendLine(string.Format("units: player {0} enemy {1}  panic: {2}",
            objects.Count(o => o.m_Owner == (int)BattleOwner.Player && o.IsValidTarget),
            objects.Count(o => o.m_Owner == (int)BattleOwner.Enemy && o.IsValidTarget),
            Manager.Puzzle.IsPanic ? "yes" : "no"));
        PuzzleSlot[,] slots = Manager.Puzzle.m_PuzzleBoard.m_PuzzleSlots;
        for (int y = 4; y >= 0; y--)
        {
            sb.Append("board " + y + ":");
            for (int x = 0; x < 5; x++)
            {
                Block b = slots[x, y] == null ? null : slots[x, y].m_ReservedBlock;
                sb.Append(string.Format(" {0,-15}", b == null ? "." : b.Type + "/" + b.Color + "/" + b.Index));
            }
            sb.AppendLine();
        }
        return sb.ToString();
    }

    /// <summary>Every label on screen: object name and text.</summary>
    public static string Labels()
    {
        StringBuilder sb = new StringBuilder();
        foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
            if (!string.IsNullOrEmpty(label.text))
                sb.AppendLine(label.name + ": " + label.text);
        return sb.ToString();
    }
}
