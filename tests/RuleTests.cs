/*
 * Pins the rules the job tests rest on. These cover which tiles pair, how a connecting path may
 * bend, the bomb countdown, star thresholds and time caps, unlocking, when rate-us asks, the
 * complete panel, escape on each screen, the utility helpers and two text effects. Many tests
 * build tiny boards with Levels so each rule is checked on a known layout. Others set fields or
 * slider values directly and then let a zero-second wait run one frame.
 */
using System.Linq;
using CyneVik.Utils;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests : GameTest
{
    [Fact]
    public void OnlyLikeUnfrozenTilesABombWithAKitOrATorchWithFrostPair()
    {
        // Each refused pair sits in its own row, and (2,4) is a tile that cannot be selected; the
        // eight non-empty cells must all stay on the board.
        Play(1, Levels(new[] { "15", "", "21", "", "6143" }));
        Assert.False(Join(At(0, 0), At(1, 0)));
        Assert.False(Join(At(0, 2), At(1, 2)));
        Assert.False(Join(At(0, 4), At(1, 4)));
        Click(At(2, 4));
        Assert.False(At(2, 4).IsSelected);
        Assert.Equal(8, Board().Count);

        // On shipped level 1, picking a tile of another kind moves the selection to it instead of
        // matching.
        Play(1);
        Block a = Board().First(), b = Board().First(x => x.typeBlock != a.typeBlock);
        Click(a);
        Click(b);
        Assert.False(a.IsSelected);
        Assert.True(b.IsSelected && a.OnBoard && b.OnBoard);
        Click(b);
        Assert.False(b.IsSelected);
    }

    [Theory]
    [InlineData("||100001", 2)]
    [InlineData("1|||000001", 3)]
    [InlineData("100004|||400001", 4)]
    [InlineData("100401|444444", 4)]
    [InlineData("|004|04140|004|000000000001", 0)]
    public void APathHasAtMostThreeSegmentsAndMayRunRoundTheBorder(string rows, int points)
    {
        // Rows are separated by '|'; points is the number of line points drawn, 0 when no path
        // exists. For example, "||100001" puts the two tiles on row 2 at columns 0 and 5 with
        // empty cells between, a straight line of 2 points.
        Play(1, Levels(rows.Split('|')));
        // Special tiles are left out, so the two plain tiles are joined in x order.
        Block[] tiles = Board().Where(b => !b.IsSpecialBlock()).OrderBy(b => b.blockPoint.point.x).ToArray();
        Assert.Equal(points > 0, Join(tiles[0], tiles[1]));
        Run("wait 0.5");
        Assert.Equal(points, VectorLine.Shown().Sum(line => line.Count));
        // Row 1 is full and column 3 of row 0 is taken, so the path leaves the grid beyond row 0
        // and its second point lies higher than row 0's world position.
        if (rows.StartsWith("100401"))
            Assert.True(VectorLine.Shown().Single()[1].y > gm.Grid2WorldCoord(new Point(0, 0)).y);
    }

    [Fact]
    public void TheBombCountdownStopsWhenPausedOrDefused()
    {
        Play(3);
        // Thirty paused seconds do not advance the countdown, which still reads 6 after resuming.
        Run("press Pause", "wait 30", "press Resume");
        Assert.Equal("6", Of(TypeBlock.Bomb).GetComponent<BombTimer>().timerText.text);
        // Defusing both bombs of shipped level 3 stops the countdown: no explosion follows, and
        // the ticking source is muted.
        Assert.True(Join(At(2, 1), At(2, 3)));
        Assert.True(Join(At(9, 1), At(9, 3)));
        Run("wait 70");
        Assert.Equal(GameState.Playing, gm.gameState);
        Assert.DoesNotContain("explosion", output.ToString());
        Assert.True(gm.bombTimer.mute);
    }

    [Fact]
    public void StarsGoOutBelowTheirThresholdsAndBonusTimeCannotWinOneBack()
    {
        Play(1);
        Slider slider = gm.timerStars.GetComponent<Slider>();
        // Just above the 50 threshold two stars remain; draining for 0.1 seconds crosses it and
        // one star goes out.
        slider.value = 50.05f;
        Run("wait 0");
        Assert.Equal(2, gm.timerStars.GetCountStar());
        Run("wait 0.1");
        Assert.Equal(1, gm.timerStars.GetCountStar());
        // Each addition of 40 stops at the first threshold above its start: 60 stops at 80, 30 at
        // 50, 20 at 25, and 90 at the slider's 100. Bonus time therefore cannot win back a lost
        // star.
        foreach (var (from, to) in new[] { (60f, 80f), (30f, 50f), (20f, 25f), (90f, 100f) })
        {
            slider.value = from;
            gm.timerStars.AddTime(40);
            Assert.Equal(to, slider.value);
        }
        // Taking away more than is left stops the bar at 0.
        gm.timerStars.AddTime(-200);
        Assert.Equal(0, slider.value);
    }

    [Fact]
    public void UnlockingTheNextLevelStopsAtTheLast()
    {
        Start(null);
        Assert.True(LevelManager.Instance.IsUnlockedLevel(0));
        // With level 0 selected, the default call unlocks index 1 and leaves the selection at 0.
        LevelManager.Instance.UnlockNextLevel();
        Assert.True(LevelManager.Instance.IsUnlockedLevel(1));
        Assert.Equal(0, PlayerPrefsX.GetInt("selectedLevel"));
        PlayerPrefsX.SetInt("selectedLevel", 4);
        // With the last index selected, passing true keeps the selection at 4 and unlocks index 4
        // without opening index 3.
        LevelManager.Instance.UnlockNextLevel(true);
        Assert.Equal(4, PlayerPrefsX.GetInt("selectedLevel"));
        Assert.False(LevelManager.Instance.IsUnlockedLevel(3));
        Assert.True(LevelManager.Instance.IsUnlockedLevel(4));
    }

    [Fact]
    public void RateUsSkipsTheListedLevelsAndStopsOnceRated()
    {
        Start(null);
        // With the prompt due on every level, level 0 still does not ask while level 1 does.
        gm.eachRateUsLevel = 1;
        foreach (var (level, asks) in new[] { (0, false), (1, true) })
        {
            PlayerPrefsX.SetInt("selectedLevel", level);
            gm.OpenInGamePanel();
            Assert.Equal(asks, gm.rateUsPanel.activeSelf);
        }
        // Once the player has rated, the panel stays closed even on a level that asked before.
        Run("press Rate");
        gm.OpenInGamePanel();
        Assert.False(gm.rateUsPanel.activeSelf);
    }

    [Fact]
    public void OnlyTheFirstFinishOfTheLastLevelOpensTheCompletePanel()
    {
        string levels = Levels(new[] { "11" }, new[] { "11" });
        // Both levels hold a single pair; the second is the last, so its first finish opens the
        // complete panel and saves three stars for index 1.
        Play(2, levels);
        Solve();
        Assert.True(gm.completeGamePanel.activeSelf);
        Assert.False(gm.finishDialogPanel.activeSelf);
        Assert.Equal(3, LevelManager.Instance.GetCountStars(1));
        // Finishing the last level a second time shows the ordinary finish dialog.
        Run("press Menu", "press Play", "level 2");
        Solve();
        Assert.True(gm.finishDialogPanel.activeSelf);
        Assert.False(gm.completeGamePanel.activeSelf);
    }

    [Fact]
    public void EscapeGoesBackOnEachScreenAndIsIgnoredOnResults()
    {
        Start(null);
        Run("press Play", "escape");
        Assert.Equal(GameState.MainMenu, gm.gameState);
        Run("press Play", "level 1", "escape");
        Assert.Equal(GameState.Pause, gm.gameState);
        Run("escape");
        Assert.Equal(GameState.Playing, gm.gameState);
        Run("press Help", "escape");
        Assert.Equal(GameState.Playing, gm.gameState);
        // Opened directly; escape closes it and leaves the time scale at 1.
        gm.OpenRateUsPanel();
        Run("escape");
        Assert.Equal(GameState.Playing, gm.gameState);
        Assert.Equal(1, Time.timeScale);
        gm.OpenLosePanel();
        Run("escape");
        // On the lose and finish panels escape does nothing.
        Assert.Equal(GameState.Lose, gm.gameState);
        Run("press Restart");
        Solve();
        Run("escape");
        Assert.Equal(GameState.Finish, gm.gameState);
    }

    [Fact]
    public void NamesGiveTheirNumbersShuffleKeepsTheItemsAndUnknownSymbolsAreEmpty()
    {
        // The digits in a name give its number, and a name without digits gives 0.
        Assert.Equal(12, Utils.ExtractNumber("Block12(Clone)"));
        Assert.Equal(0, Utils.ExtractNumber("Wall"));
        // Seeded so the shuffle order is repeatable.
        Random.InitState(1);
        int[] items = Enumerable.Range(0, 20).ToArray();
        // Shuffles a copy, so items stays in order for the comparisons.
        int[] shuffled = Utils.Shuffle(items.ToArray());
        Assert.NotEqual(items, shuffled);
        Assert.Equal(items, shuffled.OrderBy(i => i));
        Start(null);
        // Characters '0' through '6' map to 0 through 6, and any other character maps to 0.
        Assert.Equal(Enumerable.Range(0, 7), "0123456".Select(global::Levels.Instance.SymbolToState));
        Assert.Equal(0, global::Levels.Instance.SymbolToState('x'));
    }

    [Fact]
    public void GradientShadesBottomToTopAndNicerOutlineScalesWithBestFit()
    {
        Start(null);
        var go = new GameObject("Effects");
        go.AddComponent<RectTransform>().sizeDelta = new Vector2(10, 20);
        var text = go.AddComponent<Text>();
        // Half alpha, to see how the effects carry the text's own alpha.
        text.color = new Color(1, 1, 1, 0.5f);
        go.AddComponent<Gradient>();
        Run("wait 0");
        // The six vertices go from black at the bottom to white at the top.
        Assert.Equal(new[] { 0, 255, 255, 255, 0, 0 }, text.vertices.Select(v => (int)v.color.r));

        go.GetComponent<Gradient>().enabled = false;
        var outline = go.AddComponent<NicerOutline>();
        text.resizeTextForBestFit = true;
        text.resizeTextMaxSize = 41;
        text.cachedTextGenerator.fontSizeUsedForBestFit = 20;
        // NicerOutline rewrites this distance in the next frame, turning the x of 1000 into 600
        // while keeping y.
        outline.effectDistance = new Vector2(1000, -2);
        Run("wait 0");
        Assert.Equal(new Vector2(600, -2), outline.effectDistance);
        // Adding half of the 10 by 20 rect to every sixth vertex gives each copy's offset. The
        // first copy sits at (300, -1), half of the 600 and -2 distances, and the ninth copy is
        // unshifted.
        var offsets = text.vertices.Where((v, i) => i % 6 == 0).Select(v => (v.position.x + 5, v.position.y + 10)).ToArray();
        Assert.Equal(new[] { (300f, -1f), (300f, 1f), (-300f, -1f), (-300f, 1f), (300f, 0f), (-300f, 0f), (0f, -1f), (0f, 1f), (0f, 0f) }, offsets);
        // The first copy's alpha is 64, below the text's own half alpha.
        Assert.Equal(64, text.vertices[0].color.a);
    }
}
