/// <summary>
/// Which car control panel the player uses (an index into the in-car panels).
/// </summary>
public static class GTACarInputTypesMeneger
{
    public static int inputType;
}
