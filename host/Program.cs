// The console host: builds the scene, runs the frame loop, turns typed commands into clicks and
// keys, and prints what the screen shows.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;

public class Host
{
    /// <summary>
    /// Each Engine.Tick advances the game by this step, 1/30 s; the wait command turns seconds into
    /// a count of such frames.
    /// </summary>
    public const float frameTime = 1f / 30;
    public readonly Scene scene;
    public GameplayManager gameplay => scene.gameplay;

    public static string ShippedLevels => Path.Combine(AppContext.BaseDirectory, "Levels");

    public Host(string levelsDirectory, string prefsFile, int? seed)
    {
        // The prefs path and the seed are set before the scene is built, so any prefs it reads and
        // any random draws it makes already use them; the final tick runs a first frame before
        // Main prints the first screen.
        Engine.Reset();
        PlayerPrefs.path = prefsFile;
        Application.companyName = "DefaultCompany";
        Application.identifier = "com.DefaultCompany.Pairs";
        if (seed.HasValue) UnityEngine.Random.InitState(seed.Value);
        scene = new Scene(levelsDirectory);
        Engine.Tick(frameTime);
    }

    public static void Main(string[] args)
    {
        string levels = ShippedLevels, prefs = "PlayerPrefs.txt";
        int? seed = null;
        // Arguments come in flag-value pairs; an unknown flag, a missing value or a seed that does
        // not parse, such as --seed x, prints usage and exits with code 2.
        for (int i = 0; i < args.Length; i += 2)
        {
            string value = i + 1 < args.Length ? args[i + 1] : null;
            if (args[i] == "--levels" && value != null) levels = value;
            else if (args[i] == "--prefs" && value != null) prefs = value;
            else if (args[i] == "--seed" && int.TryParse(value, out int n)) seed = n;
            else
            {
                Console.Error.WriteLine("usage: Host [--levels DIR] [--prefs FILE] [--seed N]");
                Environment.Exit(2);
            }
        }
        var host = new Host(levels, prefs, seed);
        Console.WriteLine(host.Screen());
        string line;
        // Each line is echoed, and Run's complaint replaces the screen when a command is rejected;
        // the loop also stops once Application.quitRequested is set, and prefs are saved only
        // after it ends.
        while (!Application.quitRequested && (line = Console.ReadLine()) != null)
        {
            Console.WriteLine("> " + line);
            Console.WriteLine(host.Run(line) ?? host.Screen());
        }
        PlayerPrefs.Save();
    }

    /// <summary>Runs one command and its frames; returns what was wrong with it, or null.</summary>
    public string Run(string command)
    {
        // Empty entries are dropped, so extra spaces are harmless; an empty line gives a null verb
        // and gets the usage text.
        string[] words = command.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        string verb = words.FirstOrDefault();
        // The cell goes to world space and then to screen pixels, so the click reaches the game
        // through Input.
        if (verb == "click" && words.Length == 3 && int.TryParse(words[1], out int x) && int.TryParse(words[2], out int y))
            Input.Click(Camera.main.WorldToScreenPoint(gameplay.Grid2WorldCoord(new Point(x, y))));
        else if (verb == "press" && words.Length == 2)
        {
            // Takes the first match by name in a depth-first walk of active objects; a Button on
            // an object is checked before a Toggle, and a toggle is flipped rather than clicked.
            Component control = Active(scene.canvas).Select(t => (Component)t.GetComponent<Button>() ?? t.GetComponent<Toggle>())
                .FirstOrDefault(c => c != null && c.name == words[1]);
            if (control is Button button) button.onClick.Invoke();
            else if (control is Toggle toggle) toggle.isOn = !toggle.isOn;
            else return "no active button or toggle named " + words[1];
        }
        else if (verb == "level" && words.Length == 2 && int.TryParse(words[1], out int n))
        {
            Transform items = gameplay.selectLevelContainer;
            // N counts from 1, so level 1 presses child 0; the command is refused while the
            // container is not active in the hierarchy.
            if (!items.gameObject.activeInHierarchy || n < 1 || n > items.childCount) return "no level item " + n + " on the screen";
            items.GetChild(n - 1).GetComponent<Button>().onClick.Invoke();
        }
        else if (verb == "escape" && words.Length == 1)
            Input.ReleaseKey(KeyCode.Escape);
        else if (verb == "wait" && words.Length == 2 && float.TryParse(words[1], out float seconds))
        {
            // With the tick below, this makes round(seconds / frameTime) frames: wait 1 runs 29
            // here plus 1, and wait 0 still runs one.
            for (int i = 1; i < Math.Round(seconds / frameTime); i++) Engine.Tick(frameTime);
        }
        else
            return "commands: click X Y, press NAME, level N, escape, wait SECONDS";
        // Each accepted command ends with a frame, so its effect shows on the next screen;
        // rejected commands return earlier and advance no time.
        Engine.Tick(frameTime);
        return null;
    }

