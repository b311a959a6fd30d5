/*
 * Holds one crowd of Menino members and steers them together. Its color comes from the first
 * member, and membership is tested by distance to any member. There are two steering routines.
 * UpdateMembers runs at each GroupManager check and is scaled by time. MoveGroup runs every
 * physics step through Update and blends pull to the center, spacing, shared velocity and a pull
 * toward a nearby target chosen by FindTarget.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Group
{
	public List<Menino> Members
	{
		get { return members; }
	}
	public float FormationRadius
	{
		get { return formationRadius; }
	}
	public int Count
	{
        get
        {
			if (members == null)
				return 0;

			return members.Count;
		}
	}

	/// <summary>
	/// The first member's opinion color stands for the whole group; an empty group reports White.
	/// </summary>
	public OpinionColor Color
	{
        get
        {
			if (members?.Count > 0)
			{
				return members[0].currentOpinionColor;
			}
			return OpinionColor.White;
		}
	}


	private float formationRadius;
	private const float minSeparationDistance = 0.35f;
	private float searchRadius = 3f;
	private List<Menino> members = new List<Menino>();
	public Group(float formationRadius)
	{
		this.formationRadius = formationRadius;
	}

	public void Update()
	{
		MoveGroup();
	}

	/// <summary>
	/// Duplicates are ignored. JoinGroup is called only when the menino is actually added, which
	/// keeps the menino's side paired with this list.
	/// </summary>
	public void AddMenino(Menino character)
	{
		if (!members.Contains(character))
		{
			members.Add(character);
			character.JoinGroup(this);
		}
	}

	public void RemoveMenino(Menino menino)
	{
		if (members.Contains(menino))
		{
			members.Remove(menino);
		}
	}
	/// <summary>
	/// True when any member, not the center, lies within formationRadius, so a stretched group
	/// accepts meninos far from its center.
	/// </summary>
	public bool IsInGroupRadius(Menino menino)
	{
		foreach (var member in members)
		{
			if (Vector3.Distance(member.transform.position, menino.transform.position) <= formationRadius)
			{
				return true;
			}
		}
		return false;
	}

	public bool HasSameColor(Menino character)
	{
		foreach (var member in members)
		{
			if (member.HasSameColor(character))
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Flocking step. The cohesion term lerps the position 5% toward the center, so after the
	/// position is subtracted it equals 0.05 × (center − position): a member at the origin with
	/// center (2,0,0) gets (0.1,0,0). Each neighbour nearer than 0.35 adds a push of 1/distance
	/// away from it.
	/// </summary>
	public void UpdateMembers()
	{
		if (members.Count == 0)
			return;

		Vector3 groupCenter = GetGroupCenter();
		Vector3 averageDirection = GetAverageDirection();

		foreach (var member in members)
		{
			Vector3 separationForce = Vector3.zero;

			foreach (var otherMember in members)
			{
				if (otherMember == member)
					continue;

				float distance = Vector3.Distance(member.transform.position, otherMember.transform.position);
				if (distance < minSeparationDistance)
				{
					separationForce += (member.transform.position - otherMember.transform.position).normalized / distance;
				}
			}

			Vector3 alignmentForce = Vector3.Lerp(member.transform.forward, averageDirection, 0.1f);
			Vector3 cohesionForce = Vector3.Lerp(member.transform.position, groupCenter, 0.05f);
			// The summed forces are normalised here and then scaled by moveSpeed and frame time.
			Vector3 finalDirection = (alignmentForce + cohesionForce - member.transform.position + separationForce).normalized;

			member.Move(finalDirection * (member.moveSpeed * Time.deltaTime));
		}
	}

	/// <summary>
	/// Sums the positions of non-null members and divides by the list's Count.
	/// </summary>
	public Vector3 GetGroupCenter()
	{
		Vector3 center = Vector3.zero;

		foreach (var member in members)
		{
			if (member == null)
				continue;

			center += member.transform.position;
		}

		return center / members.Count;
	}

	public Vector3 GetAverageDirection()
	{
		if (members.Count == 0)
			return Vector3.zero;

		Vector3 direction = Vector3.zero;
		foreach (var member in members)
		{
			direction += member.transform.forward;
		}
		return direction.normalized;
	}

	/// <summary>
	/// The four passes share closestDistance, so a later candidate wins only if it is strictly
	/// closer than every earlier one and within searchRadius (3); on a tie the earlier pass keeps
	/// the target. Pass order: white meninos outside this group, white groups, groups of this
	/// color, then meninos of this color outside this group. Returns null when nothing is in range.
	/// </summary>
	private Vector3? FindTarget()
	{
		float closestDistance = float.MaxValue;
		Vector3? target = null;

		foreach (var menino in Menino.AllActiveMeninos)
		{
			if (menino.currentOpinionColor == OpinionColor.White && menino.Group != this)
			{
				float distance = Vector3.Distance(GetGroupCenter(), menino.transform.position);
				if (distance < searchRadius && distance < closestDistance)
				{
					closestDistance = distance;
					target = menino.transform.position;
				}
			}
		}

		foreach (var group in GroupManager.Instance.Groups)
		{
			if (group != this && group.Color == OpinionColor.White)
			{
				float distance = Vector3.Distance(GetGroupCenter(), group.GetGroupCenter());
				if (distance < searchRadius && distance < closestDistance)
				{
					closestDistance = distance;
					target = group.GetGroupCenter();
				}
			}
		}

		foreach (var group in GroupManager.Instance.Groups)
		{
			if (group != this && group.Color == this.Color)
			{
				float distance = Vector3.Distance(GetGroupCenter(), group.GetGroupCenter());
				if (distance < searchRadius && distance < closestDistance)
				{
					closestDistance = distance;
					target = group.GetGroupCenter();
				}
			}
		}

		foreach (var menino in Menino.AllActiveMeninos)
		{
			if (menino.currentOpinionColor == this.Color && menino.Group != this)
			{
				float distance = Vector3.Distance(GetGroupCenter(), menino.transform.position);
				if (distance < searchRadius && distance < closestDistance)
				{
					closestDistance = distance;
					target = menino.transform.position;
				}
			}
		}

		return target;
	}

	/// <summary>
	/// Gives every member the same unit direction from the group center to the target, with no
	/// scaling by speed or time.
	/// </summary>
	private void MoveToward(Vector3 targetPosition)
	{
		Vector3 directionToTarget = (targetPosition - GetGroupCenter()).normalized;

		foreach (var member in members)
		{
			member.Move(directionToTarget);
		}
	}

	public void MoveGroup()
	{
		Vector3 groupCenter = GetGroupCenter();

		foreach (var member in members)
		{
			Vector3 directionToCenter = (groupCenter - member.transform.position).normalized;
			Vector3 separationForce = Vector3.zero;
			Vector3 alignmentForce = Vector3.zero;

			foreach (var otherMember in members)
			{
				if (otherMember == member)
					continue;

				float distance = Vector3.Distance(member.transform.position, otherMember.transform.position);

				// Separation starts at half the formation radius. With radius 2, a neighbour 0.5
				// away pushes with strength 1/0.5 = 2.
				if (distance < formationRadius * 0.5f)
				{
					separationForce += (member.transform.position - otherMember.transform.position).normalized / distance;
				}

				alignmentForce += otherMember.Velocity;
			}

			// A lone member has no neighbours, so its alignment stays zero, and its direction to
			// the center is zero as well.
			if (members.Count > 1)
			{
				alignmentForce /= (members.Count - 1);
				alignmentForce.Normalize();
			}

			Vector3 targetForce = Vector3.zero;
			// The target is searched again for every member.
			Vector3? target = FindTarget();
			if (target.HasValue)
			{
				targetForce = (target.Value - member.transform.position).normalized;
			}

			// The weights are fixed: target 0.5, center 0.4, separation 0.3, alignment 0.2. The
			// normalised result goes to Move unscaled.
			Vector3 direction = (directionToCenter * 0.4f + separationForce * 0.3f + alignmentForce * 0.2f + targetForce * 0.5f);
			direction.Normalize();

			member.Move(direction);
		}
	}

	public bool IsEmpty()
	{
		return members.Count == 0;
	}

	public void StopMoving()
	{
		foreach (var member in members)
		{
			member.StopMoving();
		}
	}

	public void ResumeMoving()
	{
		foreach (var member in members)
		{
			member.ResumeMoving();
		}
	}
}
