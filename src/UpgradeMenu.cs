/*
 * Lets the player spend points on stat upgrades. For each stat it shows the current value, the
 * value after one purchase, and the price. Buttons call AddStat with an index, which compares the
 * player's points with the price from the nested Cost class and passes the purchase to
 * DataManager.AddStat. FixedUpdate rewrites all labels from live player data, and the Pause action
 * hides the menu. Cost is built one frame late by a coroutine, so UpdateStats returns early until
 * then and AddStat depends on it existing.
 */
using System.Collections;
using System.Globalization;
using UnityEngine;
using UnityEngine.InputSystem;
using TMPro;

public class UpgradeMenu : MonoBehaviour
{
    private PlayerInput playerInput;
    private InputAction pause;
    private System.Action<InputAction.CallbackContext> onPause;

    [SerializeField] private GameObject upgradeMenu;

    // -------------------- CHANGE DISPLAY FIELDS
    [SerializeField] private TextMeshProUGUI damageText;
    [SerializeField] private TextMeshProUGUI damagePurchaseText;

    [SerializeField] private TextMeshProUGUI attackText;
    [SerializeField] private TextMeshProUGUI attackPurchaseText;

    [SerializeField] private TextMeshProUGUI movementText;
    [SerializeField] private TextMeshProUGUI movementPurchaseText;

    [SerializeField] private TextMeshProUGUI jumpText;
    [SerializeField] private TextMeshProUGUI jumpPurchaseText;

    [SerializeField] private TextMeshProUGUI levitationText;
    [SerializeField] private TextMeshProUGUI levitationPurchaseText;

    [SerializeField] private TextMeshProUGUI healthText;
    [SerializeField] private TextMeshProUGUI healthPurchaseText;

    [SerializeField] private TextMeshProUGUI manaText;
    [SerializeField] private TextMeshProUGUI manaPurchaseText;

    // Increments --------------------

    [SerializeField][Range(0.1f, 1f)] private float damageInc = 0.1f;
    [SerializeField][Range(0.1f, 1f)] private float attackInc = 0.1f;
    [SerializeField][Range(1, 100)] private float movementInc = 10;
    [SerializeField][Range(1, 100)] private float jumpInc = 10;
    [SerializeField][Range(1, 100)] private float levitationInc = 10;
    [SerializeField][Range(1, 100)] private float healthInc = 10;
    [SerializeField][Range(1, 100)] private float manaInc = 10;

