using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A wandering figure holding one opinion colour. It is registered in AllActiveMeninos while
/// enabled and belongs to at most one Group.
/// </summary>
public class Menino : Entity
{
    [Header("Settings")]
    public MeninoData data; // Reference to MeninoData

    /// <summary>
    /// Combat values are read from the shared MeninoData asset, so data must be assigned before any
    /// of these are used.
    /// </summary>
    public int Power => data.power;
    public int DefenseWhite => data.defenseWhite;
    public int DefenseColored => data.defenseColored;

    public MeninoType type; // Type of Menino
    public OpinionColor currentOpinionColor; // Current opinion: White, Red, or Blue
    public int currentOpinionPower; // Strength of the current opinion

    [Header("Movement")]
    public float moveSpeed = 1f; // Base movement speed
    public float smoothTime = 0.2f; // Speed of the direction calibration

    private Vector3 randomMovementDirection; // Stores the current random direction
    private float randomDirectionTimer; // Timer to control when to change direction
    private const float randomDirectionInterval = 2f; // How often to change random direction

    [Header("Collisions, Interactions and Groups")]
    public float groupDetectionRadius = 10f; // Radius to detect other Meninos for grouping

    private Group _group; // Group reference

    private bool grabbed = false; // Flag to check if the Menino is grabbed

    public MeninoVisuals visuals;

    private Rigidbody _rigidbody; // Reference to Rigidbody

    /// <summary>
    /// Static, so it is shared by every instance. OnEnable and OnDisable keep it to enabled meninos
    /// only, with no duplicates.
    /// </summary>
    public static List<Menino> AllActiveMeninos = new List<Menino>(); // List to track all active Meninos

    private bool isTalking = false; // Flag to check if the Menino is talking
    private void Awake()
    {
        _group = null; // Initialize group as null
        ResumeMoving(); // Start moving when the Menino is awake
    }

    private void OnEnable()
    {
        if (!AllActiveMeninos.Contains(this))
        {
            AllActiveMeninos.Add(this);
        }
    }

    private void OnDisable()
    {
        if (AllActiveMeninos.Contains(this))
        {
            AllActiveMeninos.Remove(this);
        }
    }

    /// <summary>
    /// Runs at the fixed physics rate. The talking cooldown only counts down while not talking, so
    /// a conversation pauses it.
    /// </summary>
    public void FixedUpdate()
    {
        // If moving and not stopped by an animation, walk toward a move target, or else at random
        if (isMoving && !visuals.StopMeninoMovement())
        {
            if (HasMoveTarget())
                MoveTowardsTarget();
            else
                RandomWalk();
        }

        // Decrease talking cooldown timer if it's active
        if (!isTalking && talkingCooldownTimer > 0)
        {
            talkingCooldownTimer -= Time.fixedDeltaTime;
        }

        visuals.Advance();
    }

    private Vector3 targetPosition; // The target position for the Menino to move towards
    private Vector3 velocity;

    public Vector3 Velocity => velocity;

    /// <summary>
    /// Moves by transform, not by Rigidbody. With moveSpeed 1 and a 0.02 s fixed step, the target
    /// is 0.02 units ahead. SmoothDamp eases toward it over smoothTime and keeps velocity between
    /// calls, and the visuals read that velocity.
    /// </summary>
    public void Move(Vector3 direction)
    {
        targetPosition = transform.position + direction * (moveSpeed * Time.fixedDeltaTime);
        transform.position = Vector3.SmoothDamp(transform.position, targetPosition, ref velocity, smoothTime);
    }

    private void RandomWalk()
    {
        // Picks a new direction every 2 s of fixed time. The timer starts at 0, so the first step
        // picks one immediately.
        randomDirectionTimer -= Time.fixedDeltaTime;
        if (randomDirectionTimer <= 0f)
        {
            // Generate a new random direction
            randomMovementDirection = GetRandomDirection();
            randomDirectionTimer = randomDirectionInterval;
        }

        // Move in the current random direction
        Move(randomMovementDirection);
    }

    private void MoveTowardsTarget()
    {
        // If there's no valid target, return
        if (target == null)
        {
            return;
        }

        // Calculate the direction towards the target and normalize it
        Vector3 directionToTarget = (target.transform.position - transform.position).normalized;

        // Move the Menino in the direction of the target
        Move(directionToTarget);
    }

    /// <summary>
    /// Normalized to unit length. If both random parts are near zero the result is a zero vector,
    /// and the menino stands still for that interval.
    /// </summary>
    private Vector3 GetRandomDirection()
    {
        // Generate a random 2D direction (x, z)
        return new Vector3(UnityEngine.Random.Range(-1f, 1f), 0f, UnityEngine.Random.Range(-1f, 1f)).normalized;
    }

