/// <summary>
/// Kinds of movement input a TPCState can receive.
/// </summary>
public enum TPCCommandType
{
    forward,
    turn,
    up,
    strafe,
    hit,
    jump
}
