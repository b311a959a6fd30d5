/*
 * Renders one menino each time Advance is called. It tints the sprite by opinion color, uses
 * velocity to set facing and flip, steps a frame clock, and picks an animation by name from
 * menino.data.animations. Grab, then fall-get-up, take priority over talking, walking and idle.
 * StopMeninoMovement and StopMeninoDialogue let Menino pause while fall, get-up or grab clips
 * play.
 */
using UnityEngine;

public class MeninoVisuals : MonoBehaviour
{
    [Header("Settings")]
    public Menino menino; // Reference to the Menino script
    public SpriteRenderer meninoSprite; // Sprite renderer for the Menino

    public float frameRate = 10f; // Frame rate for the animation

    MeninoAnimation currentAnimation; // Current animation being played
    int currentFrame;
    float timeSinceLastFrame;
    /// <summary>
    /// Facing only changes when z velocity passes ±0.01, so a nearly stopped menino keeps its last
    /// up or down direction.
    /// </summary>
    bool lookingUp;

    MeninoType meninoType; // Type of Menino
        
    public void Advance()
    {
        // set sprite color
        if (meninoSprite != null)
        {
            if (menino.currentOpinionColor == OpinionColor.Red)
            {
                meninoSprite.color = AppManager.instance.red;
            }
            else if (menino.currentOpinionColor == OpinionColor.Blue)
            {
                meninoSprite.color = AppManager.instance.blue;
            }
            else if (menino.currentOpinionColor == OpinionColor.White)
            {
                meninoSprite.color = AppManager.instance.white;
            }
        }

        if(menino.Velocity.z > 0.01)
        {
            lookingUp = true;
        }
        if (menino.Velocity.z < -0.01)
        {
            lookingUp = false;
        }

        // flipX follows the same ±0.01 rule on x, so the sprite keeps its last horizontal flip
        // when x velocity is near zero.
        if (menino.Velocity.x > 0.01)
        {
            meninoSprite.flipX = false;
        }
        if (menino.Velocity.x < -0.01)
        {
            meninoSprite.flipX = true;
        }

        // On the first call, idle-down is started before any frame stepping.
        if (currentAnimation == null)
        {
            Play("idle-down");
        }

        timeSinceLastFrame += Time.deltaTime;
        // At frameRate 10, a frame advances once 0.1 s has built up. The timer resets to 0 rather
        // than subtracting the interval, so leftover time is dropped.
        if (timeSinceLastFrame >= 1f / frameRate)
        {
            currentFrame++;
            timeSinceLastFrame = 0f;
            if (currentFrame >= currentAnimation.sprites.Length)
            {
                // An empty nextAnim loops the clip from frame 0; otherwise the clip hands off to
                // the animation it names.
                if (currentAnimation.nextAnim == "")
                {
                    currentFrame = 0;
                }
                else
                {
                    Play(currentAnimation.nextAnim);
                }
            }
        }

        if (menino.Grabbed) 
        {
            if (!currentAnimation.name.Contains("grab"))
            {
                Play("grab");
            }
        }
        else if (currentAnimation.name.Contains("grab"))
        {
            Play("fall-get-up");
        }
        else if(!currentAnimation.name.Contains("fall-get-up"))
        {
            if (menino.IsTalking)
            {
                if (lookingUp)
                {
                    Play("talking-up");
                }
                else
                {
                    Play("talking-down");
                }
            }
            else if (menino.Velocity.magnitude > 0.1f)
            {
                if (lookingUp)
                {
                    Play("walking-up");
                }
                else
                {
                    Play("walking-down");
                }
            }
            else
            {
                if (lookingUp)
                {
                    Play("idle-up");
                }
                else
                {
                    Play("idle-down");
                }
            }
        }

        if(currentAnimation != null)
        {
            meninoSprite.sprite = currentAnimation.sprites[currentFrame];
        }
    }



    void Play(string name)
    {
        // Playing the current clip again does nothing, so calling Play every frame does not
        // restart it.
        if (currentAnimation != null && name == currentAnimation.name) return;

        currentAnimation = GetAnim(name);

        if(currentAnimation == null)
        {
            Debug.LogError("animation: (" + name + ") was not found");
        }    
        // The frame resets even when the name is not found, leaving currentAnimation null.
        currentFrame = 0;
    }

    public void SetMeninoType(MeninoType type)
    {
        menino.type = type;
        // Writes the type to both menino.type and the local copy so the two agree.
        this.meninoType = type;
    }

    MeninoAnimation GetAnim(string name)
    {
        // A linear search by exact name; if names repeat, the first match wins.
        foreach(MeninoAnimation a in menino.data.animations)
        {
            if(a.name == name)
            {
                return a;
            }
        }
        return null;
    }
    
    public bool StopMeninoMovement()
    {
        if(currentAnimation == null)
        {
            return false;
        }

        // A substring test, so it matches both fall and fall-get-up clips and holds movement for
        // the whole clip.
        return currentAnimation.name.Contains("fall");
    }

    public bool StopMeninoDialogue()
    {
        if (currentAnimation == null)
        {
            return false;
        }

        // Names are matched by substring, so one check may match several clips; any fall, get-up
        // or grab clip blocks dialogue.
        if (currentAnimation.name.Contains("fall"))
        {
            return true;
        }
        else if (currentAnimation.name.Contains("get-up"))
        {
            return true;
        }
        else if (currentAnimation.name.Contains("grab"))
        {
            return true;
        }
        return false;
    }
    
}
