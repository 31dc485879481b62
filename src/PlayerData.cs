/// <summary>
/// The player's stats and points, built and raised by DataManager.
/// </summary>
public class PlayerData
{
    public float damage, attack, movement, jump, levitation, health, mana;
    public int points;
}
