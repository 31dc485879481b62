/*
 * Fires projectiles from projectileSpawner toward the player's aim, limited by a cooldown taken
 * from primaryItem. An Attack press fires at once when allowed. A press during cooldown adds to
 * attackBuffer, and FixedUpdate keeps retrying while the buffer is non-zero. Each shot clears
 * canAttack and starts a coroutine that restores it after 1 / attackSpeed seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerAttack : MonoBehaviour
{
    private PlayerInput playerInput;
    private InputAction attack;
    private System.Action<InputAction.CallbackContext> onAttack;

    [SerializeField] private GameObject projectilePrefab;
    [SerializeField] private PrimaryStats primaryItem;
    [SerializeField] private Transform projectileSpawner;
    
    private bool canAttack = true;
    private int maxBufferSize;
    private int attackBuffer;

    private void Awake()
    {
        playerInput = GetComponent<PlayerInput>();
        attack = playerInput.actions["Attack"];
    }

    private void OnEnable()
    {
        attack.Enable();
    }

    private void OnDisable()
    {
        attack.Disable();
    }

    private void OnDestroy()
    {
        attack.performed -= onAttack;
    }
    
    private void Start()
    {
        // Truncated and capped at 5: attackSpeed 4 gives 3, and attackSpeed 10 gives 5.
        maxBufferSize = (int)Mathf.Min(1 + primaryItem.attackSpeed / 2, 5);
        attack.performed += onAttack = _ =>
        {
            if (CanAttack())
            {
                Attack();
                GetComponent<Animator>().SetTrigger("Attack");
            }
        };
    }
    private void FixedUpdate()
    {
        // During cooldown, this decrement is undone by the increment in CanAttack, so the count
        // holds until a shot fires. Three buffered presses therefore fire three shots, one per
        // cooldown.
        if (attackBuffer > 0)
        {
            attackBuffer--;
            if (CanAttack())
            {
                Attack();
                GetComponent<Animator>().SetTrigger("Attack");
            }
        }
    }

    private void Attack()
    {
        var attackDirection = GetComponent<PlayerController>().GetLookDirection(projectileSpawner.position);

        var projectile = Instantiate(projectilePrefab, transform, true);
        projectile.transform.position = projectileSpawner.position;
        
        // Speed is scaled by 0.18. The direction is aimed from the spawner position.
        projectile.GetComponent<Rigidbody>().velocity = 0.18f * primaryItem.projectileSpeed * attackDirection;
        projectile.GetComponent<Projectile>().damage = primaryItem.damage;
        canAttack = false;
        StartCoroutine(ResetAttackBool());
    }

    private bool CanAttack()
    {
        // Without a weapon, nothing fires and nothing is buffered.
        if (!primaryItem.hasWeapon)
        {
            return false;
        }
        
        if (!canAttack)
        {
            if (attackBuffer < maxBufferSize)
            {
                attackBuffer++;
            }
            return false;
        }

        return true;
    }

    private IEnumerator ResetAttackBool()
    {
        float attackSpeed = primaryItem.attackSpeed;
        // A cooldown of 0.25 s at attackSpeed 4.
        yield return new WaitForSeconds(1 / attackSpeed);
        canAttack = true;
    }
}
