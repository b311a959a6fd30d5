/*
 * Drives the game end to end as a player would, feeding device lines ("mouse x y", "down", "up",
 * "key R", "wait seconds") to Scene.Apply and checking the outcome through script state and the
 * text lines of Renderer.Show. xUnit makes a new GameTests instance for every test, so the
 * constructor rebuilds the whole scene each time, and tests run one at a time because the scripts
 * share static state. Screen points map to the board at 108 pixels a world unit around the screen
 * centre (960, 540), so the tests can predict world positions from mouse pixels.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The scripts keep static singletons and Menino.AllActiveMeninos: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test builds a fresh scene through the example and drives it with device lines, as a player does.
/// </summary>
public class GameTests
{
    public GameTests()
    {
        // Passing false builds the normal start state, the menu; the credits test rebuilds with
        // true.
        Scene.Build(false);
    }

    static AppManager App => AppManager.instance;

    static void Play(params string[] lines)
    {
        // Lines run in order, so a "wait" after a move or click is what lets the frames that react
        // to it run.
        foreach (string line in lines)
            Scene.Apply(line);
    }

    /// <summary>
    /// A full click is a move to the point, then a press and a release, all with no frames in
    /// between.
    /// </summary>
    static void Click(int x, int y) => Play($"mouse {x} {y}", "down", "up");

    /// <summary>
    /// Matches by prefix, so callers can pick one object by its path and the start of its position;
    /// returns null when nothing drawn matches.
    /// </summary>
    static string Shown(string start) => Renderer.Show().FirstOrDefault(line => line.StartsWith(start));

    static Menino MeninoAt(float x)
    {
        // Picks the active menino with the nearest x, ignoring z; First throws if there are none.
        return Menino.AllActiveMeninos.OrderBy(m => Math.Abs(m.transform.position.x - x)).First();
    }

    static void StartFirstLevel()
    {
        // The navbar button at x 880 opens level 0 (see the navbar test), and the one second wait
        // lets the transition finish.
        Click(880, 1030);
        Play("wait 1");
    }

    /// <summary>
    /// Enters the sandbox through the navbar just after a regroup, so the next one comes at 2 s.
    /// </summary>
    static void EnterSandbox()
    {
        // The navbar button at x 1120 leads to the sandbox.
        Click(1120, 1030);
        Play("wait 1");
        Assert.True(App.IsInSandbox());
    }

    /// <summary>
    /// Spawns a circle on the z = 0 line, so tests can set up distances along x only.
    /// </summary>
    static Menino Spawn(float x, OpinionColor color) => App.game.InstantiateMenino(new Vector3(x, 0f, 0f), MeninoType.Circle, color);

    [Fact]
    public void StartsOnTheMenu()
    {
        Assert.True(App.IsInMenu());
        Assert.True(App.menu.gameObject.activeSelf);
        Assert.False(App.game.gameObject.activeSelf);
        Assert.False(App.credits.gameObject.activeSelf);
        Assert.NotNull(Shown("State_Menu/Title"));
    }

    [Fact]
    public void DebugStartStateOpensTheCredits()
    {
        Scene.Build(true);

        Assert.True(App.credits.gameObject.activeSelf);
        Assert.False(App.menu.gameObject.activeSelf);
        Assert.False(App.game.gameObject.activeSelf);
    }

    [Fact]
    public void NavbarClickTransitionsIntoTheLevelAndLightsItsButton()
    {
        Play("mouse 880 1030", "wait 0.2");
        // Hovering the button draws it at 1.10 scale; its path plus the "(880.00" start of its
        // position tells it apart from the other navbar buttons.
        Assert.Contains("scale=1.10 image=circle-fill", Shown("Navbar/Bar/NavbarButton(Clone) (880.00"));

        Play("down", "up", "wait 0.3");
        Assert.True(App.IsInMenu());
        Assert.Contains("enter=set", Shown("TransitionUI/Curtain"));

        // Moving the mouse away before waiting checks that the button stays lit once its level
        // loads, without hover.
        Play("mouse 500 500", "wait 1");
        Assert.True(App.IsInStory());
        Assert.Equal(0, App.game.CurrentLevel);
        Assert.Equal(3, Menino.AllActiveMeninos.Count);
        Assert.Equal("First Talk", App.game.gameUI.levelName.text);
        Assert.Equal("make all meninos red", App.game.gameUI.levelGoal.text);
        Assert.Contains("image=circle-fill", Shown("Navbar/Bar/NavbarButton(Clone) (880.00"));
        Assert.Contains("image=menu-outline", Shown("Navbar/Bar/NavbarButton(Clone) (800.00"));
    }

    [Fact]
    public void HeldGoalWinsAndLoadsTheNextLevelThenAfterTheLastTheSandbox()
    {
        // The button at x 960 is level 1; after that win the level number becomes 2.
        Click(960, 1030);
        Play("wait 1");
        // Recolouring every menino meets this level's goal; the goal has to hold through the 2.5 s
        // wait before the goal text turns green.
        Menino.AllActiveMeninos.ForEach(m => m.currentOpinionColor = OpinionColor.Blue);
        Play("wait 2.5");
        Assert.Equal(App.game.gameUI.winGreen.ToString(), App.game.gameUI.levelGoal.color.ToString());
        Assert.Contains("alpha=0.8", Shown("State_Game/WinBadge"));

        // A further 1.5 s loads the next level and hides the win badge again.
        Play("wait 1.5");
        Assert.Equal(2, App.game.CurrentLevel);
        Assert.Equal("No More Red", App.game.gameUI.levelName.text);
        Assert.Contains("alpha=0.00", Shown("State_Game/WinBadge"));

        Play("wait 4");
        Assert.True(App.IsInStory());
        // Meeting the goal of the last level leads to the sandbox, which starts with no meninos.
        Menino.AllActiveMeninos.ForEach(m => m.currentOpinionColor = OpinionColor.White);
        Play("wait 4");
        Assert.True(App.IsInSandbox());
        Assert.Empty(Menino.AllActiveMeninos);
    }

    [Fact]
    public void RestartWorksOnlyInTheGameAndOncePerClick()
    {
        var output = new StringWriter();
        // Console output is captured so the test can count the "RestartLevel" lines the restart
        // prints.
        Console.SetOut(output);
        // In the menu, R must not restart anything.
        Play("key R", "wait 1");
        Assert.True(App.IsInMenu());
        Assert.DoesNotContain("RestartLevel", output.ToString());

        StartFirstLevel();
        // Going back to the menu (x 800) and entering the level a second time means a repeated
        // restart handler would show up as a second printed line.
        Click(800, 1030);
        Play("wait 1");
        StartFirstLevel();
        Menino square = MeninoAt(3f);
        square.currentOpinionColor = OpinionColor.Blue;
        output.GetStringBuilder().Clear();
        // The restart button sits at (160, 1020).
        Click(160, 1020);
        Play("wait 1");
        Assert.Single(output.ToString().Split('\n'), line => line.Trim() == "RestartLevel");
        // The old menino compares equal to null, since the restart replaced it; the menino now
        // nearest x 3 is back to its starting white.
        Assert.True(square == null);
        Assert.Equal(OpinionColor.White, MeninoAt(3f).currentOpinionColor);

        MeninoAt(3f).currentOpinionColor = OpinionColor.Blue;
        Play("key R", "wait 1");
        Assert.Equal(OpinionColor.White, MeninoAt(3f).currentOpinionColor);
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
    }

    [Fact]
    public void SandboxSidebarSpawnsIntoTheHandAndDestroysAll()
    {
        EnterSandbox();
        // Pointing at the right edge slides the sidebar in to x 1820; pointing elsewhere moves it
        // back out to 2020.
        Play("mouse 1900 540", "wait 0.1");
        Assert.StartsWith("State_Game/SandboxUI/Sidebar (1820.00, 540.00", Shown("State_Game/SandboxUI/Sidebar"));

        // A press on the sidebar's red entry spawns a menino that is already held, at the mouse
        // point: ((1760 - 960) / 108, 0, (840 - 540) / 108) = (7.41, 0, 2.78).
        Play("mouse 1760 840", "down");
        Menino spawned = Menino.AllActiveMeninos.Single();
        Assert.True(GrabHandler.Instance.HasMenino());
        Assert.Equal(OpinionColor.Red, spawned.currentOpinionColor);
        Assert.Equal("(7.41, 0.00, 2.78)", spawned.transform.position.ToString());

        Play("mouse 420 540", "wait 0.1");
        Assert.StartsWith("State_Game/SandboxUI/Sidebar (2020.00", Shown("State_Game/SandboxUI/Sidebar"));
        Play("up");
        Assert.False(GrabHandler.Instance.HasMenino());
        // Releasing at (420, 540) drops it at x = (420 - 960) / 108 = -5.00, z = 0.
        Assert.Equal("(-5.00, 0.00, 0.00)", spawned.transform.position.ToString());

        Play("mouse 1900 540", "wait 0.1");
        // With the sidebar open, (1820, 590) is the button that destroys all meninos.
        Click(1820, 590);
        Assert.Empty(Menino.AllActiveMeninos);
    }

    [Fact]
    public void PickCarryAndDropWithHoverAndGrabCursor()
    {
        StartFirstLevel();
        Menino square = MeninoAt(3f);
        Vector3 screen = Camera.main.WorldToScreenPoint(square.transform.position);
        // Pointing 20 px right of the menino's centre is enough for the hover cursor.
        Play($"mouse {screen.x + 20} {screen.y}");
        Assert.Equal("cursor-hover", CustomMouseCursor.Instance.cursorImage.sprite.name);

        // Dragging from x + 20 to x - 196 moves the mouse 216 px, so the menino moves 2 units left
        // and keeps its grab offset; the check allows one decimal place of error.
        Play("down", $"mouse {screen.x - 196} {screen.y + 108}", "wait 0.3");
        Assert.True(square.Grabbed);
        Assert.Equal("cursor-grab", CustomMouseCursor.Instance.cursorImage.sprite.name);
        Assert.StartsWith("square-grab", square.visuals.meninoSprite.sprite.name);
        float x = square.transform.position.x;
        Assert.Equal((screen.x - 960f - 216f) / 108f, x, 1);

        // After the release the menino plays its fall-and-get-up sprites.
        Play("up", "wait 0.1");
        Assert.False(square.Grabbed);
        Assert.NotEqual("cursor-grab", CustomMouseCursor.Instance.cursorImage.sprite.name);
        Assert.StartsWith("square-fall-get-up", square.visuals.meninoSprite.sprite.name);
    }

    [Fact]
    public void MeninoIsTintedByItsOpinionAndStepsThroughItsAnimation()
    {
        StartFirstLevel();
        Menino red = MeninoAt(-2f);
        SpriteRenderer sprite = red.visuals.meninoSprite;
        Assert.Equal(App.red.ToString(), sprite.color.ToString());

        // Samples the sprite name every 0.05 s over half a second; more than one distinct name
        // shows the animation advancing.
        var names = Enumerable.Range(0, 10).Select(i => { Play("wait 0.05"); return sprite.sprite.name; }).Distinct().ToList();
        Assert.True(names.Count > 1, string.Join(", ", names));
        Assert.All(names, name => Assert.StartsWith("circle-", name));
    }

    [Fact]
    public void HelpButtonTogglesThePanel()
    {
        Click(60, 1020);
        Assert.NotNull(Shown("HelpCanvas/HelpPanel"));
        Click(60, 1020);
        Assert.Null(Shown("HelpCanvas/HelpPanel"));
    }

    [Fact]
    public void CursorFollowsTheMouseAndShowsTheClick()
    {
        Play("mouse 300 200", "down");
        // The cursor image is drawn at the mouse pixel and shows the click sprite while the button
        // is held.
        Assert.Equal("Cursor/CursorImage (300.00, 200.00, 0.00) image=cursor-click color=#FFFFFFFF", Shown("Cursor/CursorImage"));
        Play("up");
        Assert.Contains("image=cursor-default", Shown("Cursor/CursorImage"));
    }

    [Fact]
    public void KillZoneDestroysAMeninoCarriedIntoIt()
    {
        StartFirstLevel();
        Menino square = MeninoAt(3f);
        Vector3 screen = Camera.main.WorldToScreenPoint(square.transform.position);
        // Carrying to (150, 162) takes the menino to world (-7.5, 0, -3.5); the test expects the
        // kill zone there to destroy it and free the hand.
        Play($"mouse {screen.x} {screen.y}", "down", "mouse 150 162", "wait 0.1");

        Assert.True(square == null);
        Assert.Equal(2, Menino.AllActiveMeninos.Count);
        Assert.False(GrabHandler.Instance.HasMenino());
        Assert.NotEqual("cursor-grab", CustomMouseCursor.Instance.cursorImage.sprite.name);
    }

    [Fact]
    public void FacingHelpersFaceTheCameraHoldTheHeightAndLookAtTheBoardWithinLimits()
    {
        StartFirstLevel();
        Transform sprite = MeninoAt(3f).visuals.transform;
        Vector3 toCamera = (Camera.main.transform.position - sprite.position).normalized;
        // The visuals face the camera, stand 0.5 units up, and the menino's root stays on the
        // ground plane.
        Assert.True(Vector3.Distance(sprite.forward, toCamera) < 0.01f);
        Assert.Equal(0.5f, sprite.position.y, 3);
        Assert.Equal(0f, sprite.parent.position.y, 3);

        Transform camera = Camera.main.transform;
        Assert.Equal("(0.00, -1.00, 0.00)", camera.forward.ToString());
        // After the board moves to (0, 20, 5), the camera is expected to look straight along +z.
        GameObject.Find("Board").transform.position = new Vector3(0f, 20f, 5f);
        Play("wait 0.1");
        Assert.Equal("(0.00, 0.00, 1.00)", camera.forward.ToString());
    }

    [Fact]
    public void LoneMeninoHeadsForTheNearestOfItsColour()
    {
        // The blue at x -1 is nearer than the red at x 3, so moving right shows the lone red chose
        // its own colour.
        EnterSandbox();
        Menino red = Spawn(0f, OpinionColor.Red);
        Spawn(3f, OpinionColor.Red);
        Spawn(-1f, OpinionColor.Blue);
        Play("wait 0.5");

        Assert.True(red.transform.position.x > 0.01f, red.transform.position.ToString());
        Assert.Equal(0f, red.transform.position.z);
    }

    [Fact]
    public void SameColourMeninosInRangeFormOneGroup()
    {
        EnterSandbox();
        // At 0, 1 and 2.5 the three reds end up grouped; the red at -6 stays alone.
        Menino first = Spawn(0f, OpinionColor.Red);
        Spawn(1f, OpinionColor.Red);
        Spawn(2.5f, OpinionColor.Red);
        Menino far = Spawn(-6f, OpinionColor.Red);
        Play("wait 1");

        Assert.Equal(3, first.Group.Count);
        Assert.True(first.IsGrouped);
        Assert.False(far.IsGrouped);
    }

    [Fact]
    public void GroupHeadsForAnotherOfItsColourNotItsOwnMembers()
    {
        EnterSandbox();
        Menino first = Spawn(0f, OpinionColor.Red);
        Spawn(1f, OpinionColor.Red);
        // Placed 2.8 units off the line; after 6 s it must join the pair's group object itself,
        // not merely a group of equal size.
        Menino lone = App.game.InstantiateMenino(new Vector3(0f, 0f, -2.8f), MeninoType.Circle, OpinionColor.Red);
        Play("wait 6");

        Assert.Equal(3, first.Group.Count);
        Assert.Same(first.Group, lone.Group);
    }

    [Fact]
    public void TalksPersuadeWhenPowerBeatsTheDefence()
    {
        EnterSandbox();
        // Each talk is a red pair beside one listener; the white gives in and the blue holds, so
        // both success and fail triggers appear.
        Spawn(-3f, OpinionColor.Red);
        Spawn(-2.5f, OpinionColor.Red);
        Menino white = Spawn(-1.5f, OpinionColor.White);
        Spawn(3f, OpinionColor.Red);
        Spawn(3.5f, OpinionColor.Red);
        Menino blue = Spawn(4.5f, OpinionColor.Blue);
        Play("wait 1");
        Assert.True(white.IsTalking && blue.IsTalking);
        // Two bubbles show while the two talks run.
        Assert.Equal(2, Renderer.Show().Count(line => line.Contains("SpeechBubble(Clone) (") && line.Contains("visible=True")));

        Play("wait 2.5");
        Assert.Equal(OpinionColor.Red, white.currentOpinionColor);
        Assert.Equal(OpinionColor.Blue, blue.currentOpinionColor);
        Assert.Contains(Renderer.Show(), line => line.Contains("SpeechBubble(Clone) (") && line.Contains("success=set"));
        Assert.Contains(Renderer.Show(), line => line.Contains("SpeechBubble(Clone) (") && line.Contains("fail=set"));

        Play("wait 1");
        Assert.DoesNotContain(Renderer.Show(), line => line.Contains("SpeechBubble"));
        Assert.True(Menino.AllActiveMeninos.All(m => !m.IsTalking));
        // Once the talks end, the bubbles are gone and no one is talking, and the persuaded white
        // cannot talk again straight away.
        Assert.False(white.CanTalk());
    }

    [Fact]
    public void CancelDialogueReleasesEveryoneAndChangesNoColour()
    {
        EnterSandbox();
        Spawn(-3f, OpinionColor.Red);
        Spawn(-2.5f, OpinionColor.Red);
        Menino white = Spawn(-1.5f, OpinionColor.White);
        Play("wait 1.5");
        Assert.True(white.IsTalking);

        // Cancelling mid-talk must free all speakers and keep the listener white.
        DialogueManager.Instance.CancelDialogue();
        Play("wait 2");
        Assert.True(Menino.AllActiveMeninos.All(m => !m.IsTalking));
        Assert.Equal(OpinionColor.White, white.currentOpinionColor);
        Assert.DoesNotContain(Renderer.Show(), line => line.Contains("SpeechBubble"));
    }
}
