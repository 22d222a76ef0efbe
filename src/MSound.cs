/// <summary>
/// Volume of one-shot sound effects.
/// </summary>
public static class MSound
{
    public static float volume = 1f;
}
