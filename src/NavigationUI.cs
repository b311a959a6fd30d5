/*
 * Builds a navigation bar at Start with one button for the menu, one per level and one for the
 * sandbox, each wired to an AppManager navigation call. Each frame, Update reads AppManager's
 * state and gives the active page's button the filled sprite as its first sprite. The other
 * buttons keep the outline sprite.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NavigationUI : MonoBehaviour
{
    public RectTransform navbar;

    [Header("Sprites")]
    public Sprite menuSpriteFill;
    public Sprite menuSpriteOutline;
    public Sprite circleSpriteFill;
    public Sprite circleSpriteOutline;
    public Sprite sandboxSpriteFill;
    public Sprite sandboxSpriteOutline;

    public SimpleButton navbarButtonPrefab;

    private List<SimpleButton> levelButtons = new List<SimpleButton>();
    private SimpleButton homeButton;
    private SimpleButton sandboxButton;

    public void Start()
    {
        SetupNavbar();
    }

    void Update()
    {
        if (AppManager.instance.IsInMenu())
        {
            homeButton.SetSprites(menuSpriteFill, menuSpriteFill);
        }
        else
        {
            homeButton.SetSprites(menuSpriteOutline, menuSpriteFill);
        }

        for (int i = 0; i < levelButtons.Count; i++)
        {
            // A level button is highlighted only in story mode and at the current level index, so
            // in sandbox no level button is highlighted.
            if (AppManager.instance.IsInStory() && AppManager.instance.game.CurrentLevel == i)
            {
                levelButtons[i].SetSprites(circleSpriteFill, circleSpriteFill);
            }
            else
            {
                levelButtons[i].SetSprites(circleSpriteOutline, circleSpriteFill);
            }
        }

        if (AppManager.instance.IsInSandbox())
        {
            sandboxButton.SetSprites(sandboxSpriteFill, sandboxSpriteFill);
        }
        else
        {
            sandboxButton.SetSprites(sandboxSpriteOutline,sandboxSpriteFill);
        }
    }

    void SetupNavbar()
    {
        homeButton = Instantiate(navbarButtonPrefab, navbar);
        homeButton.onClick += () => { AppManager.instance.GoToMenu(); };

        // The number of level buttons is fixed from game.Levels when Start runs.
        for (int i = 0; i < AppManager.instance.game.Levels.Count; i++)
        {
            // Copied into a per-iteration local so each click handler keeps its own index.
            // Capturing i directly would give every button the loop's final value.
            int levelIndex = i;
            SimpleButton button = Instantiate(navbarButtonPrefab, navbar);
            button.onClick += () => { AppManager.instance.LoadLevel(levelIndex); };
            levelButtons.Add(button);
        }

        sandboxButton = Instantiate(navbarButtonPrefab, navbar);
        sandboxButton.onClick += () => { AppManager.instance.GoToSandbox(); };
    }
}
