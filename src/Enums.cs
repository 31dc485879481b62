/// <summary>
/// Enum to differentiate start and boss levels from standard levels regarding level loading.
/// </summary>
public enum LevelType
{
    Normal,
    Boss
}

/// <summary>
/// Types of level negative space objects.
/// </summary>
public enum ObjectType
{
    Stationary,
    Movable,
    Destroyable,
    FallDoor
}

/// <summary>
/// Names of player stat fields.
/// </summary>
public enum PlayerStat { damage, attackSpeed, movement, jump, levitation, health, mana }