    /// <summary>
    /// Walks in pre-order below parent, leaving parent out; a child whose own activeSelf is false
    /// is skipped along with its whole subtree.
    /// </summary>
    static IEnumerable<Transform> Active(Transform parent)
    {
        foreach (Transform child in Enumerable.Range(0, parent.childCount).Select(parent.GetChild))
        {
            if (!child.gameObject.activeSelf) continue;
            yield return child;
            foreach (Transform descendant in Active(child)) yield return descendant;
        }
    }

    /// <summary>The state, the active panels, the board and the joining line.</summary>
    public string Screen()
    {
        var screen = new StringBuilder("state: " + gameplay.gameState + "\n");
        foreach (Transform t in Active(scene.canvas))
        {
            int depth = 0;
            // Depth counts the ancestors below the canvas; panels, at depth 0, print in brackets,
            // and each deeper level indents two more spaces.
            for (Transform p = t.parent; p != scene.canvas; p = p.parent) depth++;
            screen.Append(new string(' ', 2 * depth) + (depth == 0 ? "[" + t.name + "]" : t.name));
            if (t.GetComponent<Button>() != null) screen.Append(" button");
            if (t.GetComponent<Toggle>() is Toggle toggle) screen.Append(toggle.isOn ? " toggle on" : " toggle off");
            if (t.GetComponent<Slider>() is Slider slider) screen.Append($" timer {slider.value:0.0}");
            if (t.GetComponent<Text>() is Text text) screen.Append($" \"{text.text}\"");
            if (t.GetComponent<Image>() is Image image) screen.Append($" image {image.sprite?.name} {ColorName(image.color)}");
            screen.Append('\n');
        }
        if (gameplay.inGamePanel.activeInHierarchy) AppendBoard(screen);
        return screen.ToString().TrimEnd();
    }

    /// <summary>
    /// Looks for an exact Color match in Scene.namedColors; any other color prints through
    /// ToString.
    /// </summary>
    static string ColorName(Color color) => Scene.namedColors.FirstOrDefault(c => c.Value == color).Key ?? color.ToString();

    void AppendBoard(StringBuilder screen)
    {
        // Indexed [y, x], 5 rows by 12 columns, so board points must lie within x 0..11 and y
        // 0..4; a cell with no OnBoard block prints as a dot.
        var cells = new string[5, 12];
        foreach (Transform anchor in Enumerable.Range(0, gameplay.levelContainer.childCount).Select(gameplay.levelContainer.GetChild))
        {
            Point p = anchor.GetComponent<BlockPoint>().point;
            for (int i = 0; i < anchor.childCount; i++)
            {
                Block block = anchor.GetChild(i).GetComponent<Block>();
                if (block.OnBoard) cells[p.y, p.x] = Cell(block);
            }
        }
        screen.Append("board: number = tile kind, W wall, K kit, T torch, Bn bomb with n ticks, * frozen, < picked\n   ");
        for (int x = 0; x < 12; x++) screen.Append($"{x,5}");
        for (int y = 0; y < 5; y++)
        {
            screen.Append($"\n{y,3}");
            for (int x = 0; x < 12; x++) screen.Append($"{cells[y, x] ?? ".",5}");
        }
        // Maps line points back to cell units: origin is cell (0, 0) in world space and step is
        // the offset to cell (1, 1), so a point midway between columns 2 and 3 prints 2.5.
        Vector3 origin = gameplay.Grid2WorldCoord(new Point(0, 0)), step = gameplay.Grid2WorldCoord(new Point(1, 1)) - origin;
        foreach (List<Vector3> line in VectorLine.Shown())
            screen.Append("\nline through cells: " + string.Join(" ", line.Select(v => $"({(v.x - origin.x) / step.x:0.#}, {(v.y - origin.y) / step.y:0.#})")));
        screen.Append('\n');
    }

    static string Cell(Block block)
    {
        // Ordinary kinds print as their enum index plus one, so Block1 prints as 1; a bomb prints
        // B plus its timer text, e.g. B6 after ResetTimer. The suffix * marks frozen and < marks
        // selected, as in 4*<.
        string cell = block.typeBlock switch
        {
            TypeBlock.Wall => "W",
            TypeBlock.DiffuseKit => "K",
            TypeBlock.Tourch => "T",
            TypeBlock.Bomb => "B" + block.GetComponent<BombTimer>().timerText.text,
            _ => ((int)block.typeBlock + 1).ToString(),
        };
        return cell + (block.IsFreeze ? "*" : "") + (block.IsSelected ? "<" : "");
    }
}