    // Cost
    [SerializeField] private int baseCost = 10;
    private Cost cost;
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
            upgradeMenu.SetActive(false);
        };
        // Cost is built by a coroutine rather than here, so DataManager's player data is captured
        // only after the frame ends.
        StartCoroutine(ConstructCost());
    }

    /// <summary>
    /// Labels are refreshed every physics step, so purchases show without an explicit refresh call.
    /// </summary>
    private void FixedUpdate()
    {
        UpdateStats();
    }

    // Damage(0), AttackSpeed(1), Movement(2), Jump(3), Levitation(4), Health(5), Mana(6)
    public void AddStat(int stat)
    {
        // The index comes from the UI button. If points fall short, nothing happens, and an index
        // outside 0–6 only logs a message. DataManager.AddStat receives both the increment and the
        // price.
        DataManager manager = DataManager.Instance;
        int currentPoints = manager.PlayerData.points;
        switch (stat)
        {
            case 0:
                // Points equal to the price are enough; the price is recomputed from the current
                // stats on each call.
                if (currentPoints >= cost.Damage)
                {
                    manager.AddStat(PlayerStat.damage, damageInc, cost.Damage);
                }
                break;
            case 1:
                if (currentPoints >= cost.Attack)
                {
                    manager.AddStat(PlayerStat.attackSpeed, attackInc, cost.Attack);
                }
                break;
            case 2:
                if (currentPoints >= cost.Movement)
                {
                    manager.AddStat(PlayerStat.movement, movementInc, cost.Movement);
                }
                break;
            case 3:
                if (currentPoints >= cost.Jump)
                {
                    manager.AddStat(PlayerStat.jump, jumpInc, cost.Jump);
                }
                break;
            case 4:
                if (currentPoints >= cost.Levitation)
                {
                    manager.AddStat(PlayerStat.levitation, levitationInc, cost.Levitation);
                }
                break;
            case 5:
                if (currentPoints >= cost.Health)
                {
                    manager.AddStat(PlayerStat.health, healthInc, cost.Health);
                }
                break;
            case 6:
                if (currentPoints >= cost.Mana)
                {
                    manager.AddStat(PlayerStat.mana, manaInc, cost.Mana);
                }
                break;
            default:
                Debug.Log("Selected stat does not exist.");
                break;
        }
    }

    private void UpdateStats()
    {
        // Cost is null until ConstructCost has run, and player data may not be set yet.
        PlayerData character = DataManager.Instance.PlayerData;
        // -------------------- Check stats
        if (character == null || cost == null) return;

        // -------------------- Change display text

        // DAMAGE
        damageText.text =
        "DAMAGE: " + Utils.Str(character.damage, 1) +
        " -> " + Utils.Str(character.damage + damageInc, 1);
        // DAMAGE Purchase
        damagePurchaseText.text =
        "PURCHASE (" + cost.Damage.ToString(CultureInfo.InvariantCulture) + ")";

        // ATTACK
        attackText.text =
            "ATK SPD: " + Utils.Str(character.attack, 1) +
            " -> " + Utils.Str(character.attack + attackInc, 1);
        // ATTACK Purchase
        attackPurchaseText.text =
        "PURCHASE (" + cost.Attack.ToString(CultureInfo.InvariantCulture) + ")";

        // MOVEMENT
        movementText.text =
            "MVMNT: " + Utils.Str(character.movement, 0) +
            " -> " + Utils.Str(character.movement + movementInc, 0);
        // MOVEMENT Purchase
        movementPurchaseText.text =
        "PURCHASE (" + cost.Movement.ToString(CultureInfo.InvariantCulture) + ")";

        // JUMP
        jumpText.text =
            "JUMP: " + Utils.Str(character.jump, 0) +
            " -> " + Utils.Str(character.jump + jumpInc, 0);
        // JUMP Purchase
        jumpPurchaseText.text =
        "PURCHASE (" + cost.Jump.ToString(CultureInfo.InvariantCulture) + ")";

        // LEVITATION
        levitationText.text =
            "LEV: " + Utils.Str(character.levitation, 0) +
            " -> " + Utils.Str(character.levitation + levitationInc, 0);
        // LEVITATION Purchase
        levitationPurchaseText.text =
        "PURCHASE (" + cost.Levitation.ToString(CultureInfo.InvariantCulture) + ")";

        // HEALTH
        healthText.text =
            "HEALTH: " + Utils.Str(character.health, 0) +
            " -> " + Utils.Str(character.health + healthInc, 0);
        // HEALTH Purchase
        healthPurchaseText.text =
        "PURCHASE (" + cost.Health.ToString(CultureInfo.InvariantCulture) + ")";

        // MANA
        manaText.text =
            "MANA: " + Utils.Str(character.mana, 0) +
            " -> " + Utils.Str(character.mana + manaInc, 0);
        // MANA Purchase
        manaPurchaseText.text =
        "PURCHASE (" + cost.Mana.ToString(CultureInfo.InvariantCulture) + ")";
    }

    /// <summary>
    /// Waiting for the end of the frame gives other startup code a frame to run before Cost
    /// captures DataManager's player data.
    /// </summary>
    private IEnumerator ConstructCost()
    {
        yield return new WaitForEndOfFrame();
        cost = new Cost(this, DataManager.Instance);
    }

    /// <summary>
    /// Computes prices on demand from the player data, the menu's increments and DataManager's base
    /// stat values, so prices rise as stats are bought without any stored counters.
    /// </summary>
    private class Cost
    {
        private readonly UpgradeMenu menu;
        private readonly DataManager manager;
        /// <summary>
        /// The PlayerData reference is captured once; if DataManager later holds a different
        /// PlayerData object, prices keep using this one.
        /// </summary>
        private readonly PlayerData data;
        /// <summary>
        /// Copied at construction, so later changes to the menu's baseCost are not seen, unlike the
        /// increments, which are read through menu on each call.
        /// </summary>
        private readonly int baseCost;

        public int Damage => GetCost(data.damage, menu.damageInc, manager.damageBase);

        public int Attack => GetCost(data.attack, menu.attackInc, manager.attackBase);

        public int Movement => GetCost(data.movement, menu.movementInc, manager.movementBase);

        public int Jump => GetCost(data.jump, menu.jumpInc, manager.jumpBase);

        public int Levitation => GetCost(data.levitation, menu.levitationInc, manager.levitationBase);

        public int Health => GetCost(data.health, menu.healthInc, manager.healthBase);

        public int Mana => GetCost(data.mana, menu.manaInc, manager.manaBase);

        public Cost(UpgradeMenu menu, DataManager manager)
        {
            this.menu = menu;
            this.manager = manager;
            data = manager.PlayerData;
            baseCost = menu.baseCost;
        }

        private int GetCost(float current, float increment, float baseStat)
        {
            // Computes the number of the next purchase times baseCost. For example, base 1.0,
            // current 1.2, increment 0.1 and baseCost 10 give round((1.2 + 0.1 - 1.0) / 0.1) = 3,
            // so 30 points. The rounding absorbs float drift from repeated additions.
            return Mathf.RoundToInt((current + increment - baseStat) / increment) * baseCost;
        }
    }
}
