/*
 * Shows the player's point total from the shared player data, refreshed every frame.
 */
using TMPro;
using UnityEngine;

public class Points : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI pointsText;
    private void Update()
    {
        pointsText.text = DataManager.Instance.PlayerData.points.ToString();
    }
}
