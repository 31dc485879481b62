using UnityEngine;
using UnityEngine.InputSystem;
using TMPro;

public class CharacterPanel : MonoBehaviour
{
    private PlayerInput playerInput;
    private InputAction openCharacterPanel;

    [SerializeField] private GameObject characterPanel;

    // Player stats fields
    [SerializeField] private TextMeshProUGUI damageMultiplier,
        attackSpeedMultiplier,
        movementSpeed,
        jumpPower,
        levitationPower,
        maxHealth,
        maxMana;

    private void Awake()
    {
        playerInput = GetComponent<PlayerInput>();
        openCharacterPanel = playerInput.actions["Stats"];
    }

    private void Start()
    {
        openCharacterPanel.performed += _ =>
        {
            characterPanel.SetActive(!characterPanel.activeSelf);
            UpdateCharacterPanel();
            GetComponent<WeaponPanel>().RefreshWeaponPanel();
        };
    }

    private void UpdateCharacterPanel()
    {
        // Get character instance
        PlayerData character = DataManager.Instance.PlayerData;
        damageMultiplier.text = character.damage.ToString();
        attackSpeedMultiplier.text = character.attack.ToString();
        movementSpeed.text = character.movement.ToString();
        jumpPower.text = character.jump.ToString();
        levitationPower.text = character.levitation.ToString();
        maxHealth.text = character.health.ToString();
        maxMana.text = character.mana.ToString();
    }
}
