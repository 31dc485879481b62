/*
 * Drives the player's Rigidbody in two modes chosen by FlipManager.flipped. The top-down mode
 * moves freely on the X-Z plane. The flipped side view moves only along X, with vertical motion
 * from levitation, a downward push and a buffered jump. Input callbacks only set flags and
 * counters, and FixedUpdate reads them each physics step. There it applies forces, turns the body
 * toward the mouse aim and feeds the animator. Perspective changes move the body between the two
 * layouts. Portal triggers start level generation, load the Level scene or update canExit, which
 * CanFlip reports.
 */
using System;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;

public class PlayerController : MonoBehaviour
{
    private PlayerInput playerInput;
    private InputAction moveDirection;
    private InputAction mousePosition;
    private InputAction levitate;
    private InputAction jump;
    private Action<InputAction.CallbackContext> onLevitate, onLevitateCanceled, onJump;

    private Rigidbody rb;
    private Animator animator;

    private bool applyLevitation;

    /// <summary>
    /// Counters in physics steps. jumpBuffer holds a jump press, coyote allows a jump shortly after
    /// leaving the ground, and applyJump counts the remaining steps of jump force.
    /// </summary>
    private int jumpBuffer;
    private int applyJump;
    private int coyote;

    /// <summary>
    /// Set when the player leaves an EntryPortal trigger, and cleared by any portal handled in
    /// OnTriggerEnter.
    /// </summary>
    private bool canExit = false;

    [SerializeField] private LayerMask floorMask;

    private void Awake()
    {
        playerInput = GetComponent<PlayerInput>();
        moveDirection = playerInput.actions["Movement"];
        mousePosition = playerInput.actions["MousePosition"];
        levitate = playerInput.actions["Levitate"];
        jump = playerInput.actions["Jump"];
    }

    private void OnEnable()
    {
        PortalSpawner.OnEntryPortalCreated += MoveToPortal;
        FlipManager.OnPerspectiveChanged += FlipPlayer;

        levitate.Enable();
        jump.Enable();
    }

    
    private void OnDisable()
    {
        PortalSpawner.OnEntryPortalCreated -= MoveToPortal;
        FlipManager.OnPerspectiveChanged -= FlipPlayer;
        
        levitate.Disable();
        jump.Disable();
    }

    private void OnDestroy()
    {
        levitate.performed -= onLevitate;
        levitate.canceled -= onLevitateCanceled;
        jump.performed -= onJump;
    }

    private void Start()
    {
        rb = GetComponent<Rigidbody>();
        animator = GetComponent<Animator>();
        
        levitate.performed += onLevitate = _ =>
        {
            applyLevitation = true;

        };
        levitate.canceled += onLevitateCanceled = _ =>
        {
            applyLevitation = false;
        };

        // A press is kept for 10 physics steps, so it still jumps if the player lands within that
        // time.
        jump.performed += onJump = _ => { jumpBuffer = 10; };
    }

    private void FixedUpdate()
    {
        // Ground contact refreshes the coyote window to 10 steps. Both counters go negative when
        // idle, which the > 0 checks treat as expired.
        if (IsGrounded())
        {
            coyote = 10;
        }
        
        var lookDirection = GetLookDirection(transform.position);

        // In the side view the aim keeps only horizontal parts, so the body turns only about the
        // vertical axis.
        if (FlipManager.flipped)
        {
            lookDirection.y = 0;
        }
        
        if (lookDirection != Vector3.zero)
        {
            var lookRotation = Quaternion.LookRotation(lookDirection, Vector3.up);
            // Turns 30% of the remaining angle each physics step.
            rb.rotation = Quaternion.Slerp(rb.rotation, lookRotation, 0.3f);

        }

        var forceAmount = 1.2f;
        var forceType = ForceMode.Force;

        var xAxis = moveDirection.ReadValue<Vector2>().x;
        var zAxis = moveDirection.ReadValue<Vector2>().y;
        
        
        // Without player data the step ends here, after rotation but before movement, the counter
        // decrements and the animation update.
        if(DataManager.Instance.PlayerData == null)
            return;
        var movementSpeed = DataManager.Instance.PlayerData.movement;
        if (FlipManager.flipped == false)
        {
            // Diagonal input is normalized so it is no faster than straight input.
            rb.AddForce(movementSpeed * forceAmount * (Vector3.right * xAxis + Vector3.forward * zAxis).normalized,
                forceType);
        }
        else
        {
            rb.AddForce(movementSpeed * forceAmount * (Vector3.right * xAxis).normalized, forceType);

            if (applyLevitation)
            {
                rb.AddForce(DataManager.Instance.PlayerData.levitation * 1.5f * Vector3.up, forceType);
            }
            else
            {
                // Without levitation, a strong downward force applies unless the player is
                // grounded and pressing left or right beyond 0.1.
                if (!IsGrounded() || !(Math.Abs(moveDirection.ReadValue<Vector2>().x) > 0.1f))
                {
                    rb.AddForce(190f * Vector3.down, ForceMode.Force);
                }
            }
            
            if (jumpBuffer > 0 )
            {
                // A buffered press is used when grounded or within the coyote window. Clearing
                // both counters stops it being used twice.
                if(IsGrounded() || coyote > 0)
                {
                    applyJump = 15;
                    jumpBuffer = 0;
                    coyote = 0;
                }
            }
        
            if (applyJump > 0)
            {
                // applyJump / 5 is integer division, so over the 15 steps the multiplier is 3
                // once, 2 for five steps, 1 for five steps and 0 for the last four.
                var jumpForce = 3 * (applyJump / 5) * DataManager.Instance.PlayerData.jump;
                rb.AddForce(jumpForce * Vector3.up, forceType);
                applyJump--;
            }
        }
        jumpBuffer--;
        coyote--;

        // In the side view, an airborne player shows no walk animation.
        if (!FlipManager.flipped || IsGrounded())
        {
            var animationDirection = GetAnimationDirection();
            animator.SetFloat("SpeedX", animationDirection.x);
            animator.SetFloat("SpeedY", animationDirection.y);
        }
        else
        {
            animator.SetFloat("SpeedX", 0);
            animator.SetFloat("SpeedY", 0);
        }

    }

