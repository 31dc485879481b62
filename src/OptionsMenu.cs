using UnityEngine;

public class OptionsMenu : MonoBehaviour
{
    [SerializeField] private GameObject optionsPanel;
    [SerializeField] private GameObject controlsPanel;

    /// <summary>
    /// Logic to switch to controls menu
    /// </summary>
    public void GoToControls()
    {
        // Each switch hides one panel before showing the other, so exactly one stays visible.
        optionsPanel.SetActive(false);
        controlsPanel.SetActive(true);
    }

    /// <summary>
    /// Logic to switch back to options
    /// </summary>
    public void GoToOptions()
    {
        controlsPanel.SetActive(false);
        optionsPanel.SetActive(true);
    }   
}
