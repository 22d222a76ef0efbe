/*
 * Damage and death reports go through one shared instance, found in the scene or created on first
 * access. Its two methods forward their arguments to whatever listeners are subscribed and do
 * nothing when there are none.
 */
using System;
using UnityEngine;

/// <summary>
/// Scene-wide damage and death events of characters.
/// </summary>
public class NPCEventMaster : MonoBehaviour
{
    private static NPCEventMaster _instance;

    public static NPCEventMaster Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<NPCEventMaster>();
            }
            if (_instance == null)
            {
                _instance = new GameObject("NPCEventMaster").AddComponent<NPCEventMaster>();
            }
            return _instance;
        }
    }

    public event Action<CharLife, GameObject, float> OnNPCDamaged;
    public event Action<CharLife> OnNPCDied;

    /// <summary>
    /// The arguments pass on unchanged: the damaged life, the object that caused the damage, and
    /// the amount.
    /// </summary>
    public void NPCDamaged(CharLife life, GameObject source, float damage)
    {
        if (OnNPCDamaged != null)
            OnNPCDamaged(life, source, damage);
    }

    public void NPCDied(CharLife life)
    {
        if (OnNPCDied != null)
            OnNPCDied(life);
    }
}
