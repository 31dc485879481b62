/*
 * Each frame sets the health bar slider to current health divided by the maximum from player data;
 * for example, 50 of 200 gives 0.25.
 */
using UnityEngine;
using UnityEngine.UI;

public class HP : MonoBehaviour
{
    [SerializeField] private Slider slider;
    [SerializeField] private GameObject player;

    private void Update()
    {
        float currentHealth = player.GetComponent<PlayerHit>().health;
        float maxHealth = DataManager.Instance.PlayerData.health;
        slider.value = currentHealth / maxHealth;
    }
}
