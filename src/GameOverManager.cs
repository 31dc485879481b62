/*
 * Holds the game-over state in static members, so any script can end the run through GameOver().
 * It also exposes button handlers that undo a level flip, load another scene and restore time
 * scale. Start copies the serialized screen into a static field, so GameOver depends on some
 * instance having started first.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameOverManager : MonoBehaviour
{
    public static bool gameOver = false;
    [SerializeField] private GameObject _gameOverScreen;
    private static GameObject gameOverScreen;
    private void Start() => gameOverScreen = _gameOverScreen;
    public static void GameOver()
    {
        gameOver = true;
        Debug.Log("Game over.");
        // Freezing time scale stops physics and scaled updates until ToCamp or ToMainMenu sets it
        // back to 1.
        Time.timeScale = 0f;
        gameOverScreen.SetActive(true);
    }

    public void ToCamp()
    {
        if (FlipManager.flipped) FlipManager.Flip();
        SceneManager.LoadScene("Tavern");
        Time.timeScale = 1f;
        gameOver = false;
    }

    public void ToMainMenu()
    {
        if (FlipManager.flipped) FlipManager.Flip();
        SceneManager.LoadScene("MainMenu");
        Time.timeScale = 1f;
        gameOver = false;
    }

    public void QuitGame()
    {
        Debug.Log("Quitting game ...");
        Application.Quit();
    }
}
