/*
 * Applies damage and knockback to the player from trigger contacts, choosing the damage and
 * attacker name by the other collider's tag. Single hits come from OnTriggerEnter. DropSplash and
 * BossAoe areas hit again on every physics step the player stays inside them. Each damage path
 * goes through GetHit. GetHit scales the value, applies a random critical and plays the hit
 * reaction. It then lowers health and triggers the Die animation at zero or below.
 */
using UnityEngine;

public class PlayerHit : MonoBehaviour
{
    [SerializeField] private bool noDamage;
    private Animator animator;
    public float health;
    /// <summary>
    /// Damage projectiles slower than this deal no damage and are left in place.
    /// </summary>
    [SerializeField] private float minDamageSpeed;
    
    
    private class HitInfo
    {
        public readonly float damage;
        public readonly string attackerName;
        public readonly AttackerType attackerType;
        public readonly Vector3 hitDirection;

        public HitInfo(float damage, string attackerName, AttackerType attackerType, Vector3 hitDirection)
        {
            this.damage = damage;
            this.attackerName = attackerName;
            this.attackerType = attackerType;
            this.hitDirection = hitDirection;
        }
    }

    private enum AttackerType
    {
        Trap,
        Enemy,
        Boss
    }

    private void Start()
    {
        animator = GetComponent<Animator>();
        // Health starts at 100 each time, whatever value the inspector holds.
        health = 100;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("DamageProjectile"))
        {
            if (other.GetComponent<Rigidbody>().velocity.magnitude < minDamageSpeed)
            {
                Debug.Log("Low speed. No damage taken.");
                return;
            }

            var trapDamage = other.GetComponent<DamageInfo>();

            // Trap hits use a zero direction and so apply no knockback. The name comes from the
            // projectile's object.
            var hitInfo = new HitInfo(trapDamage.damage, trapDamage.name, AttackerType.Trap, Vector3.zero);

            GetHit(hitInfo);
            
            Destroy(other.gameObject);
        }
        else if (other.CompareTag("EnemyWeapon") || other.CompareTag("EnemyProjectile"))
        {
            var enemyStats = other.GetComponent<Weapon>().stats;
            
            // Knockback points from the attacker toward the player.
            var direction = Utils.Direction2D(other.transform.position, transform.position);

            var hitInfo = new HitInfo(enemyStats.damage,
                FlipManager.flipped ? enemyStats.flippedEnemyName : enemyStats.normalEnemyName, AttackerType.Enemy,
                direction);

            GetHit(hitInfo);

            // Only ranged weapon objects are destroyed on hit.
            if (enemyStats.ranged)
            {
                Destroy(other.gameObject);
            }
        }
        else if (other.CompareTag("BossWeapon"))
        {
            Debug.Log("hitted with boss weapon");
            // Boss weapon contact deals no damage here; it only disables the weapon's capsule
            // collider.
            other.gameObject.GetComponent<CapsuleCollider>().enabled = false;
        }
        else if(other.CompareTag("Boss"))
        {

            Boss bossStats = other.gameObject.GetComponent<Boss>();
            var direction = Utils.Direction2D(other.transform.position, transform.position);

            var hitInfo = new HitInfo(bossStats.damage3, bossStats.bossName, AttackerType.Boss, direction);

            GetHit(hitInfo);
        }

    }

    private void OnTriggerStay(Collider other)
    {
        // These run every physics step while inside, so damage grows with time spent in the area.
        if (other.CompareTag("DropSplash"))
        {
            var hitInfo = new HitInfo(other.GetComponent<DropSplash>().damage, other.tag, AttackerType.Trap, Vector3.zero);
            GetHit(hitInfo);
        }
        else if (other.CompareTag("BossAoe"))
        {
            var hitInfo = new HitInfo(other.GetComponent<Aoe>().damage, other.tag, AttackerType.Boss, Vector3.zero);
            GetHit(hitInfo);
        }
    }

    private void GetHit(HitInfo hitInfo)
    {
        var damage = hitInfo.damage * LevelManager.EnemyDamage;
        // The int overload of Random.Range excludes 10, giving a 1 in 10 chance of triple damage.
        // For example, 10 base at EnemyDamage 1.5 gives 15, or 45 on a critical.
        damage *= Random.Range(0, 10) == 0 ? 3 : 1;
        Debug.Log("Damage taken: " + damage + ". From: " + hitInfo.attackerName + ".");

        GetComponent<Animator>().SetTrigger("Hit");
        GetComponent<Rigidbody>().AddForce(300 * hitInfo.hitDirection, ForceMode.Force);
        // The animation and knockback still play when noDamage is set; only health is spared.
        if(noDamage) {return;}

        health -= damage;

        if (health <= 0)
        {
            animator.SetTrigger("Die");
        }
    }
    
    /// <summary>
    /// Forwards to GameOverManager; nothing in this class calls it.
    /// </summary>
    public void GameOver()
    {
        GameOverManager.GameOver();
    }
}
