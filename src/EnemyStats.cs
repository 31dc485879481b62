/*
 * Per-type enemy tuning asset; controllers read its health, points, speed, attack range, cooldown
 * and path interval.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "EnemyStats", menuName = "ScriptableObjects/EnemyStats")]
public class EnemyStats : ScriptableObject
{
    public string normalEnemyName, flippedEnemyName;
    public bool ranged;
    public float damage, projectileSpeed;
    public float health, points, speed, attackRange, attackCooldown, pathInterval;
}
