/*
 * Tracks the barrel the player is touching and lets the "Interact" action use it. It also picks up
 * weapon items on contact into a single shared PrimaryStats slot. Pickup scales the item's base
 * stats and enables the matching staff model. The "Drop" action empties the slot and hides every
 * staff. The weapon panel is refreshed after each change so it reflects the slot.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerInteraction : MonoBehaviour
{
    private PlayerInput playerInput;
    private InputAction interact;
    private InputAction drop;
    /// <summary>
    /// Only objects tagged Barrel are stored here, and the field is cleared when that same object
    /// leaves the trigger; FixedUpdate shows the prompt while it is set.
    /// </summary>
    private GameObject activeObject;

    // UI to be turned on when interaction is available
    [SerializeField] private UnityEngine.UI.Image interactionImage;

    // Weapon panel connection
    [SerializeField] private WeaponPanel weaponPanel;

    // Player inventory
    [SerializeField] private PrimaryStats primaryItem;

    // Weapon instances
    [SerializeField] private GameObject staff1, staff2, staff3;
    private void Awake()
    {
        playerInput = GetComponent<PlayerInput>();
        interact = playerInput.actions["Interact"];
        drop = playerInput.actions["Drop"];
    }

    private void OnEnable()
    {
        interact.Enable();
        drop.Enable();
    }

    private void OnDisable()
    {
        interact.Disable();
        drop.Disable();
    }

    private void OnDestroy()
    {
        interact.performed -= Interact;
        drop.performed -= DropPrimary;
    }

    private void Start()
    {
        // Start empties the slot, so any weapon data left in the shared PrimaryStats is discarded.
        primaryItem.hasWeapon = false;
        primaryItem.itemName = "";
        primaryItem.damage = 0;
        primaryItem.attackSpeed = 0;
        primaryItem.projectileSpeed = 0;
        interact.performed += Interact;
        drop.performed += DropPrimary;
    }

    private void FixedUpdate()
    {
        interactionImage.gameObject.SetActive(activeObject != null);
    }

    private void Interact(InputAction.CallbackContext _)
    {
        if (activeObject == null) return;

        if (activeObject.CompareTag("Barrel"))
        {
            activeObject.GetComponent<Barrel>().Interact();
        }
    }

    private void PickUpPrimary(GameObject pickedItem)
    {
        // Only one weapon can be held at a time; items touched while the slot is full stay in the
        // scene.
        if (primaryItem.hasWeapon) return;

        // Each pickup rolls separate damage and attack-speed factors between 1.0 and 1.5.
        float damageVariance = Random.Range(1.0f, 1.5f);
        float atkVariance = Random.Range(1.0f, 1.5f);

        LevelManager.WeaponMultiplier(out float damageMultiplier, out float attackMultiplier, out float velMultiplier);

        PrimaryStats stats = pickedItem.GetComponent<Item>().itemStats;
        primaryItem.hasWeapon = stats.hasWeapon;
        primaryItem.itemName = stats.itemName;
        // For example, base damage 10, player damage 1.2, variance 1.25 and level multiplier 2
        // give 10 × 1.2 × 1.25 × 2 = 30. Projectile speed gets only the level multiplier, with no
        // player stat or random factor.
        primaryItem.damage = stats.damage * DataManager.Instance.PlayerData.damage * damageVariance * damageMultiplier;
        primaryItem.attackSpeed = stats.attackSpeed * DataManager.Instance.PlayerData.attack * atkVariance * attackMultiplier;
        primaryItem.projectileSpeed = stats.projectileSpeed * velMultiplier;

        Destroy(pickedItem);

        // The name copied from the item selects the staff model; with an unknown name the slot is
        // still filled, but no model is shown.
        switch(primaryItem.itemName)
        {
            case "Staff_1":
                staff1.SetActive(true);
                break;
            case "Staff_2":
                staff2.SetActive(true);
                break;
            case "Staff_3":
                staff3.SetActive(true);
                break;
            default:
                Debug.Log("ERROR: Unknown item name.");
                break;
        }

        if (weaponPanel != null) weaponPanel.RefreshWeaponPanel();
    }

    private void DropPrimary(InputAction.CallbackContext _)
    {
        // Drop always empties the slot, even when nothing is held.
        if (staff1 != null) staff1.SetActive(false);
        if (staff2 != null) staff2.SetActive(false);
        if (staff3 != null) staff3.SetActive(false);

        primaryItem.hasWeapon = false;
        primaryItem.itemName = "";
        primaryItem.damage = 0;
        primaryItem.attackSpeed = 0;
        primaryItem.projectileSpeed = 0;
        if (weaponPanel != null) weaponPanel.RefreshWeaponPanel();
    }

    private void OnTriggerEnter(Collider other)
    {
        if(other.gameObject.CompareTag("Barrel"))
        {
            activeObject = other.gameObject;
        }

        if(other.gameObject.CompareTag("Item"))
        {
            PickUpPrimary(other.gameObject);
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if(other.gameObject == activeObject)
        {
            activeObject = null;
        }
    }

    /// <summary>
    /// Stay repeats Enter's checks, so an item still in contact is picked up as soon as the slot is
    /// freed.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        if (other.gameObject.CompareTag("Barrel"))
        {
            activeObject = other.gameObject;
        }

        if (other.gameObject.CompareTag("Item"))
        {
            PickUpPrimary(other.gameObject);
        }
    }
}
