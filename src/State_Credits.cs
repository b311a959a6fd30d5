/*
 * The credits state runs the base Init and Exit, then shows or hides its own GameObject.
 */
using UnityEngine;

public class State_Credits : State
{
    public override void Init()
    {
        base.Init();
        gameObject.SetActive(true);
    }

    public override void Exit()
    {
        base.Exit();
        gameObject.SetActive(false);
    }
}
