/*
 * A base class for app states. It keeps a list of entities; Init and Advance forward to each one
 * in the order they were added, and Exit only logs. AddAndInitEntity initializes a new entity at
 * once, while AddEntity waits for the next Init. Subclasses call base before adding their own
 * steps.
 */
using System.Collections.Generic;
using UnityEngine;

public class State : MonoBehaviour
{
    List<Entity> entities = new List<Entity>();

    public virtual void Init()
    {
        Debug.Log(gameObject + ".Init()");

        foreach (Entity entity in entities)
        {
            entity.Init();
        }
    }

    public virtual void Advance()
    {
        foreach (Entity entity in entities)
        {
            entity.Advance();
        }
    }

    public virtual void Exit()
    {
        Debug.Log(gameObject + ".Exit()");
    }
    
    public virtual Entity AddAndInitEntity(Entity entity)
    {
        entities.Add(entity);
        
        entity.Init();
        
        return entity;
    }

    public virtual Entity AddEntity(Entity entity)
    {
        entities.Add(entity);
        
        return entity;
    }
}
