using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Game screen: loads a story level or the sandbox, spawns its meninos and, in story mode, wins once
/// the level's goal holds.
/// </summary>
public class State_Game : State
{
    public GameUI gameUI;
    public SandboxUI sandboxUI;

    public Menino meninoPrefab;
    public MeninoData[] meninoData; // One per MeninoType, in its order

    public List<LevelData> levels = new List<LevelData>();
    public LevelData sandboxLevel;

    public List<LevelData> Levels => levels;
    public int CurrentLevel { get; private set; }
    public Gamemode CurrentGamemode { get; private set; }

    private LevelData loadedLevel;
    private bool levelWon;

    public override void Init()
    {
        base.Init();
        gameObject.SetActive(true);
        gameUI.Init();
    }

    public override void Advance()
    {
        base.Advance();
        gameUI.Advance();

        if (CurrentGamemode == Gamemode.Sandbox)
        {
            sandboxUI.Advance();
        }
        else if (loadedLevel != null && !levelWon && IsWon(loadedLevel.winCondition))
        {
            // Wins once per loaded level; the win animation then loads the next one.
            levelWon = true;
            gameUI.Win();
        }
    }

    public override void Exit()
    {
        DestroyAllMeninos();
        base.Exit();
        gameObject.SetActive(false);
    }

    public void LoadLevel(int level)
    {
        CurrentGamemode = Gamemode.Story;
        CurrentLevel = level;
        SetupLevel(levels[level]);
        sandboxUI.gameObject.SetActive(false);
    }

    public void LoadNextLevel()
    {
        LoadLevel(CurrentLevel + 1);
    }

    public void RestartLevel()
    {
        if (CurrentGamemode == Gamemode.Sandbox)
        {
            StartSandbox();
        }
        else
        {
            LoadLevel(CurrentLevel);
        }
    }

    public void StartSandbox()
    {
        CurrentGamemode = Gamemode.Sandbox;
        SetupLevel(sandboxLevel);
        sandboxUI.gameObject.SetActive(true);
    }

    /// <summary>
    /// Spawns the menino at the position with the data of its type and the given opinion.
    /// </summary>
    public Menino InstantiateMenino(Vector3 position, MeninoType type, OpinionColor color)
    {
        Menino menino = Instantiate(meninoPrefab, position, Quaternion.identity);
        menino.SetData(meninoData[(int)type]);
        menino.visuals.SetMeninoType(type);
        menino.currentOpinionColor = color;
        return menino;
    }

    public void DestroyAllMeninos()
    {
        foreach (Menino menino in Menino.AllActiveMeninos.ToArray())
        {
            Destroy(menino.gameObject);
        }
    }

    /// <summary>
    /// Replaces the meninos with the level's own, each spawn point at (position.x, 0, position.y).
    /// </summary>
    void SetupLevel(LevelData level)
    {
        DestroyAllMeninos();
        loadedLevel = level;
        levelWon = false;

        foreach (MeninoSpawnData spawn in level.meninos)
        {
            InstantiateMenino(new Vector3(spawn.position.x, 0f, spawn.position.y), spawn.type, spawn.color);
        }

        gameUI.SetLevelUI(level);
    }

    bool IsWon(WinCondition condition)
    {
        switch (condition)
        {
            case WinCondition.AllRed: return AllAre(OpinionColor.Red);
            case WinCondition.AllNeutral: return AllAre(OpinionColor.White);
            case WinCondition.AllBlue: return AllAre(OpinionColor.Blue);
            case WinCondition.NoRed: return NoneAre(OpinionColor.Red);
            case WinCondition.NoNeutral: return NoneAre(OpinionColor.White);
            case WinCondition.NoBlue: return NoneAre(OpinionColor.Blue);
        }

        return false;
    }

    bool AllAre(OpinionColor color) => Menino.AllActiveMeninos.TrueForAll(m => m.currentOpinionColor == color);

    bool NoneAre(OpinionColor color) => !Menino.AllActiveMeninos.Exists(m => m.currentOpinionColor == color);
}
