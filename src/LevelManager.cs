/*
 * Keeps the level number in static state and converts the LevelBuffs asset's rates into linear
 * multipliers that other classes read through static properties. The asset reaches the static
 * field only in Start, so these properties must not be read before that.
 */
using UnityEngine;

public class LevelManager : MonoBehaviour {
    [SerializeField] private LevelBuffs _levelBuffs;
    private static LevelBuffs levelBuffs;

    /// <summary>
    /// Levels 5, 10, 15 and so on are boss levels; level 0 also counts as not normal.
    /// </summary>
    public static bool IsNormalRoom => levelNumber % 5 != 0;

    public static int levelNumber = 0;

    public static float EnemyHealth => LevelMultiplier(levelBuffs.enemyMaxHealth);
    public static float EnemyDamage => LevelMultiplier(levelBuffs.enemyDamage);
    public static float EnemyProjectileSpeed => LevelMultiplier(levelBuffs.enemyProjectileSpeed);
    public static float Points => LevelMultiplier(levelBuffs.points);
    public static float TrapDamage => LevelMultiplier(levelBuffs.trapDamage);

    private void Start() {
        levelBuffs = _levelBuffs;
    }

    public static void NextLevel() {
        levelNumber++;
    }

    public static void WeaponMultiplier(out float dmgMult, out float atkSpdMult, out float projSpdMult) {
        dmgMult     = 1 + (levelNumber - 1) * levelBuffs.damage; 
        atkSpdMult  = 1 + (levelNumber - 1) * levelBuffs.attackSpeed;
        projSpdMult = 1 + (levelNumber - 1) * levelBuffs.projectileSpeed;
    }

    /// <summary>
    /// Level 1 always gives 1; level 3 with a rate of 0.1 gives 1 + 2 * 0.1 = 1.2.
    /// </summary>
    public static float LevelMultiplier(float stat) {
        return 1 + (levelNumber - 1) * stat;
    }
}
