/*
 * A ScriptableObject asset describing one level: its name, its win condition, and the meninos to
 * spawn, each with a position, type and opinion color. GetLevelGoal turns the condition into the
 * goal text that GameUI displays.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "LevelData", menuName = "Level", order = 1)]
public class LevelData : ScriptableObject
{
    public string levelName;
    public WinCondition winCondition;

    public string GetLevelGoal()
    {
        switch (winCondition)
        {
            case WinCondition.None: return "";
            case WinCondition.AllRed: return "make all meninos red";
            case WinCondition.AllNeutral: return "make all meninos neutral";
            case WinCondition.AllBlue: return "make all meninos blue";
            case WinCondition.NoRed: return "make no meninos red";
            case WinCondition.NoNeutral: return "make no meninos neutral";
            case WinCondition.NoBlue: return "make no meninos blue";
        }

        // Reached only for a value the switch does not list; it gives the same empty goal as None.
        return "";
    }

    public List<MeninoSpawnData> meninos = new List<MeninoSpawnData>();
}

[System.Serializable]
public class MeninoSpawnData
{
    public Vector2 position;
    public MeninoType type;
    public OpinionColor color;
}
