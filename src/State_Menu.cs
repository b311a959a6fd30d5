/*
 * The menu state runs the base Init and Exit, then activates or deactivates its own GameObject.
 */
using UnityEngine;

public class State_Menu : State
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
