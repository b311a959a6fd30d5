/*
 * Shows the current level's name and goal, and runs the win sequence. The owner must call Advance
 * every frame to ease the tint and badge alphas toward their targets; Init and SetLevelUI snap
 * both to zero. Win starts a coroutine that turns the texts green, waits 2 s, raises both targets
 * to 0.8, waits 1 s more, then asks AppManager to load the next level. InWinAnimation is true for
 * that whole span.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameUI : MonoBehaviour
{
    public TextMeshProUGUI levelName;
    public TextMeshProUGUI levelGoal;

    public CanvasGroup backgroundTint;

    public CanvasGroup winBadge;

    public SimpleButton restartButton;

    public Color darkGrey;
    public Color lightGrey;

    public Color winGreen;

    /// <summary>
    /// Current/target pairs: Advance moves each current value toward its target, and only Init,
    /// SetLevelUI and WinCor change the targets.
    /// </summary>
    private float tintAlpha, targetTintAlpha;
    private float winBadgeAlpha, winBadgeTargetAlpha;

    private bool inWinAnimation;

    public bool InWinAnimation => inWinAnimation;

    /// <summary>
    /// Each call sets the one restart handler of the button, however often the game screen is entered.
    /// </summary>
    public void Init()
    {
        tintAlpha = targetTintAlpha = 0f;

        winBadgeAlpha = winBadgeTargetAlpha = 0f;
        
        restartButton.onClick = () => AppManager.instance.RestartLevel();
    }

    public void Advance()
    {
        // The factor is deltaTime × 15. At 60 fps that is 0.25, so 0 toward 0.8 gives 0.2, then
        // 0.35, and so on. Frames longer than 1/15 s clamp the factor to 1 and snap to the target.
        tintAlpha = Mathf.Lerp(tintAlpha, targetTintAlpha, Time.deltaTime * 15f);
        backgroundTint.alpha = tintAlpha;

        winBadgeAlpha = Mathf.Lerp(winBadgeAlpha, winBadgeTargetAlpha, Time.deltaTime * 15f);
        winBadge.alpha = winBadgeAlpha;
    }

    public void SetLevelUI(LevelData levelData)
    {
        levelName.text = levelData.levelName;
        levelGoal.text = levelData.GetLevelGoal();

        print("set alpha 0");
        // Resetting both current and target hides the tint at once instead of fading it out.
        tintAlpha = targetTintAlpha = 0f;

        winBadgeAlpha = winBadgeTargetAlpha = 0f;

        levelGoal.color = lightGrey;
        levelName.color = darkGrey;
    }

    public void Win()
    {
        StartCoroutine(WinCor());
    }

    IEnumerator WinCor()
    {
        print("WinCor");
        inWinAnimation = true;

        levelGoal.color = winGreen;
        levelName.color = winGreen;

        // The green texts show alone for 2 s before the tint and badge start fading in.
        yield return new WaitForSeconds(2f);

        print("set alpha 0.8");
        targetTintAlpha = 0.8f;

        winBadgeTargetAlpha = 0.8f;

        yield return new WaitForSeconds(1);

        inWinAnimation = false;

        AppManager.instance.LoadNextLevel();
    }
}
