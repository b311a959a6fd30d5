/*
 * Owns all groups. On physics steps it regroups meninos on a timer and moves every group on each
 * step. Every groupsCheckInterval seconds, UpdateGroups runs each group's flocking step, places
 * every ungrouped active menino through TryAddToGroup, then drops empty groups. Between checks
 * only Group.Update runs. A menino that comes near a group of another color starts a dialogue
 * instead of joining.
 */
using System.Collections.Generic;
using UnityEngine;

public class GroupManager : MonoBehaviour
{
    public static GroupManager Instance { get; private set; }

    public float groupFormationRadius = 2f;
    public float groupsCheckInterval = 1f;
    private float groupCheckTimer = 0f;

    public List<Group> Groups
	{
        get { return groups; }
	}
    private List<Group> groups = new List<Group>();

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Destroy(gameObject);
        }

        // Starting at the full interval delays the first regrouping by groupsCheckInterval
        // seconds.
        groupCheckTimer = groupsCheckInterval;
    }

    private void FixedUpdate()
    {
        groupCheckTimer -= Time.fixedDeltaTime;
        if (groupCheckTimer <= 0)
        {
            UpdateGroups();
            groupCheckTimer = groupsCheckInterval;
        }

        foreach (Group group in groups)
        {
            group.Update();
        }
    }

    void UpdateGroups()
    {
        foreach (Group group in groups)
        {
            group.UpdateMembers();
        }

        foreach (var menino in Menino.AllActiveMeninos)
        {
            if (!menino.IsGrouped)
            {
                TryAddToGroup(menino);
            }
        }

        groups.RemoveAll(g => g.IsEmpty());
    }

    /// <summary>
    /// Only the first group with any member in radius is considered. If it has the same color, the
    /// menino moves into it. If the color differs, a dialogue starts when the menino can talk;
    /// otherwise the menino stays ungrouped until the next check. A new group is created only when
    /// no group is in range.
    /// </summary>
    public void TryAddToGroup(Menino menino)
    {
        foreach (Group group in groups)
        {
            if (group.IsInGroupRadius(menino))
            {
                if (group.HasSameColor(menino))
                {
                    menino.LeaveGroup();
                    group.AddMenino(menino);
                }
                else
                {
                    if(menino.CanTalk())
                    {
						menino.StopMoving();
                        group.StopMoving();
                        DialogueManager.Instance.StartDialogue(group.Members, new List<Menino>() { menino });
                    }
                }
                return;
            }
        }

        CreateNewGroup(menino);
    }

    void CreateNewGroup(Menino character)
    {
        Group newGroup = new Group(groupFormationRadius);
        newGroup.AddMenino(character);
        groups.Add(newGroup);
    }

    /// <summary>
    /// Draws each group's center, its formation radius around that center, and a line between every
    /// pair of members, drawing each pair twice.
    /// </summary>
    private void OnDrawGizmos()
    {
        foreach (Group group in groups)
        {
            Vector3 groupCenter = group.GetGroupCenter();
            Gizmos.color = Color.green;
            Gizmos.DrawSphere(groupCenter, 0.2f);

            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(groupCenter, group.FormationRadius);

            foreach (Menino menino in group.Members)
            {
                foreach (Menino otherMenino in group.Members)
                {
                    if (menino != otherMenino)
                    {
                        Gizmos.color = Color.red;
                        Gizmos.DrawLine(menino.transform.position, otherMenino.transform.position);
                    }
                }
            }
        }
    }
}
