/*
 * Asset holding per-level growth rates; LevelManager turns each into 1 + (level - 1) * rate.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "LevelBuffs", menuName = "ScriptableObjects/LevelBuffs")]
public class LevelBuffs : ScriptableObject {
    public float points;

    public float damage;
    public float attackSpeed;
    public float projectileSpeed;

    public float enemyDamage;
    public float enemyMaxHealth;
    public float enemyProjectileSpeed;

    public float trapDamage;
}
