/*
 * Base for the xunit test classes. Each test redirects the console into a buffer and writes its
 * saved preferences to a temporary file. It then starts a Host on a levels directory, drives it
 * with text commands, and reads the scene back. Helpers turn board cells into clicks, join two
 * tiles as a player would, clear a level by trying every allowed pair, and write small level files
 * on the fly. Start must run before any helper that reads host or gm.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test gets the scene the host builds, a fresh PlayerPrefs file and seed 1.</summary>
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// Kept so Dispose can put the process-wide console writer back.
    /// </summary>
    readonly TextWriter console = Console.Out;
    /// <summary>
    /// Collects what the game prints, such as the "sound:", "open:" and "ad:" lines the tests
    /// search for.
    /// </summary>
    protected readonly StringWriter output = new StringWriter();
    protected readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
    protected Host host;
    protected GameplayManager gm => host.gameplay;

    /// <summary>
    /// Console.SetOut is global to the process, so tests running side by side would mix their
    /// output; the assembly attribute turns parallel runs off.
    /// </summary>
    protected GameTest() => Console.SetOut(output);

    public void Dispose()
    {
        Console.SetOut(console);
        // Deleted here so no test sees another test's saved values.
        File.Delete(prefs);
    }

    /// <summary>Starts the game with these saved key=value lines.</summary>
    protected void Start(string levelsDirectory, params string[] saved)
    {
        File.WriteAllLines(prefs, saved);
        // A null directory falls back to the shipped levels; the last argument is the seed.
        host = new Host(levelsDirectory ?? Host.ShippedLevels, prefs, 1);
    }

    protected void Run(params string[] commands)
    {
        // Every command must return null; a non-null result fails the test at the command that
        // produced it.
        foreach (string command in commands) Assert.Null(host.Run(command));
    }

    /// <summary>Starts the game and opens a level (counted from 1), its how-to-play window closed.</summary>
    protected void Play(int level, string levelsDirectory = null, params string[] saved)
    {
        // godMode=1 is added so any level can be opened without unlocking it first.
        Start(levelsDirectory, saved.Append("godMode=1").ToArray());
        Run("press Play", "level " + level);
        if (gm.gameState == GameState.HintNewBlock) Run("press Close");
        if (gm.rateUsPanel.activeSelf) Run("press Later");
    }

    /// <summary>Level files made of rows of level characters, padded with empty cells.</summary>
    protected static string Levels(params string[][] levels)
    {
        string directory = Directory.CreateTempSubdirectory().FullName;
        for (int n = 0; n < levels.Length; n++)
        {
            // Missing rows become empty, and each row is padded on the right with '0' to 12
            // characters, so "15" becomes "150000000000".
            string[] rows = Enumerable.Range(0, 5).Select(y => (y < levels[n].Length ? levels[n][y] : "").PadRight(12, '0')).ToArray();
            // levelDef is filled column by column: cell i takes row i % 5 and column i / 5, so i =
            // 7 reads row 2, column 1.
            var level = new
            {
                sizeX = 12, sizeY = 5, timePerLevel = 100, countUniqBlockPair = 1, percentByStar = new[] { 25, 50, 80 },
                levelDef = Enumerable.Range(0, 60).Select(i => rows[i % 5][i / 5].ToString()).ToArray(),
            };
            // File names count from 1 with two digits: level_01.json, level_02.json.
            File.WriteAllText(Path.Combine(directory, $"level_{n + 1:00}.json"), JsonSerializer.Serialize(level));
        }
        return directory;
    }

    /// <summary>
    /// Blocks sit one level below each child of the level container; only those still OnBoard are
    /// kept.
    /// </summary>
    protected List<Block> Board() => Enumerable.Range(0, gm.levelContainer.childCount)
        .SelectMany(i => Children(gm.levelContainer.GetChild(i)))
        .Select(t => t.GetComponent<Block>()).Where(b => b.OnBoard).ToList();

    static IEnumerable<Transform> Children(Transform t) => Enumerable.Range(0, t.childCount).Select(t.GetChild);

    /// <summary>
    /// SingleOrDefault gives null for an empty cell and throws if two blocks claim the same cell.
    /// </summary>
    protected Block At(int x, int y) => Board().SingleOrDefault(b => b.blockPoint.point.x == x && b.blockPoint.point.y == y);

    protected void Click(Block block) => Run($"click {block.blockPoint.point.x} {block.blockPoint.point.y}");

    protected Block Of(TypeBlock type) => Board().First(b => b.typeBlock == type);

    protected float Timer => gm.timerStars.GetComponent<Slider>().value;

    /// <summary>Picks a and b; true when they left the board together.</summary>
    protected bool Join(Block a, Block b)
    {
        Click(a);
        Click(b);
        // A matched b has already left the board right after the second click.
        if (!b.OnBoard) return true;
        // A refused pick leaves b selected; clicking it again clears the selection so the next
        // Join starts fresh.
        if (b.IsSelected) Click(b);
        return false;
    }

    /// <summary>Joins every pair that the rules allow until only walls are left.</summary>
    protected void Solve()
    {
        // Capped at ten rounds so a board that cannot be cleared still ends the loop; walls never
        // pair and are not waited for.
        for (int round = 0; round < 10 && Board().Any(b => b.typeBlock != TypeBlock.Wall); round++)
        {
            List<Block> board = Board();
            // Both orders of each pair are tried because Pairs is one-sided for bomb/kit and
            // torch/frost; the OnBoard checks skip tiles removed earlier in the same round.
            foreach (Block a in board)
                foreach (Block b in board)
                    if (a != b && a.OnBoard && b.OnBoard && Pairs(a, b)) Join(a, b);
            // Gives removals and thaws time to finish before the next round reads the board.
            Run("wait 5");
        }
    }

    /// <summary>
    /// The pairing rules that RuleTests checks: a bomb with a kit, a torch with any frozen tile, or
    /// two alike tiles that are neither special nor frozen.
    /// </summary>
    static bool Pairs(Block a, Block b) =>
        (a.typeBlock == TypeBlock.Bomb && b.typeBlock == TypeBlock.DiffuseKit)
        || (a.typeBlock == TypeBlock.Tourch && b.IsFreeze)
        || (a.typeBlock == b.typeBlock && !a.IsSpecialBlock() && !a.IsFreeze && !b.IsFreeze);
}
