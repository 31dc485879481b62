/*
 * Carries a damage value and destroys itself on touching a Wall trigger or after about 150 physics
 * steps.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{
    public float damage;
    private float ttl = 150;

    private void FixedUpdate()
    {
        if (ttl <= 0)
        {
            Destroy(gameObject);
        }
        ttl--;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Wall"))
        {
            Destroy(gameObject);
        }
    }
}
