/// <summary>
/// How a rewarded video is offered: always directly, or after a confirmation dialog several times.
/// </summary>
public enum ShowADSType
{
    always,
    severalTimes
}
