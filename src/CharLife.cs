using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

/// <summary>
/// Health of a character: damage events, knock-down and stun chances, death at zero health.
/// </summary>
public class CharLife : DestroyableObject
{
    // Enabled characters' lives.
    public static List<CharLife> charlifes = new List<CharLife>();

    [SerializeField] private float _stunTime = 3f;

    public float LastDamageTime { get; private set; } = -100f;

    private void OnEnable()
    {
        charlifes.Add(this);
    }

    private void OnDisable()
    {
        charlifes.Remove(this);
    }

    public override void TakeDamage(float damage)
    {
        TakeDamage(damage, null, 0f, 0f);
    }

    public void TakeDamage(float damage, GameObject source, float knockDown)
    {
        TakeDamage(damage, source, knockDown, 0f);
    }

    /// <summary>
    /// knockDown and stun are probabilities 0..1; a dead character takes nothing more.
    /// </summary>
    public void TakeDamage(float damage, GameObject source, float knockDown, float stun)
    {
        if (CurrentHealth <= 0)
            return;

        base.TakeDamage(damage);
        if (damage > 0)
            LastDamageTime = Time.time;
        if (source != null)
            NPCEventMaster.Instance.NPCDamaged(this, source, damage);

        if (CurrentHealth <= 0)
        {
            DestroyObject();
            return;
        }

        RagdollHelper ragdoll = GetComponent<RagdollHelper>();
        GTAThirdPersonCharacter tpc = GetComponent<GTAThirdPersonCharacter>();
        if (ragdoll && Random.value < knockDown)
            ragdoll.ragdolled = true;
        else if (tpc && Random.value < stun)
            tpc.SetStun(true, _stunTime, 0f);
    }

    /// <summary>
    /// Death: raises OnNPCDied, then the character is destroyed.
    /// </summary>
    public override void DestroyObject()
    {
        NPCEventMaster.Instance.NPCDied(this);
        base.DestroyObject();
    }
}
