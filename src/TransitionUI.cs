using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// Manages the UI transition effects between states or scenes.
/// </summary>
public class TransitionUI : MonoBehaviour
{
    public static TransitionUI instance { get; private set; }

    public Animator transitionAnim;

    /// <summary>
    /// Indicates if a transition is currently in progress.
    /// </summary>
    public bool InTransition => inTransition;

    private bool inTransition = false;

    private void Awake()
    {
        // A duplicate removes only this component and leaves its GameObject in place.
        if (instance != null && instance != this)
        {
            Destroy(this);
            return;
        }

        instance = this;
    }

    /// <summary>
    /// Starts a transition with a midway callback and a finished callback.
    /// </summary>
    public void StartTransition(Action midwayCallback, Action finishedCallback)
    {
        // Calls made during a running transition are dropped, and their callbacks never run.
        if (inTransition) return;

        StartCoroutine(TransitionCor(midwayCallback, finishedCallback));
    }

    /// <summary>
    /// Timeline: enter trigger, midway callback at 0.5 s, exit trigger at 0.7 s, finished callback
    /// at 0.9 s. WaitForSeconds uses scaled time, so a timeScale of zero stalls it.
    /// </summary>
    private IEnumerator TransitionCor(Action midwayCallback, Action finishedCallback)
    {
        inTransition = true;

        transitionAnim.SetTrigger("enter");

        yield return new WaitForSeconds(0.5f);

        midwayCallback?.Invoke();

        yield return new WaitForSeconds(0.2f);

        transitionAnim.SetTrigger("exit");

        yield return new WaitForSeconds(0.2f);

        finishedCallback?.Invoke();

        inTransition = false;
    }
}
