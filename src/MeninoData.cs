/*
 * An asset holding a menino's power, its two defense values and its named sprite animations, which
 * can chain through nextAnim.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "MeninoData", menuName = "Meninos", order = 1)]
public class MeninoData : ScriptableObject
{
    public int power;
    public int defenseWhite;
    public int defenseColored;

    public MeninoAnimation[] animations;
}

[System.Serializable]
public class MeninoAnimation
{
    public string name;
    public Sprite[] sprites;
    public string nextAnim; // what to play after this one
}
