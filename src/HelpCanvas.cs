/*
 * Toggles the help panel each time the help button is clicked.
 */
using UnityEngine;

public class HelpCanvas : MonoBehaviour
{
    public SimpleButton helpButton;
    public GameObject helpPanel;

    void Awake()
    {
        helpButton.onClick += PressedHelpButton;
    }

    void OnDestroy()
    {
        // Unsubscribes so the button stops calling into this destroyed component.
        helpButton.onClick -= PressedHelpButton;
    }

    void PressedHelpButton()
    {
        print("PressedHelpButton");
        helpPanel.SetActive(!helpPanel.activeInHierarchy);
    }
}
