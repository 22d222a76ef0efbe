/// <summary>
/// Kinds of UI particles in ParticlesAsset.
/// </summary>
public enum ParticlesType
{
    Coins,
    Health,
    Energy
}
