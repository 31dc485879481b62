/*
 * An enemy shot that destroys itself on touching a collider tagged Wall.
 */
using UnityEngine;

public class EnemyProjectile : Weapon {
    private void OnTriggerEnter(Collider other) {
        if(other.CompareTag("Wall")) {
            Destroy(gameObject);
        }
    }
}
