/*
 * Keeps one lasting holder of the player's stats and points: the first instance to wake survives
 * scene loads and builds PlayerData from its base values, and any later instance destroys itself.
 * AddStat raises one stat and takes its cost from the points.
 */
using UnityEngine;

public class DataManager : MonoBehaviour
{
    public static DataManager Instance;
    public PlayerData PlayerData;
    public bool ShowNotice = true;

    public float damageBase = 1, attackBase = 1, movementBase = 150, jumpBase = 100, levitationBase = 100, healthBase = 100, manaBase = 100;

    private void Awake()
    {
        // A later instance removes itself before touching Instance or PlayerData, so stats already
        // earned are kept.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);
        PlayerData = new PlayerData
        {
            damage = damageBase,
            attack = attackBase,
            movement = movementBase,
            jump = jumpBase,
            levitation = levitationBase,
            health = healthBase,
            mana = manaBase
        };
    }

    public void AddStat(PlayerStat stat, float amount, int cost)
    {
        switch (stat)
        {
            case PlayerStat.damage: PlayerData.damage += amount; break;
            case PlayerStat.attackSpeed: PlayerData.attack += amount; break;
            case PlayerStat.movement: PlayerData.movement += amount; break;
            case PlayerStat.jump: PlayerData.jump += amount; break;
            case PlayerStat.levitation: PlayerData.levitation += amount; break;
            case PlayerStat.health: PlayerData.health += amount; break;
            case PlayerStat.mana: PlayerData.mana += amount; break;
        }
        // The cost comes off for any stat value, e.g. 12 points with a cost of 5 leave 7.
        PlayerData.points -= cost;
    }
}
