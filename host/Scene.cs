// Does what the Unity editor and the game's scene would: builds every object the scripts expect,
// sets their fields and wires the buttons, under an inactive root that is then activated.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CyneVik.GameConstructor;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class Scene
{
    /// <summary>
    /// Shared with Host.ColorName, which prints these names for exactly equal colors, so a tint set
    /// from this table reads back as its name on screen.
    /// </summary>
    public static readonly Dictionary<string, Color> namedColors = new Dictionary<string, Color>
    {
        ["white"] = Color.white, ["gold"] = new Color(1f, 0.8f, 0f), ["grey"] = new Color(0.4f, 0.4f, 0.4f),
        ["yellow"] = new Color(1f, 1f, 0.5f),
    };

    /// <summary>
    /// Holds the templates (blocks, level item, explosion); it is deactivated first, so everything
    /// made under it stays inactive and out of the live scene.
    /// </summary>
    readonly GameObject prefabs = new GameObject("Prefabs");
    /// <summary>
    /// One sprite shared by every Picture asked for "blank"; any other name gets a fresh sprite
    /// each time.
    /// </summary>
    readonly Sprite blankSprite = MakeSprite("blank");
    public GameplayManager gameplay;
    public Transform canvas;

    /// <summary>Builds the scene from the level files in levelsDirectory and wakes it.</summary>
    public Scene(string levelsDirectory)
    {
        prefabs.SetActive(false);
        var root = new GameObject("Scene");
        // The whole scene is built under an inactive root and activated only at the end, so no
        // component wakes before its fields and buttons are set.
        root.SetActive(false);

        // Host projects grid cells through Camera.main for its click command.
        Make("Main Camera", root.transform).AddComponent<Camera>().transform.position = new Vector3(0, 0, -10);

        var constructor = Make("GameConstructor", root.transform).AddComponent<GameConstructor>();
        // Selected blocks get the color Host prints as yellow.
        constructor.colorMaterialSelectedBlock = namedColors["yellow"];
        constructor.musicMain = MakeClip("musicMain");

        canvas = Make("Canvas", root.transform).transform;
        var sound = Make("SoundManager", root.transform).AddComponent<SoundManager>();
        // Every public AudioClip field of SoundManager gets a silent clip named after the field,
        // so each printed sound line shows which field played; clickBlock is an array, which this
        // filter skips, so it is set below.
        foreach (var field in typeof(SoundManager).GetFields().Where(f => f.FieldType == typeof(AudioClip)))
            field.SetValue(sound, MakeClip(field.Name));
        sound.clickBlock = new[] { MakeClip("clickBlock") };
        var music = Make("MusicManager", root.transform).AddComponent<MusicManager>();

        var levels = Make("Levels", root.transform).AddComponent<Levels>();
        // Every .json file in levelsDirectory becomes one Level, in default string order of the
        // paths, so 10.json comes before 2.json; each file overwrites the fields of a fresh
        // instance. An empty folder gives an empty list, and a missing one throws.
        levels.levels = Directory.GetFiles(levelsDirectory, "*.json").OrderBy(f => f).Select(f =>
        {
            var level = ScriptableObject.CreateInstance<Level>();
            JsonUtility.FromJsonOverwrite(File.ReadAllText(f), level);
            return level;
        }).ToList();
        Make("LevelManager", root.transform).AddComponent<LevelManager>();

        var explosions = Make("ExplosionManager", root.transform).AddComponent<ExplosionManager>();
        explosions.explosionPrefab = Make("Explosion", prefabs.transform);
        explosions.explosionPrefab.AddComponent<SpriteRenderer>().sprite = MakeSprite("explosion");

        gameplay = Make("GameplayManager", root.transform).AddComponent<GameplayManager>();
        // Fills the manager's block templates, board container and line dots; BuildMenus later
        // wires the panels to this same instance.
        BuildGameplay(gameplay, root.transform);

        var windows = Make("HowToPlayManager", root.transform).AddComponent<HowToPlayManager>();
        // levelNumber 2 gives a panel named HowToPlay3, because Window adds one to the number for
        // the name.
        windows.howToPlayWindows = new[]
        {
            Window(2, "Join a bomb to a kit before its count runs out"),
            Window(3, "Join a torch to a frozen tile to thaw it"),
        };

        // The splash is a canvas panel, and HideObject gets it as the object to hide on start.
        GameObject splash = Panel("Splash");
        Label(splash.transform, "Loading", "Loading");
        Make("SplashHider", root.transform).AddComponent<HideObject>().objectForHideOnStart = splash;

        // The toggles exist only now; the two managers are awake before any of their Starts.
        BuildMenus(gameplay, sound, music);
        root.SetActive(true);
    }

    void BuildGameplay(GameplayManager gm, Transform root)
    {
        gm.offsetTopLeft = new Vector2(0.89f, 1.5f);
        gm.offsetBottomRight = new Vector2(0.89f, 1.5f);
        // The ordinary kinds are every TypeBlock before Wall, Block1 to Block30, 30 in all;
        // spritesSimpleBlock holds one sprite per enum value, specials included, indexed by
        // (int)type.
        TypeBlock[] simple = Enum.GetValues<TypeBlock>().Where(t => t < TypeBlock.Wall).ToArray();
        gm.spritesSimpleBlock = Enum.GetValues<TypeBlock>().Select(t => MakeSprite(t.ToString())).ToArray();
        gm.blockSimple = simple.Select(t => Block(t.ToString(), t, gm.spritesSimpleBlock[(int)t])).ToArray();
        gm.blockWall = Block("Wall", TypeBlock.Wall, gm.spritesSimpleBlock[(int)TypeBlock.Wall]);
        gm.blockDiffuseKit = Block("DiffuseKit", TypeBlock.DiffuseKit, gm.spritesSimpleBlock[(int)TypeBlock.DiffuseKit]);
        // The kit's Diffuse animation event and the torch's PlayFire event both call
        // PlayActionSoundBlock.
        gm.blockDiffuseKit.GetComponent<Animator>().animationEvents["Diffuse"] = "PlayActionSoundBlock";
        gm.blockTourch = Block("Tourch", TypeBlock.Tourch, gm.spritesSimpleBlock[(int)TypeBlock.Tourch]);
        gm.blockTourch.GetComponent<Animator>().animationEvents["PlayFire"] = "PlayActionSoundBlock";
        gm.blockBomb = Block("Bomb", TypeBlock.Bomb, gm.spritesSimpleBlock[(int)TypeBlock.Bomb]);
        // The bomb template carries a BombTimer whose text is a TextMesh child; Host prints that
        // text after B.
        gm.blockBomb.AddComponent<BombTimer>().timerText = Make("Timer", gm.blockBomb.transform).AddComponent<TextMesh>();

        // Level items get only the 30 ordinary sprites, the first simple.Length entries.
        gm.levelItemPrefab = LevelItem(gm.spritesSimpleBlock.Take(simple.Length).ToArray());
        // Host reads each child of Board as a cell anchor that carries a BlockPoint.
        gm.levelContainer = Make("Board", root).transform;
        gm.lineTexture = new Texture2D(16, 16);
        // Five dots, Dot1 to Dot5, each with its own sprite.
        gm.dotLine = Enumerable.Range(1, 5).Select(i => Make("Dot" + i, root)).ToArray();
        foreach (GameObject dot in gm.dotLine) dot.AddComponent<SpriteRenderer>().sprite = MakeSprite("dot");
        // The bomb ticking is a looping source on the gameplay manager.
        gm.bombTimer = Make("BombTicking", gm.transform).AddComponent<AudioSource>();
        gm.bombTimer.clip = MakeClip("bombTimer");
        gm.bombTimer.loop = true;
    }

    void BuildMenus(GameplayManager gm, SoundManager sound, MusicManager music)
    {
        var soundToggles = new List<ToggleSprites>();
        var musicToggles = new List<ToggleSprites>();
        // Adds a Sound and a Music toggle to a panel and records their ToggleSprites; it runs for
        // the main menu and then the pause panel, so each manager gets two, main menu first.
        void Switches(Transform panel)
        {
            soundToggles.Add(Toggle(panel, "Sound").AddComponent<SoundUpdater>().GetComponent<ToggleSprites>());
            musicToggles.Add(Toggle(panel, "Music").AddComponent<MusicUpdater>().GetComponent<ToggleSprites>());
        }

        gm.mainMenuPanel = Panel("MainMenu");
        Transform menu = gm.mainMenuPanel.transform;
        Text title = Label(menu, "Title", "Pairs");
        title.gameObject.AddComponent<Gradient>();
        title.gameObject.AddComponent<NicerOutline>();
        ((RectTransform)title.transform).sizeDelta = new Vector2(400, 80);
        // Button names are what the host's press command matches; Restart, Levels, Menu and Close
        // recur on several panels, and press takes the first active one in canvas order.
        Button(menu, "Play").onClick.AddListener(gm.OpenSelectLevelPanel);
        Button(menu, "MoreGames").onClick.AddListener(gm.MoreGames);
        Button(menu, "Exit").onClick.AddListener(gm.WantToExit);
        Switches(menu);

        gm.selecteLevelPanel = Panel("SelectLevel");
        // The host's level N command presses child N-1 of this container.
        gm.selectLevelContainer = (RectTransform)Make("Levels", gm.selecteLevelPanel.transform, true).transform;
        Button(gm.selecteLevelPanel.transform, "Back").onClick.AddListener(gm.OpenMainMenu);
        Button rate = Button(gm.selecteLevelPanel.transform, "RateUs");
        rate.onClick.AddListener(gm.RateUs);
        gm.rateUsButtonInSelectLevel = rate.gameObject;

        gm.inGamePanel = Panel("InGame");
        Transform inGame = gm.inGamePanel.transform;
        gm.levelNumberText = Label(inGame, "LevelNumber", "");
        // The timer slider runs up to 100, and the host prints its value as timer.
        GameObject timer = Make("Timer", inGame, true);
        ((RectTransform)timer.transform).sizeDelta = new Vector2(400, 20);
        Slider slider = timer.AddComponent<Slider>();
        slider.maxValue = 100;
        gm.timerStars = timer.AddComponent<TimerStars>();
        gm.timerStars.colorStarActive = namedColors["gold"];
        gm.timerStars.colorStarNotActive = namedColors["grey"];
        gm.timerStars.star1 = Picture(timer.transform, "Star1", "star");
        gm.timerStars.star2 = Picture(timer.transform, "Star2", "star");
        gm.timerStars.star3 = Picture(timer.transform, "Star3", "star");
        Button(inGame, "Pause").onClick.AddListener(gm.OpenPausePanel);
        Button(inGame, "Shuffle").onClick.AddListener(() => gm.ShuffleBlocks());
        Button help = Button(inGame, "Help");
        help.onClick.AddListener(gm.OpenHowToPlayPanel);
        // Listeners run in the order added: the help panel opens, then the how-to-play sound
        // plays.
        help.onClick.AddListener(() => SoundManager.Instance.PlayHowToPlaySound());

        gm.pauseDialogPanel = Panel("Pause");
        Transform pause = gm.pauseDialogPanel.transform;
        Button(pause, "Resume").onClick.AddListener(gm.ResumeGameButton);
        Button(pause, "Restart").onClick.AddListener(gm.RestartGame);
        Button(pause, "Levels").onClick.AddListener(gm.OpenSelectLevelPanel);
        Button(pause, "Menu").onClick.AddListener(gm.OpenMainMenu);
        Switches(pause);

        gm.howToPlayPanel = Panel("Help");
        Label(gm.howToPlayPanel.transform, "Rules", "Join two like tiles with a line of at most three straight parts");
        // Closing the help panel uses the same handler as Resume on the pause panel.
        Button(gm.howToPlayPanel.transform, "Close").onClick.AddListener(gm.ResumeGameButton);

        gm.finishDialogPanel = Panel("Finish");
        Transform finish = gm.finishDialogPanel.transform;
        // Three finish stars, each given a DOTweenAnimation.
        gm.starsFinish = Enumerable.Range(1, 3).Select(i => Picture(finish, "Star" + i, "star").gameObject).ToArray();
        foreach (GameObject star in gm.starsFinish) star.AddComponent<DOTweenAnimation>();
        Button(finish, "Next").onClick.AddListener(gm.NextLevelButton);
        Button(finish, "Restart").onClick.AddListener(gm.RestartGame);
        Button(finish, "Levels").onClick.AddListener(gm.OpenSelectLevelPanel);

        gm.completeGamePanel = Panel("Complete");
        Label(gm.completeGamePanel.transform, "Message", "Every level done");
        Button(gm.completeGamePanel.transform, "Menu").onClick.AddListener(gm.OpenMainMenu);

        gm.losePanel = Panel("Lose");
        Button(gm.losePanel.transform, "Restart").onClick.AddListener(gm.RestartGame);
        Button(gm.losePanel.transform, "Levels").onClick.AddListener(gm.OpenSelectLevelPanel);

        gm.rateUsPanel = Panel("RateUs");
        Button rateNow = Button(gm.rateUsPanel.transform, "Rate");
        rateNow.onClick.AddListener(gm.RateUs);
        // Rate calls RateUs and then ResumeGameButton, in that order; Later only resumes.
        rateNow.onClick.AddListener(gm.ResumeGameButton);
        Button(gm.rateUsPanel.transform, "Later").onClick.AddListener(gm.ResumeGameButton);

        // Set last, once the toggles on both panels exist.
        sound.toggleSpriteses = soundToggles.ToArray();
        music.toggleSpriteses = musicToggles.ToArray();
    }

    GameObject Block(string name, TypeBlock type, Sprite face)
    {
        // Each template is made under the inactive prefabs holder and has a face sprite child and
        // a freezePart child showing frost.
        GameObject go = Make(name, prefabs.transform);
        Block block = go.AddComponent<Block>();
        block.typeBlock = type;
        go.AddComponent<tk2dSlicedSprite>();
        go.AddComponent<BoxCollider2D>();
        go.AddComponent<Animator>();
        block.face = Make("face", go.transform).AddComponent<SpriteRenderer>();
        block.face.sprite = face;
        block.freezePart = Make("freezePart", go.transform).AddComponent<SpriteRenderer>();
        block.freezePart.sprite = MakeSprite("frost");
        return go;
    }

    GameObject LevelItem(Sprite[] blockSprites)
    {
        GameObject go = Make("LevelItem", prefabs.transform, true);
        go.AddComponent<Button>();
        var item = go.AddComponent<LevelItemPrefab>();
        item.blockSprites = blockSprites;
        item.lockedPart = Make("Locked", go.transform, true);
        item.unlockedPart = Make("Unlocked", go.transform, true);
        Picture(item.lockedPart.transform, "Lock", "lock");
        // The locked and unlocked parts each get their own Number label: numberLevelTexts[0] is
        // the locked one and [1] the unlocked one.
        item.numberLevelTexts = new[] { Label(item.lockedPart.transform, "Number", ""), Label(item.unlockedPart.transform, "Number", "") };
        // The picture starts on the shared blank sprite.
        item.randomImage = Picture(go.transform, "Picture", "blank");
        item.colorRandomImageActive = Color.white;
        item.colorRandomImageNotActive = namedColors["grey"];
        item.stars = Enumerable.Range(1, 3).Select(i => Picture(go.transform, "Star" + i, "star")).ToArray();
        item.colorStarActive = namedColors["gold"];
        item.colorStarNotActive = namedColors["grey"];
        return go;
    }

    /// <summary>
    /// Every panel is a direct child of the canvas, which Host prints at depth 0 in brackets;
    /// canvas must be set before the first call.
    /// </summary>
    GameObject Panel(string name) => Make(name, canvas, true);

    HowToPlayWindow Window(int levelNumber, string tip)
    {
        GameObject window = Panel("HowToPlay" + (levelNumber + 1));
        Label(window.transform, "Tip", tip);
        return new HowToPlayWindow { levelNumber = levelNumber, window = window, closeWindowButton = Button(window.transform, "Close") };
    }

    static GameObject Make(string name, Transform parent, bool rect = false)
    {
        var go = new GameObject(name);
        if (rect) go.AddComponent<RectTransform>();
        // When rect is set, the RectTransform is added before parenting; SetParent with false
        // keeps the new object's local values, so it sits at its parent's origin.
        go.transform.SetParent(parent, false);
        return go;
    }

    static Text Label(Transform parent, string name, string text)
    {
        Text label = Make(name, parent, true).AddComponent<Text>();
        label.text = text;
        return label;
    }

    Image Picture(Transform parent, string name, string sprite)
    {
        Image image = Make(name, parent, true).AddComponent<Image>();
        ((RectTransform)image.transform).sizeDelta = new Vector2(20, 20);
        image.sprite = sprite == "blank" ? blankSprite : MakeSprite(sprite);
        return image;
    }

    static Button Button(Transform parent, string name) => Make(name, parent, true).AddComponent<Button>();

    GameObject Toggle(Transform parent, string name)
    {
        GameObject go = Make(name, parent, true);
        go.AddComponent<Toggle>();
        var sprites = go.AddComponent<ToggleSprites>();
        sprites.changeImage = go.AddComponent<Image>();
        sprites.activeSrpite = MakeSprite(name + "On");
        sprites.inactiveSprite = MakeSprite(name + "Off");
        sprites.changeImage.sprite = sprites.activeSrpite;
        return go;
    }

    /// <summary>The missing art: a blank 128-pixel sprite of that name.</summary>
    static Sprite MakeSprite(string name)
    {
        // 128 pixels at 100 pixels per unit give a square 1.28 units wide, with its pivot at the
        // center.
        Sprite sprite = Sprite.Create(new Texture2D(128, 128), new Rect(0, 0, 128, 128), new Vector2(0.5f, 0.5f), 100);
        sprite.name = name;
        return sprite;
    }

    /// <summary>The missing sound: one second of silence named after what it is for.</summary>
    static AudioClip MakeClip(string name) => AudioClip.Create(name, 44100, 1, 44100, false);
}
