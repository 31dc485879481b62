/*
 * Asset holding weapon stats, read by PlayerAttack for damage, cooldown and projectile speed.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PrimaryStats", menuName = "ScriptableObjects/PrimaryStats")]
public class PrimaryStats : ScriptableObject
{
    public bool hasWeapon;
    public string itemName;
    public float damage;
    public float attackSpeed;
    public float projectileSpeed;
}
