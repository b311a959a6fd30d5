using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Runs the talks between a group and the meninos of another colour that meet it: a speech bubble,
/// then persuasion of each listener by the speakers' summed power against its defence, then a cooldown.
/// Several talks can run at once.
/// </summary>
public class DialogueManager : MonoBehaviour
{
    public static DialogueManager Instance { get; private set; }

    public SpeechBubble speechBubblePrefab; // Spawned on this object's canvas, one per talk

    public float talkTime = 2f; // Time before the persuasion
    public float resultTime = 1f; // Time the result shows before the talk ends

    private class Dialogue
    {
        public List<Menino> speakers;
        public List<Menino> listeners;
        public OpinionColor color; // The speakers' colour
        public SpeechBubble bubble;
    }

    private List<Dialogue> dialogues = new List<Dialogue>();

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Copies both lists, since a group's members change as the group does.
    /// </summary>
    public void StartDialogue(List<Menino> speakers, List<Menino> listeners)
    {
        Dialogue dialogue = new Dialogue
        {
            speakers = new List<Menino>(speakers),
            listeners = new List<Menino>(listeners),
            color = speakers[0].currentOpinionColor,
        };

        foreach (Menino menino in dialogue.speakers.Concat(dialogue.listeners))
        {
            menino.SetTalking(true);
            menino.StopMoving();
        }

        // The bubble opens between the two sides, each small bubble toward its side.
        Vector3 speakersPoint = Camera.main.WorldToScreenPoint(GetCenter(dialogue.speakers));
        Vector3 listenersPoint = Camera.main.WorldToScreenPoint(GetCenter(dialogue.listeners));

        dialogue.bubble = Instantiate(speechBubblePrefab, transform);
        dialogue.bubble.transform.position = Vector3.Lerp(speakersPoint, listenersPoint, 0.5f);
        dialogue.bubble.smallBubbleA.position = Vector3.Lerp(speakersPoint, listenersPoint, 0.25f);
        dialogue.bubble.smallBubbleB.position = Vector3.Lerp(speakersPoint, listenersPoint, 0.75f);
        dialogue.bubble.Open();

        dialogues.Add(dialogue);
        StartCoroutine(DialogueCor(dialogue));
    }

    /// <summary>
    /// Ends every talk at once, changing no colour.
    /// </summary>
    public void CancelDialogue()
    {
        StopAllCoroutines();

        foreach (Dialogue dialogue in dialogues.ToArray())
        {
            EndDialogue(dialogue);
        }
    }

    IEnumerator DialogueCor(Dialogue dialogue)
    {
        yield return new WaitForSeconds(talkTime);

        int power = 0;
        foreach (Menino speaker in dialogue.speakers)
        {
            if (speaker != null)
                power += speaker.Power;
        }

        // A listener whose defence is beaten takes the speakers' colour.
        bool persuaded = false;
        foreach (Menino listener in dialogue.listeners)
        {
            if (listener == null)
                continue;

            int defense = listener.currentOpinionColor == OpinionColor.White ? listener.DefenseWhite : listener.DefenseColored;
            if (power > defense)
            {
                listener.currentOpinionColor = dialogue.color;
                persuaded = true;
            }
        }
        dialogue.bubble.ShowResult(persuaded);

        yield return new WaitForSeconds(resultTime);

        EndDialogue(dialogue);
    }

    /// <summary>
    /// Closes and removes the bubble, and releases every participant still alive with a talking cooldown.
    /// </summary>
    void EndDialogue(Dialogue dialogue)
    {
        dialogue.bubble.Close();
        Destroy(dialogue.bubble.gameObject);

        foreach (Menino menino in dialogue.speakers.Concat(dialogue.listeners))
        {
            if (menino == null)
                continue;

            menino.SetTalking(false);
            menino.StartTalkingCooldown();
            menino.ResumeMoving();
        }

        dialogues.Remove(dialogue);
    }

    Vector3 GetCenter(List<Menino> meninos)
    {
        Vector3 center = Vector3.zero;
        foreach (Menino menino in meninos)
        {
            center += menino.transform.position;
        }
        return center / meninos.Count;
    }
}
