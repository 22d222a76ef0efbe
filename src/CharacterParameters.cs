/// <summary>
/// The player's skill levels.
/// </summary>
public static class CharacterParameters
{
    public static int Stamina;
    public static int Strength;
}
