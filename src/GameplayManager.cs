/*
 * Runs a pair-matching board game in Unity. It switches UI panels by GameState and builds each
 * level from a column-major definition onto a grid of spawn points. Clicks in Update select blocks
 * in pairs, and CheckBlocksSelected removes a pair when CheckConnectBlock accepts the types and
 * CanConnect finds a path of at most three straight legs through empty cells or the empty ring
 * around the board. One of three coroutines then animates the line along that path and destroys
 * the blocks. Awake must run before any level loads, since Grid2WorldCoord and GetBlockScale use
 * the cell size it computes.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using CyneVik.GameConstructor;
using CyneVik.Utils;
using UnityEngine;
using UnityEngine.UI;
using Vectrosity;
using Random = UnityEngine.Random;

/// <summary>
/// States that decide what Escape does in Update and whether clicks and the bomb sound are
/// processed; only Playing lets blocks be selected.
/// </summary>
public enum GameState
{
    MainMenu, SelectLevel, Playing, Lose, Pause, Finish, HowTo, RateUs, HintNewBlock
}

public class GameplayManager : Singleton<GameplayManager>
{
    public GameState gameState;

    public LayerMask layerBlock;
    /// <summary>
    /// Number of spawn-point columns and rows built for every level; a level's own SizeX and SizeY
    /// must fit inside it, or GetSpawnPoint returns null for the missing cells.
    /// </summary>
    public Vector2 sizeGrid = new Vector2(12, 5);
    private Color color = Color.red;

    [Header("Prefabs and sprites")] 
    public Sprite[] spritesSimpleBlock;

    public GameObject levelItemPrefab;
    public GameObject[] blockSimple;
    public GameObject blockBomb;
    public GameObject blockDiffuseKit;
    public GameObject blockWall;
    public GameObject blockTourch;

    [Header("Grid")] 
    public Vector2 offsetTopLeft;

    public Vector2 offsetBottomRight;
    /// <summary>
    /// Cell width and height in world units, set in Awake from the camera view and the two offsets,
    /// and reused by Grid2WorldCoord, GetBlockScale and the gizmos.
    /// </summary>
    Vector2 cellsSize;
    /// <summary>
    /// World position of the grid's top-left corner; rows go downward from here.
    /// </summary>
    Vector2 startPostion;
    Vector2 endPosition;

    [Header("GUI")] public TimerStars timerStars;

    public GameObject mainMenuPanel;
    public GameObject selecteLevelPanel;
    public GameObject inGamePanel;
    public GameObject finishDialogPanel;
    public GameObject completeGamePanel;
    public GameObject pauseDialogPanel;
    public GameObject howToPlayPanel;
    public GameObject rateUsPanel;
    public GameObject losePanel;
    public GameObject rateUsButtonInSelectLevel;

    [Tooltip("Номер уровеня в окне игры")]
    public Text levelNumberText;

    public RectTransform selectLevelContainer;
    public Transform levelContainer;
    public GameObject[] starsFinish;

    [Header("Line")]
    public Texture lineTexture;

    /// <summary>
    /// Points of the last path found by CanConnect, kept as a field so CheckBlocksSelected can pass
    /// it to the connect coroutine right after the check.
    /// </summary>
    private List<Vector3> path;
    /// <summary>
    /// One marker per path point; CanConnect builds at most four points, so the coroutines need at
    /// least four entries here.
    /// </summary>
    public GameObject[] dotLine;

    [Header("Bomb config")] 
    public AudioSource bombTimer;

    /// <summary>
    /// Bomb sound volume progress from 0 to 1, raised by Update while bombs are on the board and
    /// reset by LoadSelectedLevel.
    /// </summary>
    private float volumeValue = 0f;

    /// <summary>
    /// Board with an extra empty ring: cell (x, y) is stored at [y + 1, x + 1], so rows 0 and sizeY
    /// + 1 and columns 0 and sizeX + 1 stay null and paths may run around the outside.
    /// </summary>
    Block[,] gridExtended;
    /// <summary>
    /// Frozen flag per cell, using the same +1 shift. The flag belongs to the cell rather than the
    /// block, so ShuffleBlocks freezes whichever block lands on a frozen cell.
    /// </summary>
    bool[,] gridFreezeExtended;

    List<Block> allBlocks = new();
    List<Block> allBombs = new();
    /// <summary>
    /// Holds zero, one or two blocks in click order; CheckBlocksSelected acts only when it reaches
    /// two.
    /// </summary>
    List<Block> blocksSelected = new List<Block>();

    List<BlockPoint> spawnBlockPoints;

    public float addingTimePerDeleteBlocks = 4f;
    /// <summary>
    /// Seconds taken off the timer by each paid shuffle.
    /// </summary>
    public float claimtTimePerShuffle = 5f;
    /// <summary>
    /// The rate prompt opens on level indexes that are multiples of this value; with 3, indexes 3,
    /// 6 and 9 qualify.
    /// </summary>
    public int eachRateUsLevel = 3;

    public float timerDuration = 60f;

    /// <summary>
    /// Bomb countdown steps left; LoadSelectedLevel resets it to 6 and TimerBombs lowers it by one
    /// per step.
    /// </summary>
    int timerLife = 6;

    [ContextMenu("Sort Frames by Number name")]
    void DoSortFrames()
    {
        // Sorts by the number inside each prefab name, so a name ending in 10 comes after one
        // ending in 2 instead of before it as plain text order would put it.
        System.Array.Sort(blockSimple, (GameObject a, GameObject b) =>
        {
            return Utils.ExtractNumber(a.name).CompareTo(Utils.ExtractNumber(b.name));
        });
    }

    void Awake()
    {
        // Maps the viewport corners to world space; the grid area is this view shrunk by
        // offsetTopLeft and offsetBottomRight.
        Vector2 topLeft = Camera.main.ViewportToWorldPoint(new Vector3(0, 1));
        Vector2 bottomRight = Camera.main.ViewportToWorldPoint(new Vector3(1, 0));
        startPostion = new Vector2(topLeft.x + offsetTopLeft.x, topLeft.y - offsetTopLeft.y);
        endPosition = new Vector2(bottomRight.x - offsetBottomRight.x, bottomRight.y + offsetBottomRight.y);
        float w = Vector2.Distance(startPostion, new Vector2(endPosition.x, startPostion.y));
        float h = Vector2.Distance(startPostion, new Vector2(startPostion.x, endPosition.y));
        // Splits the area evenly. Example: an area 12 units wide with sizeGrid.x of 12 gives cells
        // 1 unit wide.
        cellsSize = new Vector2(w / sizeGrid.x, h / sizeGrid.y);
    }

    void Start()
    {
        OpenMainMenu();
    }

    void Update()
    {
        // Escape steps back one level of UI. Lose, Finish and HintNewBlock have no case, so the
        // key does nothing there.
        if (Input.GetKeyUp(KeyCode.Escape))
        {
            switch (gameState)
            {
                case GameState.MainMenu:
                    WantToExit();
                    break;
                case GameState.SelectLevel:
                    OpenMainMenu();
                    break;
                case GameState.Playing:
                    OpenPausePanel();
                    break;
                case GameState.Pause:
                case GameState.HowTo:
                case GameState.RateUs:
                    ResumeGameButton();
                    break;
            }
        }

        // The bomb sound plays only while the game is running and a bomb is still on the board;
        // otherwise it is muted.
        if (allBombs != null)
        {
            if (gameState == GameState.Playing && GetActiveBomb() > 0)
            {
                bombTimer.mute = false;
                // Adds deltaTime / timerDuration each frame, so with timerDuration 60 the volume
                // reaches full after 60 seconds of play; Lerp holds it at 1 after that.
                volumeValue += 1f / timerDuration * Time.deltaTime;
                bombTimer.volume = Mathf.Lerp(0f, 1f, volumeValue);
            }
            else
            {
                bombTimer.mute = true;
            }
        }

        if (gameState != GameState.Playing)
            return;

        if (Input.GetMouseButtonDown(0))
        {
            // A ray with zero direction at the cursor's world point returns the collider under the
            // cursor.
            RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero,
                layerBlock);
            if (hit.collider != null)
            {
                Block sb = hit.collider.GetComponent<Block>();
                // The click sound plays even for a selectable block that is off the board, but
                // only blocks that are both selectable and on the board can be selected.
                if (sb.CanSelected)
                {
                    SoundManager.Instance.PlayClickBlockSound();
                }

                if (sb.CanSelected && sb.OnBoard)
                {
                    // A second click on an already selected block deselects it instead of pairing
                    // it with itself.
                    if (blocksSelected.Contains(sb))
                    {
                        sb.SetSelected(false);
                        blocksSelected.Remove(sb);
                    }
                    else
                    {
                        sb.SetSelected(true);
                        blocksSelected.Add(sb);
                        CheckBlocksSelected();
                    }
                }
            }
        }
    }

    public void OpenRateUsPanel()
    {
        // Stops scaled time, so WaitForSeconds in the running coroutines and the bomb countdown
        // freeze until the game resumes.
        Time.timeScale = 0f;
        gameState = GameState.RateUs;
        rateUsPanel.SetActive(true);
        pauseDialogPanel.SetActive(false);
        completeGamePanel.SetActive(false);
        finishDialogPanel.SetActive(false);
        losePanel.SetActive(false);
    }

    public void OpenMainMenu()
    {
        // Stops the bomb timer and any connect animation still running, so none of them acts on a
        // board that is about to be cleared.
        StopAllCoroutines();
        ClearLine();
        Time.timeScale = 1f;
        gameState = GameState.MainMenu;

        // Destroys the spawn points and the blocks parented under them from the last level.
        Utils.ClearChildTransforms(levelContainer);

        mainMenuPanel.SetActive(true);
        selecteLevelPanel.SetActive(false);
        inGamePanel.SetActive(false);
        pauseDialogPanel.SetActive(false);
        finishDialogPanel.SetActive(false);
        losePanel.SetActive(false);
        howToPlayPanel.SetActive(false);
        completeGamePanel.SetActive(false);
        rateUsPanel.SetActive(false);
        GameAnalytics.OnScreen("MainMenu");
    }

    public void OpenSelectLevelPanel()
    {
        StopAllCoroutines();
        ClearLine();
        
        GameAnalytics.OnLevelQuit();
        
        Time.timeScale = 1f;
        gameState = GameState.SelectLevel;
        
        Utils.ClearChildTransforms(levelContainer);

        // The rate button stays hidden after the player has chosen to rate once; RateUs stores
        // that choice.
        rateUsButtonInSelectLevel.SetActive(PlayerPrefsX.GetBool("rateUsLater", false) == false);
        selecteLevelPanel.SetActive(true);
        InitSelectLevelItems();
        mainMenuPanel.SetActive(false);
        inGamePanel.SetActive(false);
        pauseDialogPanel.SetActive(false);
        finishDialogPanel.SetActive(false);
        losePanel.SetActive(false);
        completeGamePanel.SetActive(false);
        howToPlayPanel.SetActive(false);
        rateUsPanel.SetActive(false);

        GameAnalytics.OnScreen("Level Select");
    }

    public void MoreGames()
    {
        Application.OpenURL($"http://play.google.com/store/search?q=pub:{Application.companyName}");
        GameAnalytics.OnButtonClicked("More games");
    }

    public void RateUs()
    {
        // Sets the flag before leaving, so neither the rate button nor the prompt in
        // OpenInGamePanel shows again.
        PlayerPrefsX.SetBool("rateUsLater", true);
        Application.OpenURL("http://play.google.com/store/apps/details?id=" + Application.identifier);
        GameAnalytics.OnButtonClicked("Rate us");
    }

    public void OpenInGamePanel()
    {
        Time.timeScale = 1f;
        gameState = GameState.Playing;
        var selectedLevel = PlayerPrefsX.GetInt("selectedLevel", 0);
        // Level indexes in this list never get the rate prompt, even when they are multiples of
        // eachRateUsLevel; index 0 would otherwise match because 0 % n is 0.
        int[] levelFirstTutorials = new int[] {0, 42, 52, 72};
        if (System.Array.IndexOf(levelFirstTutorials, selectedLevel) == -1 &&
            selectedLevel % eachRateUsLevel == 0 &&
            PlayerPrefsX.GetBool("rateUsLater", false) == false)
        {
            // Opening the prompt sets state RateUs and stops time, but the level below still
            // loads; Escape or the resume button switches it back to Playing.
            OpenRateUsPanel();
        }
        else
        {
            rateUsPanel.SetActive(false);
        }
        
        mainMenuPanel.SetActive(false);
        selecteLevelPanel.SetActive(false);
        pauseDialogPanel.SetActive(false);
        finishDialogPanel.SetActive(false);
        howToPlayPanel.SetActive(false);
        completeGamePanel.SetActive(false);
        losePanel.SetActive(false);
        
        // Loads the level while the prompt may be open, so the board is ready when the prompt
        // closes.
        LoadSelectedLevel();

        inGamePanel.SetActive(true);
    }

    public void OpenPausePanel()
    {
        gameState = GameState.Pause;
        Time.timeScale = 0f;
        pauseDialogPanel.SetActive(true);
        
        finishDialogPanel.SetActive(false);
        losePanel.SetActive(false);
        completeGamePanel.SetActive(false);
        howToPlayPanel.SetActive(false);
        rateUsPanel.SetActive(false);
    }

    public void OpenHowToPlayPanel()
    {
        gameState = GameState.HowTo;
        Time.timeScale = 0f;
        howToPlayPanel.SetActive(true);
        
        finishDialogPanel.SetActive(false);
        losePanel.SetActive(false);
        pauseDialogPanel.SetActive(false);
        rateUsPanel.SetActive(false);
        completeGamePanel.SetActive(false);
    }

    public void OpenLosePanel()
    {
        // The guard keeps a second call, such as one made when the timer also runs out, from
        // showing the ad and sound again.
        if (gameState != GameState.Lose)
        {
            GameAnalytics.OnLevelFail();

            AdManager.Instance.ShowVideoSkippableOrFull();

            gameState = GameState.Lose;
            Time.timeScale = 0f;
            losePanel.SetActive(true);
            howToPlayPanel.SetActive(false);
            pauseDialogPanel.SetActive(false);
            rateUsPanel.SetActive(false);
            completeGamePanel.SetActive(false);

            HowToPlayManager.Instance.HideAllWindow();
            
            SoundManager.Instance.PlayLoseSound();
        }
    }

    public void OpenFinishPanel()
    {
        // Same guard as the lose panel: a repeated call while already finished does nothing.
        if (gameState != GameState.Finish)
        {
            AdManager.Instance.ShowVideoSkippableOrFull();

            gameState = GameState.Finish;
            Time.timeScale = 0f;

            // savedStars is the best star count saved before this run. It is overwritten further
            // down only when the new result is higher.
            int selectedLevel = PlayerPrefsX.GetInt("selectedLevel", 0);
            int savedStars = LevelManager.Instance.GetCountStars(selectedLevel);

            // Stars come from the time left on timerStars at the moment of finishing.
            int countStars = timerStars.GetCountStar();
            
            GameAnalytics.OnLevelFinish(GameAnalytics.Data("stars", countStars));

            // The first time the last level is finished, the game-complete panel replaces the star
            // dialog. Later wins on that level fall to the else branch and show stars.
            if (selectedLevel + 1 == Levels.Instance.levels.Count && PlayerPrefsX.GetBool("isFinishGameLater", false) == false)
            {
                PlayerPrefsX.SetBool("isFinishGameLater", true);
                LevelManager.Instance.UnlockLevel(selectedLevel);
                completeGamePanel.SetActive(true);

                AppMetrica.Instance.ReportEvent("gameComplete");
            }
            else
            {
                // Hides all three stars first, then shows and replays the first countStars of
                // them; 2 stars shows indexes 0 and 1.
                for (int i = 0; i < 3; i++)
                {
                    starsFinish[i].SetActive(false);
                }

                for (int i = 0; i < countStars; i++)
                {
                    starsFinish[i].SetActive(true);
                    starsFinish[i].GetComponent<DOTweenAnimation>().DORestart();
                }

                // Passes false here; NextLevelButton passes true when the player moves on.
                LevelManager.Instance.UnlockNextLevel(false);
                finishDialogPanel.SetActive(true);
            }

            //level complete
            if (countStars > savedStars)
                LevelManager.Instance.SetCountStars(selectedLevel, countStars);

            howToPlayPanel.SetActive(false);
            pauseDialogPanel.SetActive(false);
            rateUsPanel.SetActive(false);
            losePanel.SetActive(false);

            HowToPlayManager.Instance.HideAllWindow();
            
            SoundManager.Instance.PlayFinishSound();
        }
    }

    public void WantToExit()
    {
        AdManager.Instance.ShowAdBeforeQuit();
    }

    public void RestartGame()
    {
        GameAnalytics.OnLevelRestart();
        
        // Tries to show an ad before the same level is rebuilt.
        AdManager.Instance.ShowVideoSkippableOrFull();
        
        Time.timeScale = 1f;
        gameState = GameState.Playing;
        pauseDialogPanel.SetActive(false);
        howToPlayPanel.SetActive(false);
        rateUsPanel.SetActive(false);
        completeGamePanel.SetActive(false);
        finishDialogPanel.SetActive(false);
        losePanel.SetActive(false);
        
        LoadSelectedLevel();
    }

    /// <summary>
    /// Does not reload or restart anything, so the board and coroutines go on from where time
    /// stopped.
    /// </summary>
    public void ResumeGameButton()
    {
        Time.timeScale = 1f;
        pauseDialogPanel.SetActive(false);
        howToPlayPanel.SetActive(false);
        rateUsPanel.SetActive(false);
        gameState = GameState.Playing;
    }

    public void NextLevelButton()
    {
        Time.timeScale = 1f;
        gameState = GameState.Playing;

        // Passes true, unlike the call made when the finish dialog opens.
        LevelManager.Instance.UnlockNextLevel(true);
        
        pauseDialogPanel.SetActive(false);
        howToPlayPanel.SetActive(false);
        finishDialogPanel.SetActive(false);
        completeGamePanel.SetActive(false);
        losePanel.SetActive(false);

        LoadSelectedLevel();
    }

    void ClearLine()
    {
        for (int i = 0; i < dotLine.Length; i++)
        {
            dotLine[i].SetActive(false);
        }

        // Looks up the scene object named "Connected line", the name given to every line built by
        // the connect coroutines, and hides it.
        GameObject connectedLine = GameObject.Find("Connected line");
        if (connectedLine != null)
            connectedLine.SetActive(false);
    }

    /// <summary>
    /// Shuffles the free blocks among the cells they hold. spendTime is false when
    /// LoadSelectedLevel calls this for the first layout, which skips the analytics event and the
    /// time penalty.
    /// </summary>
    public void ShuffleBlocks(bool spendTime = true)
    {
        if (spendTime)
        {
            GameAnalytics.OnLevelCustomEvent("ShuffleBlocks");
        }

        // Any selection is dropped, because the selected blocks may move to new cells.
        foreach (Block b in blocksSelected)
        {
            b.SetSelected(false);
        }

        blocksSelected = new List<Block>();
        List<BlockPoint> blockPointSaver = new List<BlockPoint>();
        List<Block> blocksSaver = new List<Block>();
        foreach (Block b in allBlocks)
        {
            // Only blocks on the board, flagged as shuffleable and not special move. Bombs, kits,
            // walls and torches are placed with canShuffle false and keep their cells.
            if (b.OnBoard && b.CanShuffled && !b.IsSpecialBlock())
            {
                blocksSaver.Add(b);
                blockPointSaver.Add(b.blockPoint);
            }
        }

        // Only the block order is shuffled; the list of points keeps its order, so block i goes to
        // the point that block i held before.
        blocksSaver = Utils.Shuffle(blocksSaver.ToArray()).ToList();

        for (int i = 0; i < blocksSaver.Count; i++)
        {
            // Reparents with worldPositionStays false and zeroes the local position, which snaps
            // the block onto its new point's center.
            blocksSaver[i].transform.SetParent(blockPointSaver[i].transform, false);
            blocksSaver[i].transform.localPosition = Vector3.zero;
            blocksSaver[i].blockPoint = blockPointSaver[i];

            Point point = blockPointSaver[i].point;

            // The block takes the frozen flag of its new cell, so a frozen cell stays frozen
            // whichever block lands there.
            if (gridFreezeExtended[point.y + 1, point.x + 1])
            {
                blocksSaver[i].FreezeBlock(false);
            }
            else
            {
                blocksSaver[i].UnfreezeBlock(false);
            }

            // Rewrites the grid entry so path checks see the block at its new cell.
            gridExtended[point.y + 1, point.x + 1] = blocksSaver[i];
        }

        blocksSelected = new List<Block>();
        for (int i = 0; i < allBlocks.Count; i++)
        {
            // Recomputes selectability for all blocks, since a block's neighbours may have
            // changed.
            allBlocks[i].UpdateCanSelectedStatus();
        }

        if (spendTime)
            timerStars.AddTime(-claimtTimePerShuffle);
    }

    /// <summary>
    /// Counts bombs still on the board; removed or defused bombs have OnBoard false.
    /// </summary>
    int GetActiveBomb()
    {
        int result = 0;
        for (int i = 0; i < allBombs.Count; i++)
        {
            if (allBombs[i].OnBoard)
            {
                result++;
            }
        }

        return result;
    }

    public void LoadSelectedLevel()
    {
        // Stops the old bomb timer and any connect animation before the lists they use are
        // replaced.
        StopAllCoroutines();
        ClearLine();
        
        HowToPlayManager.Instance.HideAllWindow();
        HowToPlayManager.Instance.OnLevelStart();

        allBlocks = new List<Block>();
        blocksSelected = new List<Block>();
        allBombs = new List<Block>();

        var currentLevel = PlayerPrefsX.GetInt("selectedLevel", 0);
        int sizeX = Levels.Instance.levels[currentLevel].SizeX;
        int sizeY = Levels.Instance.levels[currentLevel].SizeY;
        string[] levelDef = Levels.Instance.levels[currentLevel].levelDef;

        GameAnalytics.OnLevelStart(currentLevel);

        int uniqPair = Levels.Instance.levels[currentLevel].countUniqBlockPair;
        // A copy of the simple prefabs; prefabs are removed from it as pairs use them, so the
        // first uniqPair pairs all get different prefabs.
        List<GameObject> tempBlocks = blockSimple.ToList();

        var blockUsed = new GameObject[uniqPair];
        var countBlockUsed = 0;

        List<BlockPoint> pairs = new List<BlockPoint>();

        // Sized with two extra rows and columns for the empty border ring.
        gridExtended = new Block[sizeY + 2, sizeX + 2];
        gridFreezeExtended = new bool[sizeY + 2, sizeX + 2];

        levelNumberText.text = (currentLevel + 1).ToString();

        Utils.ClearChildTransforms(levelContainer);
        
        spawnBlockPoints = new List<BlockPoint>();
        // Spawn points always cover the full sizeGrid area, whatever size the level is; each gets
        // its grid coordinate and a world position from Grid2WorldCoord.
        for (int y = 0; y < sizeGrid.y; y++)
        {
            for (int x = 0; x < sizeGrid.x; x++)
            {
                Point point = new Point(x, y);
                GameObject bp = new GameObject("BlockPoint");
                bp.transform.position = Grid2WorldCoord(point);
                bp.transform.SetParent(levelContainer);
                // A new GameObject has no BlockPoint yet, so this check always adds the component.
                if (!bp.GetComponent<BlockPoint>())
                {
                    BlockPoint bps = bp.AddComponent<BlockPoint>();
                    bps.point = point;
                    spawnBlockPoints.Add(bps);
                }
            }
        }

        for (int y = 0; y < sizeY; y++)
        {
            for (int x = 0; x < sizeX; x++)
            {
                // The level definition is stored column by column. Example: with sizeY 5, cell x
                // 2, y 3 is entry 2 * 5 + 3 = 13.
                int indexCell = (x) * sizeY + y;
                BlockPoint spawnPoint = GetSpawnPoint(new Point(x, y));
                var blockType = levelDef[indexCell][0];

                // Cells matching the first symbol stay empty.
                if (blockType == Symbols.symbols[0])
                {
                    continue;
                }

                if (blockType == Symbols.symbols[1]) // default color
                {
                    // Plain and frozen cells are only recorded here; they get prefabs in pairs
                    // below, so every two recorded cells share a type and can match each other.
                    pairs.Add(spawnPoint);
                }
                else if (blockType == Symbols.symbols[2])
                {
                    InstantiateBlock(blockBomb, spawnPoint, false);
                }
                else if (blockType == Symbols.symbols[3])
                {
                    InstantiateBlock(blockDiffuseKit, spawnPoint, false);
                }
                else if (blockType == Symbols.symbols[4])
                {
                    InstantiateBlock(blockWall, spawnPoint, false);
                }
                else if (blockType == Symbols.symbols[5]) // frozen block
                {
                    pairs.Add(spawnPoint);
                }
                else if (blockType == Symbols.symbols[6])
                {
                    InstantiateBlock(blockTourch, spawnPoint, false);
                }
            }
        }

        // Takes recorded cells two at a time in recording order. Example with uniqPair 3 and six
        // pairs: pairs one to three each draw a new prefab and remove it from tempBlocks, while
        // pairs four to six pick at random among those three.
        for (int i = 0; i < pairs.Count; i += 2)
        {
            int randomID = Random.Range(0, countBlockUsed < uniqPair ? tempBlocks.Count : blockUsed.Length);

            GameObject blockObject = countBlockUsed < uniqPair ? tempBlocks[randomID] : blockUsed[randomID];

            var firstPoint = pairs[i].point;
            // Reads the cell's symbol again with the same column-major index, to tell whether this
            // cell was marked frozen.
            var firstBlockType = levelDef[firstPoint.x * sizeY + firstPoint.y][0];
            InstantiateBlock(blockObject, pairs[i], true, firstBlockType == Symbols.symbols[5]);
            
            var secondPoint = pairs[i + 1].point;
            var secondBlockType = levelDef[secondPoint.x * sizeY + secondPoint.y][0];
            InstantiateBlock(blockObject, pairs[i + 1], true, secondBlockType == Symbols.symbols[5]);

            if (countBlockUsed < uniqPair)
            {
                tempBlocks.RemoveAt(randomID);
                blockUsed[countBlockUsed] = blockObject;
                countBlockUsed++;
            }
        }

        foreach (var b in allBlocks)
        {
            b.UpdateCanSelectedStatus();
        }

        // The timer starts before the opening shuffle, which is free because ShuffleBlocks is
        // called with false.
        timerStars.StartTimer(Levels.Instance.levels[currentLevel]);
        // Scatters the pairs, which were placed in recording order, across their cells.
        ShuffleBlocks(false);

        if (allBombs.Count > 0)
        {
            timerLife = 6;
            for (int i = 0; i < allBombs.Count; i++)
            {
                allBombs[i].GetComponent<BombTimer>().ResetTimer();
            }

            // Splits the bomb time into equal steps: 60 seconds over 6 lives gives a tick every 10
            // seconds.
            float repeatTime = timerDuration / timerLife;

            StartCoroutine(TimerBombs(repeatTime));

            volumeValue = 0f;
            bombTimer.volume = 0f;
            bombTimer.Play();
        }
    }

    IEnumerator TimerBombs(float repeatTime)
    {
        yield return new WaitForSeconds(repeatTime);
        // Each tick lowers timerLife and updates every bomb's display. The loop ends when no bomb
        // is on the board or the state is no longer Playing at the check, so a level cleared of
        // bombs stops the countdown.
        while (GetActiveBomb() > 0 && gameState == GameState.Playing)
        {
            if (timerLife > 0)
            {
                timerLife--;
            }

            for (int i = 0; i < allBombs.Count; i++)
            {
                allBombs[i].GetComponent<BombTimer>().UpdateView(timerLife);
            }

            // At zero every bomb still on the board is destroyed and one explosion runs over all
            // their cell positions; the break then ends the countdown.
            if (timerLife <= 0)
            {
                var blocks2DestroyPosition = new List<Vector3>();
                for (int i = 0; i < allBombs.Count; i++)
                {
                    if (allBombs[i].OnBoard)
                    {
                        allBombs[i].DestroyBlock();
                        blocks2DestroyPosition.Add(Grid2WorldCoord(allBombs[i].blockPoint.point));
                    }
                }

                StartCoroutine(ExplosionManager.Instance.Explode(blocks2DestroyPosition));
                break;
            }

            yield return new WaitForSeconds(repeatTime);
        }

        yield return null;
    }

    /// <summary>
    /// The level counts as finished when nothing is left on the board but walls.
    /// </summary>
    bool IsFinishLevel()
    {
        foreach (Block b in allBlocks)
        {
            if (b.OnBoard && b.typeBlock != TypeBlock.Wall)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Animates the line from a defuse kit to a bomb, plays the kit's defuse trigger, then removes
    /// both blocks and adds time. CheckBlocksSelected has already set both blocks off the board, so
    /// isFinishConnect was worked out as if they were gone.
    /// </summary>
    IEnumerator DefuseBlock(List<Vector3> pathLine, Block bombBlock, Block diffuseKitBlock, bool isFinishConnect)
    {
        List<Block> blocks2delete = new List<Block>() {bombBlock, diffuseKitBlock};
        // Index 1 is removed before index 0 so the second removal still finds its element. This
        // runs before the first yield, so the list is empty when StartCoroutine returns.
        blocksSelected.RemoveAt(1);
        blocksSelected.RemoveAt(0);

        for (int i = 0; i < dotLine.Length; i++)
        {
            dotLine[i].SetActive(false);
        }

        for (int i = 0; i < pathLine.Count; i++)
        {
            // Keeps each point at most 0.5 units outside the grid, so a leg that runs through the
            // border ring is drawn just past the board edge.
            pathLine[i] = new Vector3(
                Mathf.Clamp(pathLine[i].x, startPostion.x - 0.5f, endPosition.x + 0.5f),
                Mathf.Clamp(pathLine[i].y, endPosition.y - 0.5f, startPostion.y + 0.5f)
            );
        }

        VectorLine newLine = new VectorLine("Connected line", pathLine, lineTexture, 15f, LineType.Continuous, Joins.Weld);
        newLine.color = GameConstructor.Instance.colorMaterialSelectedBlock;
        newLine.drawStart = 0;
        // Reveals the line one point every 0.1 seconds: drawEnd follows the point index and the
        // matching marker appears with it.
        for (int i = 0; i < pathLine.Count; i++)
        {
            dotLine[i].transform.position = pathLine[i];
            dotLine[i].SetActive(true);
            newLine.drawEnd = i;
            newLine.Draw3D();
            yield return new WaitForSeconds(0.1f);
        }

        diffuseKitBlock.GetComponent<Animator>().SetTrigger("Diffuse");
        yield return new WaitForSeconds(1.25f);

        foreach (Block b in blocks2delete)
        {
            b.DestroyBlock();
        }

        blocks2delete.Clear();

        timerStars.AddTime(addingTimePerDeleteBlocks);
        SoundManager.Instance.PlayRemovedBlock();

        // The line stays longer for longer paths: 4 points give max(0.3, 4 × 0.1 × 2) = 0.8
        // seconds, and 2 points give 0.4.
        float timDestroy = Mathf.Max(0.3f, pathLine.Count * 0.1f * 2f);
        VectorLine.lineManager.AddLine(newLine, transform, timDestroy);

        yield return new WaitForSeconds(timDestroy);

        for (int i = 0; i < dotLine.Length; i++)
        {
            dotLine[i].SetActive(false);
        }

        yield return new WaitForSeconds(1f);

        if (isFinishConnect)
        {
            OpenFinishPanel();
        }
    }

    /// <summary>
    /// Burns a frozen block free with a torch. Only the torch is removed; the frozen block stays on
    /// the board as a normal block.
    /// </summary>
    IEnumerator UnfreezeBlock(List<Vector3> pathLine, Block tourchBlock, Block unfreezingBlock)
    {
        blocksSelected.RemoveAt(1);
        blocksSelected.RemoveAt(0);

        // Clears the cell's frozen flag at once, so a shuffle during the animation does not freeze
        // the block again.
        gridFreezeExtended[unfreezingBlock.blockPoint.point.y + 1, unfreezingBlock.blockPoint.point.x + 1] = false;

        for (int i = 0; i < dotLine.Length; i++)
        {
            dotLine[i].SetActive(false);
        }

        for (int i = 0; i < pathLine.Count; i++)
        {
            pathLine[i] = new Vector3(
                Mathf.Clamp(pathLine[i].x, startPostion.x - 0.5f, endPosition.x + 0.5f),
                Mathf.Clamp(pathLine[i].y, endPosition.y - 0.5f, startPostion.y + 0.5f)
            );
        }

        VectorLine newLine = new VectorLine("Connected line", pathLine, lineTexture, 15f, LineType.Continuous, Joins.Weld);
        newLine.color = GameConstructor.Instance.colorMaterialSelectedBlock;
        newLine.drawStart = 0;

        for (int i = 0; i < pathLine.Count; i++)
        {
            dotLine[i].transform.position = pathLine[i];
            dotLine[i].SetActive(true);
            newLine.drawEnd = i;
            newLine.Draw3D();
            yield return new WaitForSeconds(0.1f);
        }

        // Waits 2 seconds for the fire animation before unfreezing, then 2 more before the torch
        // goes.
        tourchBlock.GetComponent<Animator>().SetTrigger("PlayFire");
        yield return new WaitForSeconds(2f);

        SoundManager.Instance.PlayUnfreezeSound();
        unfreezingBlock.UnfreezeBlock(true);

        yield return new WaitForSeconds(2f);

        tourchBlock.DestroyBlock();

        timerStars.AddTime(addingTimePerDeleteBlocks);
        SoundManager.Instance.PlayRemovedBlock();

        float timDestroy = Mathf.Max(0.3f, pathLine.Count * 0.1f * 2f);
        VectorLine.lineManager.AddLine(newLine, transform, timDestroy);

        yield return new WaitForSeconds(timDestroy);

        for (int i = 0; i < dotLine.Length; i++)
        {
            dotLine[i].SetActive(false);
        }
    }

    /// <summary>
    /// Plain match: draws the path, removes both selected blocks, adds time, then opens the finish
    /// panel if the last pair was removed.
    /// </summary>
    IEnumerator SimpleConnect(List<Vector3> pathLine, bool isFinishConnect)
    {
        // Copies both selected blocks before they are removed from the selection list.
        List<Block> blocks2delete = new List<Block>() {blocksSelected[0], blocksSelected[1]};

        blocksSelected.RemoveAt(1);
        blocksSelected.RemoveAt(0);

        for (int i = 0; i < dotLine.Length; i++)
        {
            dotLine[i].SetActive(false);
        }

        for (int i = 0; i < pathLine.Count; i++)
        {
            pathLine[i] = new Vector3(
                Mathf.Clamp(pathLine[i].x, startPostion.x - 0.5f, endPosition.x + 0.5f),
                Mathf.Clamp(pathLine[i].y, endPosition.y - 0.5f, startPostion.y + 0.5f)
            );
        }

        VectorLine newLine = new VectorLine("Connected line", pathLine, lineTexture, 15f, LineType.Continuous, Joins.Weld);
        newLine.color = GameConstructor.Instance.colorMaterialSelectedBlock;
        newLine.drawStart = 0;

        for (int i = 0; i < pathLine.Count; i++)
        {
            dotLine[i].transform.position = pathLine[i];
            dotLine[i].SetActive(true);
            newLine.drawEnd = i;
            newLine.Draw3D();
            yield return new WaitForSeconds(0.1f);
        }

        foreach (Block b in blocks2delete)
        {
            b.DestroyBlock();
        }

        timerStars.AddTime(addingTimePerDeleteBlocks);
        SoundManager.Instance.PlayRemovedBlock();

        blocks2delete.Clear();

        float timDestroy = Mathf.Max(0.3f, pathLine.Count * 0.1f * 2f);
        VectorLine.lineManager.AddLine(newLine, transform, timDestroy);

        yield return new WaitForSeconds(timDestroy);

        for (int i = 0; i < dotLine.Length; i++)
        {
            dotLine[i].SetActive(false);
        }

        yield return new WaitForSeconds(1f);

        if (isFinishConnect)
        {
            OpenFinishPanel();
        }
    }

    /// <summary>
    /// Linear search over the spawn points by grid coordinate; returns null when the coordinate is
    /// outside sizeGrid.
    /// </summary>
    BlockPoint GetSpawnPoint(Point point)
    {
        for (int i = 0; i < spawnBlockPoints.Count; i++)
        {
            if (spawnBlockPoints[i].point.Equals(point))
            {
                return spawnBlockPoints[i];
            }
        }

        return null;
    }

    void InstantiateBlock(GameObject prefabBlock, BlockPoint blockPoint, bool canShuffle, bool isFreeze = false)
    {
        // Parents the new block to its spawn point with its local position kept at zero, which
        // places it on the cell center.
        var go = Instantiate(prefabBlock, Vector3.zero, Quaternion.identity);
        go.transform.SetParent(blockPoint.transform, false);
        Block sb = go.GetComponent<Block>();
        sb.blockPoint = blockPoint;
        sb.OnBoard = true;
        sb.CanShuffled = canShuffle;

        if (isFreeze)
        {
            sb.FreezeBlock(false);
        }
        else
        {
            sb.UnfreezeBlock(false);
        }

        // Bombs also go in allBombs, which drives the countdown, the sound and the finish check
        // through GetActiveBomb.
        if (sb.typeBlock == TypeBlock.Bomb)
        {
            allBombs.Add(sb);
        }

        allBlocks.Add(sb);
        gridExtended[blockPoint.point.y + 1, blockPoint.point.x + 1] = sb;

        // Overwrites the cell's frozen flag, so the cell keeps this state for every later shuffle.
        gridFreezeExtended[blockPoint.point.y + 1, blockPoint.point.x + 1] = isFreeze;
    }

    private void InitSelectLevelItems()
    {
        // Clears the old items first so repeated visits do not stack duplicates.
        Utils.ClearChildTransforms(selectLevelContainer);

        for (int i = 0; i < Levels.Instance.levels.Count; i++)
        {
            GameObject go = Instantiate(levelItemPrefab, Vector3.zero, Quaternion.identity);
            go.transform.SetParent(selectLevelContainer, false);
            go.GetComponent<LevelItemPrefab>().UpdateInfo(i);
        }
    }

    private void CheckBlocksSelected()
    {
        if (blocksSelected.Count == 2)
        {
            // A pair is accepted only when the types fit and a path exists; CanConnect also fills
            // the path field read below.
            if (CheckConnectBlock(blocksSelected[0], blocksSelected[1]) &&
                CanConnect(blocksSelected[0].blockPoint, blocksSelected[1].blockPoint))
            {
                ClearLine();

                // Checks unfreeze first, then defuse, then a plain match. Blocks are set off the
                // board before each coroutine starts, so IsFinishLevel and later path checks treat
                // their cells as empty at once.
                if (IsUnfreezeCommand(blocksSelected[0], blocksSelected[1]))
                {
                    Block tourchFireBlock = blocksSelected[0].typeBlock == TypeBlock.Tourch
                        ? blocksSelected[0]
                        : blocksSelected[1];
                    Block frozenBlock = blocksSelected[0].IsFreeze
                        ? blocksSelected[0]
                        : blocksSelected[1];
                    // Only the torch leaves the board here; the frozen block stays and becomes a
                    // normal block later in UnfreezeBlock.
                    tourchFireBlock.OnBoard = false;
                    
                    StartCoroutine(UnfreezeBlock(path, tourchFireBlock, frozenBlock));
                }
                else if (IsDiffuseCommand(blocksSelected[0], blocksSelected[1]))
                {
                    blocksSelected[0].OnBoard = false;
                    blocksSelected[1].OnBoard = false;

                    Block bombBlock = blocksSelected[0].typeBlock == TypeBlock.Bomb
                        ? blocksSelected[0]
                        : blocksSelected[1];

                    Block diffuseKitBlock = blocksSelected[0].typeBlock == TypeBlock.DiffuseKit
                        ? blocksSelected[0]
                        : blocksSelected[1];

                    StartCoroutine(DefuseBlock(path, bombBlock, diffuseKitBlock, IsFinishLevel()));
                }
                else
                {
                    blocksSelected[0].OnBoard = false;
                    blocksSelected[1].OnBoard = false;

                    StartCoroutine(SimpleConnect(path, IsFinishLevel()));
                }
            }
            else
            {
                // On a failed match the first block is dropped and the newer click stays selected,
                // so it becomes the first block of the next pair.
                blocksSelected[0].SetSelected(false);
                blocksSelected.RemoveAt(0);
                
                SoundManager.Instance.PlayUnmovedClickSound();
            }

            // Runs after either outcome, because removals change which blocks can be selected.
            foreach (var b in allBlocks)
            {
                b.UpdateCanSelectedStatus();
            }
        }
    }

    bool CheckConnectBlock(Block fromBlock, Block toBlock)
    {
        // Three cases pass: a bomb with a defuse kit in either order, a torch with a frozen block,
        // or two plain blocks of the same type when neither is frozen.
        bool diffuseCommand = (fromBlock.typeBlock == TypeBlock.Bomb && toBlock.typeBlock == TypeBlock.DiffuseKit) ||
                              (fromBlock.typeBlock == TypeBlock.DiffuseKit && toBlock.typeBlock == TypeBlock.Bomb);

        bool unfreezeCommand = IsUnfreezeCommand(fromBlock, toBlock);

        bool isRegularBlock = fromBlock.typeBlock == toBlock.typeBlock &&
                              !fromBlock.IsSpecialBlock() &&
                              !fromBlock.IsFreeze &&
                              !toBlock.IsFreeze;

        return diffuseCommand || unfreezeCommand || isRegularBlock;
    }

    bool IsUnfreezeCommand(Block fromBlock, Block toBlock)
    {
        return (fromBlock.typeBlock == TypeBlock.Tourch && toBlock.IsFreeze) ||
               (fromBlock.IsFreeze && toBlock.typeBlock == TypeBlock.Tourch);
    }
    
    bool IsDiffuseCommand(Block fromBlock, Block toBlock)
    {
        return (fromBlock.typeBlock == TypeBlock.DiffuseKit && toBlock.typeBlock == TypeBlock.Bomb) ||
               (fromBlock.typeBlock == TypeBlock.Bomb && toBlock.typeBlock == TypeBlock.DiffuseKit);
    }

    public void HideAllBlocks()
    {
        for (int i = 0; i < allBlocks.Count; i++)
        {
            allBlocks[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Tries, in order, one straight leg, one turn, and then a detour of three legs. The path
    /// starts at block1's local position and each success appends the turn points and block2's
    /// position.
    /// </summary>
    bool CanConnect(BlockPoint block1, BlockPoint block2)
    {
        path = new List<Vector3>();

        path.Add(block1.transform.localPosition);

        Vector3 cornerPoint = Vector3.zero;

        // One leg: both cells share a row or a column and nothing lies between them.
        if (CanConnectOneLine(block1.point, block2.point))
        {
            path.Add(block2.transform.position);
            return true;
        }

        if (CanConnectTwoLine(block1.point, block2.point, out cornerPoint))
        {
            path.Add(cornerPoint);
            path.Add(block2.transform.position);
            return true;
        }

        // Steps outward from block1 one cell per round in four directions. Each free cell it
        // reaches is tried as the start of a one-turn path to block2, so shorter detours are found
        // first.
        int index = 0;

        bool isTop = true;
        bool isBottom = true;
        bool isLeft = true;
        bool isRight = true;

        while (true)
        {
            index++;

            if (isTop)
            {
                int topY = block1.point.y + index;
                // The y index grows downward on screen in Grid2WorldCoord. This side stops at the
                // first occupied cell or past the border row: with sizeY 5 the grid has 7 rows, so
                // topY may reach 5, which is the bottom border.
                if (topY >= gridExtended.GetLength(0) - 1 || (topY < gridExtended.GetLength(0) && HasBlockOnGrid(topY, block1.point.x)))
                {
                    isTop = false;
                }
                else if (CanConnectTwoLine(new Point(block1.point.x, topY), block2.point, out cornerPoint))
                {
                    path.Add(Grid2WorldCoord(new Point(block1.point.x, topY)));
                    path.Add(cornerPoint);
                    path.Add(block2.transform.localPosition);
                    return true;
                }
            }

            if (isBottom)
            {
                int bottomY = block1.point.y - index;
                // Stops at the first occupied cell or below -1, so the search may stand on the top
                // border row at -1.
                if (bottomY < -1 || (bottomY > -1 && HasBlockOnGrid(bottomY, block1.point.x)))
                {
                    isBottom = false;
                }
                else if (CanConnectTwoLine(new Point(block1.point.x, bottomY), block2.point, out cornerPoint))
                {
                    path.Add(Grid2WorldCoord(new Point(block1.point.x, bottomY)));
                    path.Add(cornerPoint);
                    path.Add(block2.transform.localPosition);
                    return true;
                }
            }

            if (isLeft)
            {
                int leftX = block1.point.x - index;
                if (leftX < -1 || (leftX > -1 && HasBlockOnGrid(block1.point.y, leftX)))
                {
                    isLeft = false;
                }
                else if (CanConnectTwoLine(new Point(leftX, block1.point.y), block2.point, out cornerPoint))
                {
                    path.Add(Grid2WorldCoord(new Point(leftX, block1.point.y)));
                    path.Add(cornerPoint);
                    path.Add(block2.transform.localPosition);
                    return true;
                }
            }

            if (isRight)
            {
                int rightX = block1.point.x + index;
                if (rightX >= gridExtended.GetLength(1) - 1 || (rightX < gridExtended.GetLength(1) && HasBlockOnGrid(block1.point.y, rightX)))
                {
                    isRight = false;
                }
                else if (CanConnectTwoLine(new Point(rightX, block1.point.y), block2.point, out cornerPoint))
                {
                    path.Add(Grid2WorldCoord(new Point(rightX, block1.point.y)));
                    path.Add(cornerPoint);
                    path.Add(block2.transform.localPosition);
                    return true;
                }
            }

            // Returns false once all four directions have hit a block or the border.
            if (!isBottom && !isTop && !isRight && !isLeft)
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Takes grid coordinates and adds 1 for the ring, so -1 and sizeX or sizeY map onto ring cells
    /// that are always null.
    /// </summary>
    bool HasBlockOnGrid(int y, int x)
    {
        return gridExtended[y + 1, x + 1] != null && gridExtended[y + 1, x + 1].OnBoard;
    }

    /// <summary>
    /// Finds one turn point between two cells. changePoint is the world position of that corner and
    /// is Vector3.zero when no turn works.
    /// </summary>
    bool CanConnectTwoLine(Point fromPoint, Point toPoint, out Vector3 changePoint)
    {
        // When fromPoint's x is -1 or equals the column count of gridExtended, only the leg from
        // the corner (fromPoint.x, toPoint.y) to toPoint is checked.
        if (fromPoint.x == -1 || fromPoint.x == gridExtended.GetLength(1))
        {
            if (CanConnectOneLine(new Point(fromPoint.x, toPoint.y), toPoint))
            {
                changePoint = Grid2WorldCoord(new Point(fromPoint.x, toPoint.y));
                return true;
            }
        }
        else if (fromPoint.y == -1 || fromPoint.y == gridExtended.GetLength(0))
        {
            if (CanConnectOneLine(new Point(toPoint.x, fromPoint.y), toPoint))
            {
                changePoint = Grid2WorldCoord(new Point(toPoint.x, fromPoint.y));
                return true;
            }
        }
        else
        {
            // Tries the corner that shares fromPoint's column and toPoint's row; the corner must
            // be empty and both legs clear.
            if (!HasBlockOnGrid(toPoint.y, fromPoint.x) &&
                CanConnectOneLine(new Point(fromPoint.x, toPoint.y), toPoint) &&
                CanConnectOneLine(new Point(fromPoint.x, toPoint.y), fromPoint))
            {
                changePoint = Grid2WorldCoord(new Point(fromPoint.x, toPoint.y));
                return true;
            }

            // Then tries the other corner, which shares toPoint's column and fromPoint's row.
            if (!HasBlockOnGrid(fromPoint.y, toPoint.x) &&
                CanConnectOneLine(new Point(toPoint.x, fromPoint.y), toPoint) &&
                CanConnectOneLine(new Point(toPoint.x, fromPoint.y), fromPoint))
            {
                changePoint = Grid2WorldCoord(new Point(toPoint.x, fromPoint.y));
                return true;
            }
        }

        changePoint = Vector3.zero;

        return false;
    }

    /// <summary>
    /// Checks only the cells strictly between the two ends, so neighbouring cells always connect
    /// and the end cells are never checked. Cells that share neither row nor column return false.
    /// </summary>
    bool CanConnectOneLine(Point fromPoint, Point toPoint)
    {
        if (fromPoint.x == toPoint.x)
        {
            int minY = Mathf.Min(fromPoint.y, toPoint.y);
            int maxY = Mathf.Max(fromPoint.y, toPoint.y);
            for (int y = minY + 1; y < maxY; y++)
            {
                if (HasBlockOnGrid(y, fromPoint.x))
                {
                    return false;
                }
            }

            return true;
        }
        else if (fromPoint.y == toPoint.y)
        {
            int minX = Mathf.Min(fromPoint.x, toPoint.x);
            int maxX = Mathf.Max(fromPoint.x, toPoint.x);

            for (int x = minX + 1; x < maxX; x++)
            {
                if (HasBlockOnGrid(fromPoint.y, x))
                {
                    return false;
                }
            }

            return true;
        }

        return false;
    }

    public Vector3 Grid2WorldCoord(Point point)
    {
        // Returns the cell center, with y going down. Example: startPostion (-6, 3), cells 1 by 1,
        // point (2, 1) gives (-3.5, 1.5).
        return new Vector3(
            startPostion.x + (point.x) * cellsSize.x + cellsSize.x / 2,
            startPostion.y - (point.y) * cellsSize.y - cellsSize.y / 2,
            0
        );
    }

    /// <summary>
    /// Returns the scale that stretches a sprite to one cell. Example: a 128-pixel sprite at 100
    /// pixels per unit is 1.28 units, so a 1-unit cell gives scale 0.78.
    /// </summary>
    public Vector3 GetBlockScale(Sprite blockSpritePart)
    {
        float w = blockSpritePart.textureRect.width / blockSpritePart.pixelsPerUnit;
        float h = blockSpritePart.textureRect.height / blockSpritePart.pixelsPerUnit;
        return new Vector3(cellsSize.x / w, cellsSize.y / h);
    }

    /// <summary>
    /// Repeats the grid math from Awake, overwriting the same fields, and draws the cell lines in
    /// red in the editor.
    /// </summary>
    public void OnDrawGizmos()
    {
        Vector2 topLeft = Camera.main.ViewportToWorldPoint(new Vector3(0, 1));
        Vector2 bottomRight = Camera.main.ViewportToWorldPoint(new Vector3(1, 0));
        startPostion = new Vector2(topLeft.x + offsetTopLeft.x, topLeft.y - offsetTopLeft.y);
        endPosition = new Vector2(bottomRight.x - offsetBottomRight.x, bottomRight.y + offsetBottomRight.y);
        float w = Vector2.Distance(startPostion, new Vector2(endPosition.x, startPostion.y));
        float h = Vector2.Distance(startPostion, new Vector2(startPostion.x, endPosition.y));
        cellsSize = new Vector2(w / sizeGrid.x, h / sizeGrid.y);

        Gizmos.color = color;
        for (int i = 0; i <= sizeGrid.x; i++)
        {
            Gizmos.DrawLine(new Vector3(startPostion.x + i * cellsSize.x, startPostion.y),
                new Vector3(startPostion.x + i * cellsSize.x, startPostion.y - sizeGrid.y * cellsSize.y));
        }

        for (int i = 0; i <= sizeGrid.y; i++)
        {
            Gizmos.DrawLine(new Vector3(startPostion.x, startPostion.y - i * cellsSize.y),
                new Vector3(startPostion.x + sizeGrid.x * cellsSize.x, startPostion.y - i * cellsSize.y));
        }
    }
}
