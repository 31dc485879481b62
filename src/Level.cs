/*
 * Shows the current level number from LevelManager, rewritten every frame.
 */
using TMPro;
using UnityEngine;

public class Level : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI levelText;

    private void Update()
    {
        levelText.text = LevelManager.levelNumber.ToString();
    }
}
