using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// General logic for menu
/// </summary>
public class MenuManager : MonoBehaviour
{
    [SerializeField] private GameObject mainPanel;
    [SerializeField] private GameObject settingsPanel;
    [SerializeField] private GameObject noticePanel;

    private void Start()
    {
        DataManager manager = DataManager.Instance;
        // The notice shows once: the flag is cleared right after reading, so a later Start sees
        // false unless something sets it again.
        noticePanel.SetActive(manager.ShowNotice);
        manager.ShowNotice = false;
    }

    /// <summary>
    /// Logic for start button
    /// </summary>
    public void ChangeToLobby()
    {
        SceneManager.LoadScene("Tavern");
    }

    /// <summary>
    /// Logic for go to settings button
    /// </summary>
    public void GoToSettings()
    {
        // Only one of the two panels is active at a time.
        mainPanel.SetActive(false);
        settingsPanel.SetActive(true);
    }

    /// <summary>
    /// Logic for go to main menu button
    /// </summary>
    public void GoToMenu()
    {
        settingsPanel.SetActive(false);
        mainPanel.SetActive(true);
    }

    /// <summary>
    /// Logic for quit game button
    /// </summary>
    public void QuitGame()
    {
        Debug.Log("Quitting game ...");
        Application.Quit();
    }
}
