/*
 * Controls a bubble animation through an Animator's "visible" bool and its "success" and "fail"
 * triggers, and prints a log line for each call.
 */
using UnityEngine;

public class SpeechBubble : MonoBehaviour
{
    public Animator anim;
    public RectTransform smallBubbleA;
    public RectTransform smallBubbleB;

    public void Open()
    {
        print("Open");
        anim.SetBool("visible", true);
    }

    public void Close()
    {
        print("Close");
        anim.SetBool("visible", false);
    }

    public void ShowResult(bool success)
    {
        print($"ShowResult: {success}");
        // A trigger stays set until the animator consumes it.
        if (success) anim.SetTrigger("success");
        else anim.SetTrigger("fail");
    }
}
