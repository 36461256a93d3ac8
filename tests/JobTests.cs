/*
 * Plays each feature end to end through the host's text commands: menus, level select, matching,
 * bombs, torches, shuffling, the timer and its stars, dialogs, rate-us prompts, sound switches and
 * quitting. Each test checks game state, panels, saved preferences or the printed console log.
 * Most tests open a level with Play, which turns on god mode and closes any how-to-play or rate-us
 * window first. The rest call Start and press through the menus themselves, so locks and
 * first-time windows stay in effect.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using CyneVik.Utils;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;
using Xunit;

/// <summary>One test a job, as the player plays it through the host.</summary>
public class JobTests : GameTest
{
    /// <summary>
    /// Level items are the select container's children in order, so n counts from 1.
    /// </summary>
    Transform Item(int n) => gm.selectLevelContainer.GetChild(n - 1);
    AudioSource Music => MusicManager.Instance.transform.FindChild("Music").GetComponent<AudioSource>();

    [Fact]
    public void StartShowsTheMainMenuWithMusic()
    {
        Start(null);
        Assert.Equal(GameState.MainMenu, gm.gameState);
        Assert.True(gm.mainMenuPanel.activeSelf);
        Assert.False(gm.selecteLevelPanel.activeSelf || gm.inGamePanel.activeSelf || gm.pauseDialogPanel.activeSelf);
        // Played sounds show up as "sound:" lines in the captured console output.
        Assert.Contains("sound: musicMain (looping)", output.ToString());
    }

    [Fact]
    public void LevelSelectListsTheLevelsWithTheirLocksAndStars()
    {
        // Level 1 is saved with two stars, so its item shows two gold stars and one unlit star.
        Start(null, "starInfoOnLevel_0=2");
        Run("press Play");
        Assert.Equal(GameState.SelectLevel, gm.gameState);
        Assert.Equal(5, gm.selectLevelContainer.childCount);
        Assert.True(Item(1).FindChild("Unlocked").gameObject.activeSelf);
        // Without god mode only the first level is unlocked, and a locked item shows its number.
        Assert.True(Item(2).FindChild("Locked").gameObject.activeSelf);
        Assert.Equal("2", Item(2).FindChild("Locked").FindChild("Number").GetComponent<Text>().text);
        var stars = Item(1).GetComponent<LevelItemPrefab>().stars;
        Assert.Equal(new[] { true, true, false }, stars.Select(s => s.color == Scene.namedColors["gold"]));
        Assert.True(gm.rateUsButtonInSelectLevel.activeSelf);
        Run("press Back");
        Assert.Equal(GameState.MainMenu, gm.gameState);
        // Escape on the level list acts like Back.
        Run("press Play", "escape");
        Assert.True(gm.mainMenuPanel.activeSelf);
    }

    [Fact]
    public void AnUnlockedItemOpensItsBoardAndALockedOneDoesNothing()
    {
        Start(null);
        // Level 2 is still locked, so choosing it leaves the list open.
        Run("press Play", "level 2");
        Assert.Equal(GameState.SelectLevel, gm.gameState);
        Run("level 1");
        Assert.Equal(GameState.Playing, gm.gameState);
        Assert.Equal("1", gm.levelNumberText.text);
        // Just after opening, the time bar is still at its full value of about 100.
        Assert.True(Timer > 99.9f);
        var kinds = Board().GroupBy(b => b.typeBlock).ToList();
        Assert.Equal(8, Board().Count);
        Assert.Equal(2, kinds.Count);
        // Each tile kind appears an even number of times, so the board can be cleared.
        Assert.All(kinds, k => Assert.Equal(0, k.Count() % 2));
    }

    [Fact]
    public void MatchingAPairRemovesItDrawsTheLineAndAddsTime()
    {
        Play(1);
        // Waiting first lowers the bar, so the bonus time is not cut off at the slider's top of
        // 100.
        Run("wait 30");
        float before = Timer;
        // Tries each like partner until Join actually removes the pair, since a like tile may have
        // no clear path.
        Block a = Board().First(), b = Board().Skip(1).First(x => x.typeBlock == a.typeBlock && Join(a, x));
        Run("wait 0.3");
        Assert.False(a.OnBoard || b.OnBoard);
        // While the match is shown, exactly one line of at least two points is drawn.
        Assert.True(VectorLine.Shown().Single().Count >= 2);
        Run("wait 2");
        // Each line is handed to the line manager with a timed destroy, so two seconds later none
        // are shown.
        Assert.Empty(VectorLine.Shown());
        Assert.Equal(before + 4 - 71 / 30f, Timer, 0.1);
    }

    [Fact]
    public void ABombJoinedToAKitIsDefusedWithTheKitsSound()
    {
        Play(3);
        // In shipped level 3 the bomb is at (2,1) and the kit at (2,3).
        Block bomb = At(2, 1), kit = At(2, 3);
        Assert.True(Join(bomb, kit));
        Run("wait 2");
        Assert.Contains("sound: diffuseKitAudio", output.ToString());
        Assert.False(bomb.OnBoard || kit.OnBoard);
    }

    [Fact]
    public void ATorchThawsAFrozenTile()
    {
        Play(4);
        Block frozen = At(2, 1), torch = At(2, 3);
        Assert.True(frozen.IsFreeze);
        // The frozen tile is picked first; the torch is the second pick and is the tile that
        // leaves the board.
        Click(frozen);
        Click(torch);
        Run("wait 5");
        Assert.False(torch.OnBoard);
        Assert.True(frozen.OnBoard);
        Assert.False(frozen.IsFreeze);
        // Once thawed, the tile pairs with a like tile as usual.
        Assert.Contains(Board(), b => b != frozen && b.typeBlock == frozen.typeBlock && Join(frozen, b));
    }

    [Fact]
    public void TheBombsTickThenExplodeAndTheLevelIsLost()
    {
        Play(3);
        Run("wait 10.1");
        // After 10.1 seconds the bomb's counter reads 5, and the ticking source is audible and
        // unmuted.
        Assert.Equal("5", Of(TypeBlock.Bomb).GetComponent<BombTimer>().timerText.text);
        Assert.True(gm.bombTimer.volume > 0.1f && !gm.bombTimer.mute);
        // Long after the countdown ends, the bombs are gone and the explosion is heard; the lose
        // panel follows a second later.
        Run("wait 50");
        Assert.DoesNotContain(Board(), b => b.typeBlock == TypeBlock.Bomb);
        Assert.Contains("sound: explosionAudio", output.ToString());
        Run("wait 1.1");
        Assert.Equal(GameState.Lose, gm.gameState);
        Assert.True(gm.losePanel.activeSelf);
    }

    [Fact]
    public void TheTimerDrainsAndTheStarsGoOut()
    {
        Play(1);
        Run("wait 21");
        // In 21 seconds the bar drains from 100 to 79, which costs one star and greys the third.
        Assert.Equal(79, Timer, 0);
        Assert.Equal(2, gm.timerStars.GetCountStar());
        Assert.Equal(Scene.namedColors["grey"], gm.timerStars.star3.color);
    }

    [Fact]
    public void ShuffleMovesTheTilesKeepsTheFrostAndCostsTime()
    {
        Play(4);
        // Records each block's cell before the shuffle, looked up afterwards by the same block
        // object.
        var before = Board().ToDictionary(b => b, b => b.blockPoint);
        var frozenCells = Board().Where(b => b.IsFreeze).Select(b => b.blockPoint).ToList();
        float time = Timer;
        Run("press Shuffle");
        // A shuffle costs five units of time.
        Assert.Equal(time - 5, Timer, 0.1);
        Assert.Contains(Board(), b => before[b] != b.blockPoint);
        // Special tiles stay in their cells; only plain tiles move.
        Assert.All(Board().Where(b => b.IsSpecialBlock()), b => Assert.Equal(before[b], b.blockPoint));
        // The frozen cells are the same before and after, compared in x order.
        Assert.Equal(frozenCells.OrderBy(p => p.point.x), Board().Where(b => b.IsFreeze).Select(b => b.blockPoint).OrderBy(p => p.point.x));
    }

    [Fact]
    public void TheLastPairOpensTheFinishPanelAndNextOpensTheNextLevel()
    {
        Start(null);
        Run("press Play", "level 1");
        // No god mode here, so solving also shows that level 1 clears under the normal rules.
        Solve();
        Assert.Equal(GameState.Finish, gm.gameState);
        Assert.All(gm.starsFinish, s => Assert.True(s.activeSelf));
        // Stars are saved under the level's zero-based index, so level 1 uses starInfoOnLevel_0.
        Assert.Equal(3, PlayerPrefs.GetInt("starInfoOnLevel_0"));
        // IsUnlockedLevel counts from 0, so 1 is the second level.
        Assert.True(LevelManager.Instance.IsUnlockedLevel(1));
        Run("press Next");
        Assert.Equal("2", gm.levelNumberText.text);
        Assert.Contains(Board(), b => b.typeBlock == TypeBlock.Wall);
    }

    [Fact]
    public void TheDialogButtonsDoWhatTheySay()
    {
        Play(1);
        Block picked = Board().First();
        Click(picked);
        Run("press Pause");
        // Pausing stops game time by setting the time scale to 0.
        Assert.Equal(0, Time.timeScale);
        Run("press Resume");
        Assert.Equal(GameState.Playing, gm.gameState);
        Run("press Help");
        Assert.True(gm.howToPlayPanel.activeSelf);
        Assert.Contains("sound: showHelpDialog", output.ToString());
        Run("press Close", "press Pause", "press Restart");
        // Restart rebuilds the board, so the clicked block is destroyed and Unity's object test
        // reads false.
        Assert.False(picked);
        Assert.Equal(8, Board().Count);
        Run("press Pause", "press Levels");
        Assert.Equal(GameState.SelectLevel, gm.gameState);
        Run("level 1", "press Pause", "press Menu");
        Assert.Equal(GameState.MainMenu, gm.gameState);
        // Going back to the menu empties the level container.
        Assert.Equal(0, gm.levelContainer.childCount);
    }

    [Fact]
    public void TheHowToPlayWindowStopsTimeUntilItIsClosed()
    {
        Start(null, "godMode=1");
        // Opening level 3 shows a how-to-play window; the five seconds spent waiting there cost no
        // time.
        Run("press Play", "level 3", "wait 5");
        Assert.Equal(GameState.HintNewBlock, gm.gameState);
        Assert.True(HowToPlayManager.Instance.howToPlayWindows[0].window.activeSelf);
        Assert.Equal(100, Timer, 1);
        Run("press Close", "wait 1");
        Assert.Equal(GameState.Playing, gm.gameState);
        Assert.False(HowToPlayManager.Instance.howToPlayWindows[0].window.activeSelf);
        // Once the window is closed, the bar drains again and one second takes it to 99.
        Assert.Equal(99, Timer, 0);
    }

    [Fact]
    public void RateUsAsksOnTheFourthLevelUntilThePlayerRates()
    {
        Start(null, "godMode=1");
        // The store link printed below is built from this identifier.
        Application.identifier = "game.id";
        Run("press Play", "level 4");
        Assert.Equal(GameState.HintNewBlock, gm.gameState);
        Assert.True(gm.rateUsPanel.activeSelf);
        Run("press Later");
        Assert.Equal(GameState.Playing, gm.gameState);
        // Level 4 asks again because the player only chose Later.
        Run("press Pause", "press Levels", "level 4", "press Rate");
        Assert.Contains("open: http://play.google.com/store/apps/details?id=game.id", output.ToString());
        Run("press Close", "press Pause", "press Levels");
        // After rating, the list hides its rate button and level 4 no longer asks.
        Assert.False(gm.rateUsButtonInSelectLevel.activeSelf);
        Run("level 4");
        Assert.False(gm.rateUsPanel.activeSelf);
        Run("press Close", "press Pause", "press Menu", "press MoreGames");
        Assert.Contains("open: http://play.google.com/store/search?q=pub:", output.ToString());
    }

    [Fact]
    public void TheSwitchesAreSavedHeardAndFollowedByEachOther()
    {
        Start(null);
        Run("press Sound", "press Music", "press Play");
        // Sound off sets the listener volume to 0, and music off sets the music source's volume to
        // 0.
        Assert.Equal(0, AudioListener.volume);
        Assert.Equal(0, Music.volume);
        // Records the log length before the level opens, so only later output is searched.
        int heard = output.ToString().Length;
        Run("level 1", "press Pause");
        Assert.DoesNotContain("sound:", output.ToString().Substring(heard));
        Assert.False(gm.pauseDialogPanel.transform.FindChild("Sound").GetComponent<Toggle>().isOn);
        Assert.False(gm.pauseDialogPanel.transform.FindChild("Music").GetComponent<Toggle>().isOn);
        // Saving writes the prefs file, whose lines are fed to a second start to prove the
        // switches persist.
        PlayerPrefs.Save();
        Start(null, File.ReadAllLines(prefs));
        Assert.Equal(0, AudioListener.volume);
        Assert.False(gm.mainMenuPanel.transform.FindChild("Music").GetComponent<Toggle>().isOn);
    }

    [Fact]
    public void EscapeOnTheMainMenuShowsTheAdThenQuitsAndSaves()
    {
        Start(null, "starInfoOnLevel_0=1");
        Run("escape");
        Assert.Contains("ad: before quit", output.ToString());
        Assert.True(Application.quitRequested);
        // The quit path saves preferences, so the starting star value is found in the file.
        Assert.Contains("starInfoOnLevel_0=1", File.ReadAllLines(prefs));
    }

    [Fact]
    public void GodModeUnlocksEveryLevel()
    {
        Start(null, "godMode=1");
        Run("press Play");
        Assert.All(Enumerable.Range(1, 5), n => Assert.True(Item(n).FindChild("Unlocked").gameObject.activeSelf));
    }

    [Fact]
    public void TheTitleIsShadedAndOutlined()
    {
        Start(null);
        var title = gm.mainMenuPanel.transform.FindChild("Title").GetComponent<Text>();
        Assert.Equal(6 * 9, title.vertices.Count);
        // Takes the last vertex above the centre and the last one below it to check the vertical
        // shading.
        UIVertex top = title.vertices.Last(v => v.position.y > 0), bottom = title.vertices.Last(v => v.position.y < 0);
        Assert.Equal(Color.white, (Color)top.color);
        Assert.Equal(Color.black, (Color)bottom.color);
        Assert.Equal(6 * 8, title.vertices.Count(v => v.color.a == 128));
    }

    [Fact]
    public void ThePublicCallsNothingInTheSceneMakesStillWork()
    {
        Play(2);
        gm.blockSimple = gm.blockSimple.Reverse().ToArray();
        // DoSortFrames is private, so reflection calls it; it puts the reversed sprites back in
        // name order.
        typeof(GameplayManager).GetMethod("DoSortFrames", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(gm, null);
        Assert.Equal("Block1", gm.blockSimple[0].name);
        Vector3 cell = gm.Grid2WorldCoord(new Point(1, 1));
        // Drawing gizmos must leave the grid-to-world mapping unchanged.
        gm.OnDrawGizmos();
        Assert.Equal(cell, gm.Grid2WorldCoord(new Point(1, 1)));
        Assert.Equal(4, global::Levels.Instance.SymbolToState('4'));
        Assert.Equal(3, LevelManager.Instance.GetCountUniqPair());
        Vector3 scale = gm.GetBlockScale(gm.spritesSimpleBlock[0]);
        // The scale is the width of one cell divided by 1.28.
        Assert.Equal((cell - gm.Grid2WorldCoord(new Point(0, 0))).x / 1.28f, scale.x, 3);
        Block block = Board().First(b => !b.IsSpecialBlock());
        block.SetType(TypeBlock.Block5);
        Assert.Equal("Block5", block.face.sprite.name);
        gm.HideAllBlocks();
        Assert.False(block.gameObject.activeSelf);
        SoundManager.Instance.PlayClock_1Sound();
        SoundManager.Instance.PlayClock_2Sound();
        // Carriage returns are stripped so the check holds with either line ending.
        Assert.Contains("sound: clock_1\nsound: clock_2", output.ToString().Replace("\r", ""));
        PlayerPrefsX.SetBool("musicOn", false);
        // With music switched off, fading out reaches 0 within 1.2 seconds; with it on, fading in
        // returns to full volume.
        MusicManager.Instance.FadeOut();
        Run("wait 1.2");
        Assert.Equal(0, Music.volume);
        PlayerPrefsX.SetBool("musicOn", true);
        MusicManager.Instance.FadeIn();
        Run("wait 1.2");
        Assert.Equal(1, Music.volume);
    }

    [Fact]
    public void TheSplashIsHiddenWhenTheSceneStarts()
    {
        Start(null);
        // The splash is hidden as soon as the scene starts.
        Assert.False(host.scene.canvas.FindChild("Splash").gameObject.activeSelf);
    }
}
