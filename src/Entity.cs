using UnityEngine;

/// <summary>
/// Base for objects whose state is advanced by a manager; DEBUG_AutoUpdate lets one advance itself
/// every frame.
/// </summary>
public class Entity : MonoBehaviour
{
    public bool DEBUG_AutoUpdate;

    // Create entity
    public virtual void Init()
    {

    }

    // This is for every advanced state
    public virtual void Advance()
    {

    }

    // This is for auto update
    protected virtual void Update()
    {
        if(DEBUG_AutoUpdate)
            Advance();
    }
}