    /// <summary>
    /// Casts a ray from the camera through the mouse point and returns the direction from start to
    /// where it hits floorMask. When nothing is hit, it returns Vector3.one.
    /// </summary>
    public Vector3 GetLookDirection(Vector3 start)
    {
        var camera = FindObjectOfType<Camera>();

        var mouseScreenPosition = mousePosition.ReadValue<Vector2>();
        var mouseWorldPosition = camera.ScreenToWorldPoint(new Vector3(mouseScreenPosition.x, mouseScreenPosition.y, camera.nearClipPlane));
        if (!Physics.Raycast(new Ray(camera.transform.position, Utils.Direction(camera.transform.position, mouseWorldPosition)),
                out var hit, Mathf.Infinity, floorMask))
        {
            return Vector3.one;
        }

        return Utils.Direction2D(start, hit.point);
    }

    private void FlipPlayer(bool flipped)
    {
        if (flipped)
        {
            // Entering the side view keeps x and y velocity and drops z. Leaving it moves vertical
            // velocity into z and zeroes y, so motion carries over between layouts.
            transform.position = Utils.FlipPosition(transform.position);
            rb.velocity = new Vector3(rb.velocity.x, rb.velocity.y, 0);
            rb.constraints = Utils.GetFlippedConstraints();
            rb.AddForce(Vector3.down * 1000, ForceMode.Force);
        } else {
            transform.position = Utils.NormalizePosition(transform.position, -5);
            rb.velocity = new Vector3(rb.velocity.x, 0, rb.velocity.y);
            rb.constraints = Utils.GetNormalizedConstraints();
        }
    }

    void MoveToPortal(PortalSpawner.Portal portal)
    {
        Debug.Log("Moving player to entry portal ...");
        transform.position = portal.position;
    }

    private void OnTriggerEnter(Collider other)
    {
        // LeavePortal works only in the top-down view. An EntryPortal clears canExit only after
        // the player has left it once.
        if (other.CompareTag("LeavePortal") && !FlipManager.flipped)
        {
            canExit = false;
            StartCoroutine(GeneratorManager.GenerateNextLevel());
        }
        else if (other.CompareTag("EntryPortal") && canExit)
        {
            canExit = false;
        }
        else if (other.CompareTag("TavernPortal"))
        {
            canExit = false;
            Debug.Log("Changing scene ... (Level)");
            SceneManager.LoadScene("Level");
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("EntryPortal"))
        {
            canExit = true;
        }
    }

    private bool IsGrounded()
    {
        RaycastHit hit;
        // The ray starts 0.5 above the pivot and is 1 long, reaching 0.5 below. Only colliders
        // tagged Wall or Object count as ground.
        bool hitGround = Physics.Raycast(new Ray(transform.position + .5f * Vector3.up, Vector3.down), out hit, 1);
        
        if (!hitGround)
        {
            return false;
        }

        if (hit.collider.CompareTag("Wall") || hit.collider.CompareTag("Object"))
        {
            return true;
        }
        return false;
    }

    private Vector2 GetAnimationDirection()
    {
        if (rb.velocity.magnitude < 0.5f)
        {
            return Vector2.zero;
        }
        // Rotates velocity into the body's facing frame: facing +X and moving +X gives (0, 1),
        // forward.
        var currentDegrees = Mathf.Atan2(transform.forward.x, transform.forward.z) * Mathf.Rad2Deg;
        var localVelocity = Quaternion.Euler(0, -currentDegrees, 0) * rb.velocity;
        return new Vector2(localVelocity.x, localVelocity.z).normalized;
    }


    public bool CanFlip()
    {
        return canExit;
    }

    private void OnDrawGizmos()
    {
        var camera = FindAnyObjectByType<Camera>().transform.position;
        var player = transform.position;
        Gizmos.color = Color.red;
        Gizmos.DrawCube(camera, Vector3.one * 3);
        Gizmos.color = Color.blue;
        Gizmos.DrawLine(camera, player);
    }
}
