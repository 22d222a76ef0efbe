/// <summary>
/// A hand weapon (fists, knife): its attack is the owner's melee strike.
/// </summary>
public class MeeleeWeapon : Weapon
{
    public override void StartAttack(float strength)
    {
        Owner.MeleeAttack(strength, null, false);
    }

    // Releasing does not cut the strike short: it ends by its own time.
    public override void StopAttack()
    {
    }
}
