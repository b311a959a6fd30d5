/*
 * Builds the whole scene in code and then drives it from text. Build resets the player loop,
 * creates each top-level object inactive through Root, which records it in roots, and fills in
 * every component's fields. Only then does it activate the roots in creation order, leaving the
 * prefab templates asleep, and run one frame. Apply must come after Build: it turns one input line
 * into mouse, key or display calls on PlayerLoop and Renderer, then advances one frame or as many
 * as a wait asks for. The builder helpers share no state except roots.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The host's part: builds what the Unity scene holds (objects, prefabs, data assets), wired as the
/// inspector would, and applies the typed device lines. UI positions are relative to the screen
/// centre (960, 540); world positions are on the board, x to the right and z up the screen.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Every object made by Root, in creation order; Build activates them in this order at its end,
    /// so whatever is built later wakes later.
    /// </summary>
    static readonly List<GameObject> roots = new List<GameObject>();

    public static void Build(bool credits)
    {
        PlayerLoop.Reset();
        // Cleared so that a second Build activates only the objects it made itself, not those of
        // an earlier build.
        roots.Clear();
        // This root is the one that the loop at the end never activates, so the menino, navbar
        // button and speech bubble templates under it stay asleep and serve only as sources for
        // Instantiate.
        GameObject prefabs = Root("Prefabs", false);

        GameObject board = Root("Board", false);
        board.AddComponent<SpriteRenderer>().sprite = Blank("board");

        GameObject camera = Root("Main Camera", false);
        camera.tag = "MainCamera";
        camera.transform.position = new Vector3(0f, 10f, 0f);
        // A 90° pitch turns the camera's forward from +z to −y and its up to +z, so from height 10
        // it looks straight down at the board with z running up the screen.
        camera.transform.rotation = Quaternion.Euler(new Vector3(90f, 0f, 0f));
        camera.AddComponent<Camera>();
        var look = camera.AddComponent<LookAtTarget>();
        look.target = board.transform;
        // limitAngle and xRange are private fields, so they are written by reflection through
        // SetSerialized.
        SetSerialized(look, "limitAngle", true);
        SetSerialized(look, "xRange", new Vector2(0f, 90f)); // never above the horizon

        GameObject killZone = Root("KillZone", false);
        killZone.transform.position = new Vector3(-7.5f, 0f, -3.5f);
        var box = killZone.AddComponent<BoxCollider>();
        // Centred at (−7.5, 0, −3.5), the 2×2×2 trigger spans x −8.5 to −6.5 and z −4.5 to −2.5 on
        // the board.
        box.size = new Vector3(2f, 2f, 2f);
        box.isTrigger = true;
        killZone.AddComponent<DeleteMeninoOnDetection>();
        killZone.AddComponent<SpriteRenderer>().sprite = Blank("bin");

        // State_Game looks this array up by (int)MeninoType, so the order circle, triangle, square
        // must follow the enum's order. The numbers are power, white defence and coloured defence,
        // and a listener changes colour only when the speakers' summed power is strictly greater
        // than its defence. For example, a lone triangle (2) beats a white circle (1) but not a
        // coloured triangle (3), and two circles (2) fail against a coloured circle (2).
        var data = new[] { Data("circle", 1, 1, 2), Data("triangle", 2, 1, 3), Data("square", 1, 2, 2) };
        var menino = Child("Menino", prefabs).AddComponent<Menino>();
        menino.gameObject.AddComponent<SphereCollider>().radius = 0.5f;
        menino.gameObject.AddComponent<Rigidbody>();
        // Only the template's default; InstantiateMenino replaces it through SetData with the data
        // for the spawned type.
        menino.data = data[0];
        menino.moveSpeed = 2f;
        GameObject meninoSprite = Child("Sprite", menino.gameObject);
        menino.visuals = meninoSprite.AddComponent<MeninoVisuals>();
        menino.visuals.menino = menino;
        menino.visuals.meninoSprite = meninoSprite.AddComponent<SpriteRenderer>();
        meninoSprite.AddComponent<LookAtCam>();
        var height = meninoSprite.AddComponent<RetainWorldPosition>();
        height.worldPosition = height.y = true;
        height.yPos = 0.5f;

        GameObject menuRoot = Root("State_Menu", true);
        var menu = menuRoot.AddComponent<State_Menu>();
        Text("Title", menuRoot, 0f, 100f, "Meninos");
        Text("Hint", menuRoot, 0f, 20f, "Pick a level or the sandbox in the bar above");

        GameObject creditsRoot = Root("State_Credits", true);
        var stateCredits = creditsRoot.AddComponent<State_Credits>();
        Text("Credits", creditsRoot, 0f, 0f, "Meninos, a game about opinions");

        GameObject gameRoot = Root("State_Game", true);
        var game = gameRoot.AddComponent<State_Game>();
        game.meninoPrefab = menino;
        game.meninoData = data;
        // Each string is "x z Type Color" with single spaces. SetupLevel spawns it at (x, 0, z),
        // so "-1.5 0.5 Triangle Red" lands at (−1.5, 0, 0.5).
        game.levels.Add(Level("First Talk", WinCondition.AllRed, "-2 0 Circle Red", "-1.5 0.5 Triangle Red", "3 0 Square White"));
        game.levels.Add(Level("Blue Wave", WinCondition.AllBlue, "1 1 Square Blue", "1.5 0.5 Square Blue", "2 1 Triangle Blue", "-3 -1 Circle Red", "-3 2 Circle White"));
        game.levels.Add(Level("No More Red", WinCondition.NoRed, "0 0 Triangle White", "0.5 0.5 Triangle White", "0.5 -0.5 Circle White", "-4 1 Square Red", "4 -1 Circle Red"));
        // With no meninos and WinCondition.None, IsWon falls through its switch to false; the win
        // check also runs only outside sandbox mode.
        game.sandboxLevel = Level("Sandbox", WinCondition.None);

        var gameUI = game.gameUI = gameRoot.AddComponent<GameUI>();
        gameUI.levelName = Text("LevelName", gameRoot, 0f, 420f, "");
        gameUI.levelGoal = Text("LevelGoal", gameRoot, 0f, 380f, "");
        // Full-screen and not a raycast target, so it never blocks clicks on what lies beneath it.
        Image tint = Image("Tint", gameRoot, 0f, 0f, 1920f, 1080f, "tint", false);
        tint.color = new Color(0f, 0f, 0f);
        gameUI.backgroundTint = tint.gameObject.AddComponent<CanvasGroup>();
        gameUI.winBadge = Image("WinBadge", gameRoot, 0f, 0f, 300f, 300f, "win-badge", false).gameObject.AddComponent<CanvasGroup>();
        // Relative to the centre (960, 540), this puts the button at screen (160, 1020), near the
        // top-left corner.
        gameUI.restartButton = Button("RestartButton", gameRoot, -800f, 480f, "restart");
        gameUI.darkGrey = new Color(0.2f, 0.2f, 0.2f);
        gameUI.lightGrey = new Color(0.6f, 0.6f, 0.6f);
        gameUI.winGreen = new Color(0.2f, 0.8f, 0.3f);

        // The sidebar's buttons: a column per colour, a row per shape, destroy-all below.
        GameObject sandboxRoot = Child("SandboxUI", gameRoot);
        // Starts hidden; StartSandbox shows it and LoadLevel hides it again.
        sandboxRoot.SetActive(false);
        var sandbox = game.sandboxUI = sandboxRoot.AddComponent<SandboxUI>();
        // The sidebar is 200 wide, so centred at 960 + 1060 = 2020 it spans 1920 to 2120, just
        // past the right edge. The shown position of 860 places it at 1720 to 1920, flush with
        // that edge.
        sandbox.sidebar = Image("Sidebar", sandboxRoot, 1060f, 0f, 200f, 1080f, "sidebar", true).transform as RectTransform;
        sandbox.sidebarHiddenPosition = new Vector2(1060f, 0f);
        sandbox.sidebarShownPosition = new Vector2(860f, 0f);
        GameObject sidebar = sandbox.sidebar.gameObject;
        // The buttons below are 64×64 and laid out relative to the sidebar's centre: columns 60
        // apart for red, white and blue, and rows 70 apart for circle, triangle and square.
        sandbox.circleRedButton = Button("CircleRed", sidebar, -60f, 300f, "spawn-circle-red");
        sandbox.circleWhiteButton = Button("CircleWhite", sidebar, 0f, 300f, "spawn-circle-white");
        sandbox.circleBlueButton = Button("CircleBlue", sidebar, 60f, 300f, "spawn-circle-blue");
        sandbox.triangleRedButton = Button("TriangleRed", sidebar, -60f, 230f, "spawn-triangle-red");
        sandbox.triangleWhiteButton = Button("TriangleWhite", sidebar, 0f, 230f, "spawn-triangle-white");
        sandbox.triangleBlueButton = Button("TriangleBlue", sidebar, 60f, 230f, "spawn-triangle-blue");
        sandbox.squareRedButton = Button("SquareRed", sidebar, -60f, 160f, "spawn-square-red");
        sandbox.squareWhiteButton = Button("SquareWhite", sidebar, 0f, 160f, "spawn-square-white");
        sandbox.squareBlueButton = Button("SquareBlue", sidebar, 60f, 160f, "spawn-square-blue");
        sandbox.destroyAllMeninosButton = Button("DestroyAll", sidebar, 0f, 50f, "destroy-all");

        GameObject navbarRoot = Root("Navbar", true);
        var navigation = navbarRoot.AddComponent<NavigationUI>();
        // Centred 490 above the middle with height 80, the bar spans 450 to 530, so its top sits
        // at screen y 1070 of 1080.
        navigation.navbar = Ui("Bar", navbarRoot, 0f, 490f, 400f, 80f);
        navigation.navbar.gameObject.AddComponent<HorizontalLayoutGroup>().spacing = 16f;
        navigation.menuSpriteFill = Blank("menu-fill");
        navigation.menuSpriteOutline = Blank("menu-outline");
        navigation.circleSpriteFill = Blank("circle-fill");
        navigation.circleSpriteOutline = Blank("circle-outline");
        navigation.sandboxSpriteFill = Blank("sandbox-fill");
        navigation.sandboxSpriteOutline = Blank("sandbox-outline");
        // Built under the prefabs root, so this template stays inactive; only copies of it are
        // used.
        navigation.navbarButtonPrefab = Button<NavbarButton>("NavbarButton", prefabs, 0f, 0f, "circle-outline");

        GameObject helpRoot = Root("HelpCanvas", true);
        var help = helpRoot.AddComponent<HelpCanvas>();
        help.helpButton = Button("HelpButton", helpRoot, -900f, 480f, "help");
        help.helpPanel = Image("HelpPanel", helpRoot, 0f, 0f, 900f, 500f, "help-panel", true).gameObject;
        Text("HelpText", help.helpPanel, 0f, 0f, "Drag meninos together: a group talks a lone menino of another colour round. R restarts.");
        // Hidden only after its text child is added, so the text comes and goes with the panel.
        help.helpPanel.SetActive(false);

        GameObject dialogueRoot = Root("DialogueCanvas", true);
        var dialogue = dialogueRoot.AddComponent<DialogueManager>();
        dialogue.talkTime = 2f;
        dialogue.resultTime = 1f;
        GameObject bubble = Image("SpeechBubble", prefabs, 0f, 0f, 160f, 100f, "speech-bubble", false).gameObject;
        dialogue.speechBubblePrefab = bubble.AddComponent<SpeechBubble>();
        dialogue.speechBubblePrefab.anim = bubble.AddComponent<Animator>();
        // Both small bubbles start at the bubble's centre; StartDialogue repositions them on each
        // copy, at a quarter and three quarters of the way from the speakers to the listeners.
        dialogue.speechBubblePrefab.smallBubbleA = Image("SmallBubbleA", bubble, 0f, 0f, 24f, 24f, "small-bubble", false).transform as RectTransform;
        dialogue.speechBubblePrefab.smallBubbleB = Image("SmallBubbleB", bubble, 0f, 0f, 24f, 24f, "small-bubble", false).transform as RectTransform;

        Root("GroupManager", false).AddComponent<GroupManager>();
        Root("GrabHandler", false).AddComponent<GrabHandler>();

        GameObject transitionRoot = Root("TransitionUI", true);
        Image curtain = Image("Curtain", transitionRoot, 0f, 0f, 1920f, 1080f, "curtain", false);
        curtain.color = new Color(0f, 0f, 0f, 0f); // the animator's clips fade it in and out
        transitionRoot.AddComponent<TransitionUI>().transitionAnim = curtain.gameObject.AddComponent<Animator>();

        GameObject cursorRoot = Root("Cursor", true);
        var cursor = cursorRoot.AddComponent<CustomMouseCursor>();
        cursor.cursorImage = Image("CursorImage", cursorRoot, 0f, 0f, 32f, 32f, "cursor-default", false);
        // Read back from the image, so it must come after Image has assigned the cursor-default
        // sprite.
        cursor.defaultSprite = cursor.cursorImage.sprite;
        cursor.clickSprite = Blank("cursor-click");
        cursor.hoverSprite = Blank("cursor-hover");
        cursor.grabSprite = Blank("cursor-grab");

        // AppManager comes last: its Awake hides every screen but the starting one.
        GameObject appRoot = Root("AppManager", false);
        var app = appRoot.AddComponent<AppManager>();
        app.menu = menu;
        app.game = game;
        app.credits = stateCredits;
        app.red = new Color(0.88f, 0.25f, 0.25f);
        app.blue = new Color(0.25f, 0.45f, 0.9f);
        app.white = new Color(0.95f, 0.95f, 0.95f);
        // With credits set, this flag and testState go together: the debug start state is the
        // credits screen, and otherwise testState is null.
        app.DEBUG_IgnoreAutoStateSet = credits;
        app.testState = credits ? stateCredits : null;

        foreach (GameObject root in roots)
        {
            // Every root except the prefabs root is activated, in the order it was created, which
            // puts AppManager last.
            if (root != prefabs)
                root.SetActive(true);
        }
        // One frame runs before the first input line, so the starting screen is already up when
        // Apply begins.
        PlayerLoop.Frame();
    }

    /// <summary>
    /// One device line: mouse X Y, down, up, key K, wait S, show. At least one frame runs after it.
    /// </summary>
    public static void Apply(string line)
    {
        // Empty entries are dropped, so extra spaces are harmless. A blank line yields no words,
        // which switches on "" and is rejected as unknown.
        string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int frames = 1;
        try
        {
            switch (words.Length == 0 ? "" : words[0])
            {
                // A missing coordinate throws IndexOutOfRangeException and a non-number throws
                // FormatException; the catch below handles both.
                case "mouse": PlayerLoop.MoveMouse(Number(words[1]), Number(words[2])); break;
                case "down": PlayerLoop.SetMouseButton(true); break;
                case "up": PlayerLoop.SetMouseButton(false); break;
                // An unknown or wrongly cased key name makes Enum.Parse throw ArgumentException,
                // which is caught below. For example, "key R" parses.
                case "key": PlayerLoop.PressKey(Enum.Parse<KeyCode>(words[1])); break;
                // Seconds become frames at 60 per second and at least one: "wait 0.5" gives 30,
                // and "wait 0.004" rounds to 0 and is raised to 1.
                case "wait": frames = Math.Max(1, (int)Math.Round(Number(words[1]) * 60f)); break;
                // The printed state is taken before this line's own frame runs.
                case "show": Renderer.Show().ForEach(Console.WriteLine); break;
                default: throw new FormatException();
            }
        }
        catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
        {
            Console.WriteLine("unknown line: " + line + " (mouse X Y, down, up, key K, wait S, show)");
            // A rejected line returns before the frame loop, so it advances no frame.
            return;
        }
        for (int i = 0; i < frames; i++)
            PlayerLoop.Frame();
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same under every locale, while "0,5" throws
    /// FormatException.
    /// </summary>
    static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);

    /// <summary>
    /// A root built inactive, so that its scripts wake only once wired; a canvas covers the screen.
    /// </summary>
    static GameObject Root(string name, bool canvas)
    {
        // Canvas roots need a RectTransform so that Root can size them below.
        var root = canvas ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
        root.SetActive(false);
        if (canvas)
        {
            // Centred at (960, 540) with size 1920×1080, the canvas covers the whole screen.
            root.transform.position = new Vector3(960f, 540f, 0f);
            ((RectTransform)root.transform).sizeDelta = new Vector2(1920f, 1080f);
        }
        roots.Add(root);
        return root;
    }

    static GameObject Child(string name, GameObject parent)
    {
        var child = new GameObject(name);
        // Passing false keeps the child's local values, so they are not recalculated to preserve
        // its world position.
        child.transform.SetParent(parent.transform, false);
        return child;
    }

    static RectTransform Ui(string name, GameObject parent, float x, float y, float width, float height)
    {
        var rect = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        rect.SetParent(parent.transform, false);
        // anchoredPosition is relative to the parent, so nested elements such as the sidebar
        // buttons are placed from their parent's centre.
        rect.anchoredPosition = new Vector2(x, y);
        rect.sizeDelta = new Vector2(width, height);
        return rect;
    }

    static Image Image(string name, GameObject parent, float x, float y, float width, float height, string sprite, bool raycastTarget)
    {
        var image = Ui(name, parent, x, y, width, height).gameObject.AddComponent<Image>();
        image.sprite = Blank(sprite);
        image.raycastTarget = raycastTarget;
        return image;
    }

    static TextMeshProUGUI Text(string name, GameObject parent, float x, float y, string text)
    {
        // Every label gets the same 800×40 box.
        var label = Ui(name, parent, x, y, 800f, 40f).gameObject.AddComponent<TextMeshProUGUI>();
        label.text = text;
        return label;
    }

    static SimpleButton Button(string name, GameObject parent, float x, float y, string sprite) => Button<SimpleButton>(name, parent, x, y, sprite);

    static T Button<T>(string name, GameObject parent, float x, float y, string sprite) where T : SimpleButton
    {
        // Buttons are 64×64 and raycast targets, so the pointer can hit them.
        return Image(name, parent, x, y, 64f, 64f, sprite, true).gameObject.AddComponent<T>();
    }

    /// <summary>
    /// A blank placeholder for missing art, named after what it shows.
    /// </summary>
    static Sprite Blank(string name) => new Sprite { name = name };

    static void SetSerialized(object target, string field, object value)
    {
        // Only a non-public instance field declared on the runtime type itself is found. A
        // misspelt name makes GetField return null, and the SetValue call then throws
        // NullReferenceException.
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    static MeninoData Data(string shape, int power, int defenseWhite, int defenseColored)
    {
        var data = ScriptableObject.CreateInstance<MeninoData>();
        data.name = shape;
        data.power = power;
        data.defenseWhite = defenseWhite;
        data.defenseColored = defenseColored;
        var animations = new List<MeninoAnimation>();
        foreach (string name in new[] { "idle-down", "idle-up", "walking-down", "walking-up", "talking-down", "talking-up", "grab", "fall-get-up" })
        {
            // Each shape gets eight animations of two frames, except fall-get-up with four: 18
            // sprites, named like "circle-idle-down-0".
            var frames = new Sprite[name == "fall-get-up" ? 4 : 2];
            for (int i = 0; i < frames.Length; i++)
                frames[i] = Blank($"{shape}-{name}-{i}");
            // Only fall-get-up chains into another animation, idle-down; every other animation has
            // an empty nextAnim.
            animations.Add(new MeninoAnimation { name = name, sprites = frames, nextAnim = name == "fall-get-up" ? "idle-down" : "" });
        }
        data.animations = animations.ToArray();
        return data;
    }

    /// <summary>
    /// Each menino as "x z Type Color".
    /// </summary>
    static LevelData Level(string name, WinCondition winCondition, params string[] meninos)
    {
        var level = ScriptableObject.CreateInstance<LevelData>();
        level.name = level.levelName = name;
        level.winCondition = winCondition;
        foreach (string menino in meninos)
        {
            // Split does not drop empty entries, so a double space shifts the words. A line with
            // too few words throws while Build runs, outside Apply's catch.
            string[] words = menino.Split(' ');
            level.meninos.Add(new MeninoSpawnData
            {
                position = new Vector2(Number(words[0]), Number(words[1])),
                type = Enum.Parse<MeninoType>(words[2]),
                color = Enum.Parse<OpinionColor>(words[3]),
            });
        }
        return level;
    }
}
