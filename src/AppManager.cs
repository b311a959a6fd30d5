/*
 * Top-level state machine that holds the menu, game and credits states and exposes itself as a
 * static instance. Awake exits every state and enters one, and Update advances the current state
 * each frame. The public navigation methods cancel any running dialogue and switch state inside a
 * TransitionUI transition. Every navigation call except GoToGame is refused while the game UI
 * plays its win animation, and the Is* queries report the active state and game mode to components
 * such as the navigation bar.
 */
using UnityEngine;

public class AppManager : MonoBehaviour
{
    public static AppManager instance { get; private set; }

    public State_Menu menu;
    public State_Game game;
    public State_Credits credits;

    [Header("Colors")]
    public Color blue;
    public Color red;
    public Color white;

    /// <summary>
    /// Null until Awake calls SetState. Update calls Advance on it without a null check, so it
    /// relies on Awake having run first.
    /// </summary>
    private State currentState;

    [Header("DEBUG")]
    public bool DEBUG_IgnoreAutoStateSet;
    public State testState;

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(this);
        }
        else
        {
            instance = this;
        }

        // With the debug flag, every state except testState is exited first, so only the chosen
        // state is initialised by SetState.
        if (DEBUG_IgnoreAutoStateSet)
        {
            if (testState != menu)
                menu.Exit();
            if (testState != game)
                game.Exit();
            if (testState != credits)
                credits.Exit();
            SetState(testState);
        }
        else
        {
            menu.Exit();
            game.Exit();
            credits.Exit();
            SetState(menu);
        }
    }

    void Update()
    {
        currentState.Advance();

        if (Input.GetKeyDown(KeyCode.R))
        {
            RestartLevel();
        }
    }

    /// <summary>
    /// Ignores a request for the state already active. Otherwise it exits the old state before
    /// initialising the new one. The first call has no state to exit.
    /// </summary>
    void SetState(State state)
    {
        if (state == currentState)
            return;

        if (currentState != null)
        {
            currentState.Exit();
        }
        currentState = state;

        currentState.Init();
    }

    public void GoToMenu()
    {
        if (game.gameUI.InWinAnimation)
            return;

        if (DialogueManager.Instance != null)
        {
            DialogueManager.Instance.CancelDialogue();
        }

        // The state change runs in the first callback given to StartTransition; the second
        // callback only logs.
        TransitionUI.instance.StartTransition(() =>
        {
            SetState(menu);
        }, () =>
        {
            Debug.Log("GoToMenu");
        });
    }

    public void GoToSandbox()
    {
        if (game.gameUI.InWinAnimation)
            return;

        if (DialogueManager.Instance != null)
        {
            DialogueManager.Instance.CancelDialogue();
        }

        TransitionUI.instance.StartTransition(() =>
        {
            SetState(game);
            game.StartSandbox();
        }, () =>
        {
            Debug.Log("Start Sandbox");
        });

    }

    public void LoadLevel(int level)
    {
        if (game.gameUI.InWinAnimation)
            return;

        if (DialogueManager.Instance != null)
        {
            DialogueManager.Instance.CancelDialogue();
        }

        TransitionUI.instance.StartTransition(() =>
        {
            SetState(game);
            game.LoadLevel(level);
        }, () =>
        {
            Debug.Log("Loaded level: " + level);
        });
    }

    public void LoadNextLevel()
    {
        if (game.gameUI.InWinAnimation)
            return;

        if (DialogueManager.Instance != null)
        {
            DialogueManager.Instance.CancelDialogue();
        }

        // Past the last level the player goes to the sandbox instead: with 3 levels and
        // CurrentLevel 2, 2 + 1 >= 3 holds. The transition below only calls game.LoadNextLevel and
        // does not go through SetState.
        if (game.CurrentLevel + 1 >= game.Levels.Count)
        {
            GoToSandbox();
            return;
        }

        TransitionUI.instance.StartTransition(() =>
        {
            game.LoadNextLevel();
        }, () =>
        {
            Debug.Log("Loaded next level:");
        });
    }

    public void RestartLevel()
    {
        if (game.gameUI.InWinAnimation)
            return;

        // Restarting, including through the R key in Update, does nothing outside the game state.
        if (currentState != game)
            return;

        if (DialogueManager.Instance != null)
        {
            DialogueManager.Instance.CancelDialogue();
        }

        print("RestartLevel");
        TransitionUI.instance.StartTransition(() =>
        {
            game.RestartLevel();
        }, () =>
        {
            Debug.Log("Restart level");
        });
    }

    /// <summary>
    /// Switches at once, with no transition, no dialogue cancel and no win-animation check.
    /// </summary>
    public void GoToGame()
    {
        SetState(game);
    }

    public bool IsInMenu()
    {
        return currentState == menu;
    }

    public bool IsInSandbox()
    {
        return currentState == game && game.CurrentGamemode == Gamemode.Sandbox;
    }

    public bool IsInStory()
    {
        return currentState == game && game.CurrentGamemode == Gamemode.Story;
    }

    private void DEBUG_SetMenuState()
    {
        SetState(menu);
    }

    private void DEBUG_SetGameState()
    {
        SetState(game);
    }

    private void DEBUG_SetCreditsState()
    {
        SetState(credits);
    }
}
