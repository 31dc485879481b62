/*
 * Shared behaviour for enemies: each chases the player along paths from RequestManager, attacks
 * when close, and takes damage from projectiles. Start finds the player and sets health, then a
 * coroutine requests a new path every pathInterval seconds; OnPathFound swaps in a successful
 * path, and Update either triggers the attack animation, when in range and off cooldown, or steps
 * along the path. A kill adds points to DataManager's PlayerData.
 */
using System.Collections;
using UnityEngine;

public abstract class EnemyControllerBase : MonoBehaviour {
    [SerializeField] protected EnemyStats enemyStats;
    protected Transform player;

    private Animator animator;
    private Vector3[] path = new Vector3[0];
    private int waypoint;
    private float health, cooldown;

    public abstract void HitPlayer();

    private void Start() {
        player = FindAnyObjectByType<PlayerController>().transform;
        animator = GetComponentInChildren<Animator>();
        // Asset health scaled by the level, e.g. 20 × 1.5 gives 30.
        health = enemyStats.health * LevelManager.EnemyHealth;
        StartCoroutine(UpdatePath());
    }

    private IEnumerator UpdatePath() {
        while(true) {
            // Waits first, so a new enemy stands still until its first path arrives, at least
            // pathInterval seconds after Start.
            yield return new WaitForSeconds(enemyStats.pathInterval);
            RequestManager.RequestPath(transform.position, player.position, OnPathFound);
        }
    }

    private void OnPathFound(Vector3[] newPath, bool success) {
        if(success) {
            path = newPath;
            // A failed request keeps the old path; a new one restarts at its first waypoint.
            waypoint = 0;
        }
    }

    private void Update() {
        // The cooldown also counts down out of range and starts at zero, so the first attack in
        // range is immediate.
        cooldown -= Time.deltaTime;

        if(Utils.Distance2D(transform.position, player.position) <= enemyStats.attackRange) {
            if(cooldown <= 0) {
                animator.SetTrigger("Attack");
                cooldown = enemyStats.attackCooldown;
            }
        }
        else if(waypoint < path.Length) {
            transform.position = Vector3.MoveTowards(transform.position, path[waypoint], enemyStats.speed * Time.deltaTime);
            // A waypoint counts as reached within 0.01 units; after the last one the enemy waits
            // for the next path.
            if(Vector3.Distance(transform.position, path[waypoint]) < 0.01f) waypoint++;
        }
    }

    private void OnTriggerEnter(Collider other) {
        Projectile projectile = other.GetComponent<Projectile>();
        if(projectile == null) return;

        health -= projectile.damage;
        Destroy(projectile.gameObject);

        if(health <= 0) {
            // Rounded to the nearest whole number, e.g. 7 × 1.5 = 10.5 gives 10, since halves
            // round to even.
            DataManager.Instance.PlayerData.points += Mathf.RoundToInt(enemyStats.points * LevelManager.Points);
            Debug.Log("Enemy killed: " + name + ".");
            Destroy(gameObject);
        }
    }
}
