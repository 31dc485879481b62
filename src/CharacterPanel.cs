/*
 * Toggles the character stats panel when the "Stats" input action fires and fills its text fields
 * from the shared player data. Awake looks up the action and Start subscribes a handler kept in a
 * field. Each toggle also asks the WeaponPanel on the same GameObject to refresh.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using TMPro;

public class CharacterPanel : MonoBehaviour
{
    private PlayerInput playerInput;
    private InputAction openCharacterPanel;
    private System.Action<InputAction.CallbackContext> onOpenCharacterPanel;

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
        // The handler is stored in a field because OnDestroy must remove the same delegate
        // instance; removing a newly written lambda would match nothing.
        openCharacterPanel.performed += onOpenCharacterPanel = _ =>
        {
            // The stats are rewritten on every toggle, including when the panel is being hidden.
            characterPanel.SetActive(!characterPanel.activeSelf);
            UpdateCharacterPanel();
            GetComponent<WeaponPanel>().RefreshWeaponPanel();
        };
    }

    private void OnDestroy()
    {
        openCharacterPanel.performed -= onOpenCharacterPanel;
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
