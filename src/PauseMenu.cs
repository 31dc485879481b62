/*
 * Toggles pausing with the "Pause" input action by freezing time scale and showing a pause screen.
 * The paused flag lives in this component, and Pause and Unpause keep it in step with the screen.
 * The action is enabled only while the component is enabled.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class PauseMenu : MonoBehaviour
{
    private PlayerInput playerInput;
    private InputAction pause;

    [SerializeField] private GameObject pauseScreen;
    private bool paused = false;
    private System.Action<InputAction.CallbackContext> onPause;
    private void Awake()
    {
        playerInput = GetComponent<PlayerInput>();
        pause = playerInput.actions["Pause"];
    }

    private void OnEnable()
    {
        pause.Enable();
    }

    private void OnDisable()
    {
        pause.Disable();
    }

    private void OnDestroy()
    {
        pause.performed -= onPause;
    }

    private void Start()
    {
        pause.performed += onPause = _ => 
        {
            // Once the game is over, the pause key is ignored, so it cannot set time scale back to
            // 1 behind the game-over screen.
            if(GameOverManager.gameOver) return;

            if (paused)
            {
                Unpause();
                return;
            }
            
            Pause();
        };
    }

    public void Pause()
    {
        Time.timeScale = 0f;
        pauseScreen.SetActive(true);
        paused = true;
    }

    public void Unpause()
    {
        Time.timeScale= 1f;
        pauseScreen.SetActive(false);
        paused = false;
    }

    /// <summary>
    /// Unpause runs first, so the pause screen is hidden and the flag cleared before GameOver sets
    /// time scale to 0 again.
    /// </summary>
    public void KillSelf()
    {
        Unpause();
        GameOverManager.GameOver();
    }

    public void ToMainMenu()
    {
        if (FlipManager.flipped) FlipManager.Flip();
        SceneManager.LoadScene("MainMenu");
        Time.timeScale = 1f;
    }
}
