/// <summary>
/// Side a character belongs to.
/// </summary>
public enum CharacterFraction
{
    StandartNPC,
    Player,
    Enemy
}

/// <summary>
/// How one fraction treats another (see FractionMap).
/// </summary>
public enum CharacterRelation
{
    Neutral,
    Friendly,
    Hostile
}