    /// <summary>
    /// Caps OverlapSphereNonAlloc at 50 hits. Further colliders in range are ignored.
    /// </summary>
    private Collider[] _detectedColliders = new Collider[50]; // Preallocated array to store colliders
    private bool isMoving = true; // Flag to check if the Menino is moving

    private float talkingCooldownDuration = 3f; // Duration of the talking cooldown
    private float talkingCooldownTimer; // Timer to track talking cooldown

    private Menino target; // Reference to the Menino that this Menino is moving towards

    /// <summary>
    /// Grouped meninos never look for a target. Otherwise target is cleared, then set to the
    /// nearest menino of the same colour within groupDetectionRadius.
    /// </summary>
    private bool HasMoveTarget()
    {
        if (_group != null)
        {
            return false;
        }

        // Get all colliders within the detection radius
        int numDetected = Physics.OverlapSphereNonAlloc(
            transform.position,
            groupDetectionRadius,
            _detectedColliders
        );

        float closestDistance = float.MaxValue;
        target = null;

        for (int i = 0; i < numDetected; i++)
        {
            // Colliders without a Menino, and this menino's own collider, are skipped.
            Menino otherMenino = _detectedColliders[i].GetComponent<Menino>();

            // Check if the detected object is a valid Menino and not itself
            if (otherMenino != null && otherMenino != this &&
                otherMenino.currentOpinionColor == currentOpinionColor)
            {
                // Calculate the distance between the two Meninos
                float distance = Vector3.Distance(transform.position, otherMenino.transform.position);

                // Update the closest Menino if this one is closer
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    target = otherMenino;
                }
            }
        }

        // If a closest Menino is found, there is a target
        if (target != null)
        {
            return true;
        }

        return false;
    }

    // --- Group Methods ---
    public void JoinGroup(Group group)
    {
        _group = group;
    }

    /// <summary>
    /// The group removes the member itself. _group is cleared afterwards so the log can still read
    /// the size before removal.
    /// </summary>
    public void LeaveGroup()
    {
        if (_group != null)
        {
            // Log the exit from the group with the size before updating it
            Debug.Log($"{currentOpinionColor}{type} is leaving group of {_group.Members.Count} members.");

            // Let the group handle the removal and size update
            _group.RemoveMenino(this);

            // Remove the reference to the group
            _group = null;
        }
    }

    // --- Utility Methods ---
    public bool HasSameColor(Menino other)
    {
        return currentOpinionColor == other.currentOpinionColor;
    }

    /// <summary>
    /// Membership in a group of one does not count as grouped.
    /// </summary>
    public bool IsGrouped => this.Group != null && this.Group.Count > 1;
    public Group Group => _group; // Property to access the group

    public void SetData(MeninoData data)
    {
        this.data = data;
    }

    public bool Grabbed => grabbed;
    public void SetGrabbed(bool grabbed) => this.grabbed = grabbed;

    public void SetTalking(bool talking) => this.isTalking = talking;
    /// <summary>
    /// Sets the cooldown to 3 s. FixedUpdate only reduces it while not talking.
    /// </summary>
    public void StartTalkingCooldown() => this.talkingCooldownTimer = talkingCooldownDuration;

    /// <summary>
    /// Looked up on first access and cached afterwards.
    /// </summary>
    public Rigidbody Rigidbody
    { // Property to access Rigidbody
        get
        {
            if (_rigidbody == null)
            {
                _rigidbody = GetComponent<Rigidbody>();
            }
            return _rigidbody;
        }
    }

    public bool IsTalking => isTalking; // Property to check if the Menino is talking
    public void StopMoving() => isMoving = false; // Method to stop moving
    public void ResumeMoving() => isMoving = true; // Method to resume moving

    /// <summary>
    /// Talking needs all three: not already talking, cooldown at or below zero, and no fall, get-up
    /// or grab animation playing.
    /// </summary>
    public bool CanTalk()
    {
        return !isTalking && talkingCooldownTimer <= 0 && !visuals.StopMeninoDialogue();
    }

    private void OnDestroy()
    {
        // Null-safe, so destroying an ungrouped menino does nothing here.
        _group?.RemoveMenino(this); // Ensure group update on destroy
    }

    /// <summary>
    /// Editor aid: a line to the last move target, and a sphere that is green while CanTalk holds.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawLine(transform.position, targetPosition);

        Gizmos.color = CanTalk() ? Color.green : Color.red;
        Gizmos.DrawSphere(targetPosition + new Vector3(0, 1, 1), 0.1f);
    }
}
