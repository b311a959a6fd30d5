/*
 * Declares four shared enums that other code uses as fixed value sets; no behaviour is defined
 * here.
 */
using UnityEngine;

public enum MeninoType
{
    Circle,
    Triangle,
    Square,
}

public enum Gamemode
{
    Story,
    Sandbox,
}

public enum OpinionColor
{
    Red,
    Blue,
    White,
}

public enum WinCondition
{
    None,
    AllRed,
    AllNeutral,
    AllBlue,
    NoRed,
    NoNeutral,
    NoBlue,
}
