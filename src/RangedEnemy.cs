/*
 * Fires a projectile toward the player from one of two spawn points, choosing the point and
 * flattening the velocity to suit the current perspective.
 */
using UnityEngine;

public class RangedEnemy : EnemyControllerBase {
    [SerializeField] private Transform projectileSpawner_1;
    [SerializeField] private Transform projectileSpawner_2;
    [SerializeField] private GameObject projectilePrefab;

    public override void HitPlayer() {
        // The projectile is parented to this enemy but keeps its world placement, and is then
        // moved to the spawn point.
        GameObject projectile = Instantiate(projectilePrefab, transform, true);

        projectile.transform.position = FlipManager.flipped
            ? projectileSpawner_2.position
            : projectileSpawner_1.position;

        projectile.GetComponent<EnemyProjectile>().stats = enemyStats;

        // The speed is the enemy's base projectile speed scaled by the level multiplier for enemy
        // projectile speed.
        Vector3 direction = enemyStats.projectileSpeed * LevelManager.EnemyProjectileSpeed * Utils.Direction(projectile.transform.position, player.position);

        // Clearing z when flipped and y otherwise keeps the projectile in the plane of the current
        // view.
        if(FlipManager.flipped) {
            direction.z = 0;
        }
        else {
            direction.y = 0;
        }

        projectile.GetComponent<Rigidbody>().velocity = direction;
    }
}
