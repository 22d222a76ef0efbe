using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

/// <summary>
/// The player's parameters in one place: gold, unspent experience points, health and stamina.
/// </summary>
public class CharParameters_Kostil : MonoBehaviour
{
    public static CharParameters_Kostil inst;

    public int ExpirencePoints;

    [HideInInspector]
    public CharLife clf;
    [HideInInspector]
    public GTAThirdPersonCharacter tpc;

    /// <summary>
    /// The gold of AchievementsManager.
    /// </summary>
    public int Money
    {
        get { return AchievementsManager.CurrentGold; }
        set { AchievementsManager.AddGold(value - AchievementsManager.CurrentGold); }
    }

    /// <summary>
    /// MaxHealth in hundreds: 200 reads 2.
    /// </summary>
    public float Max_health
    {
        get { return clf.MaxHealth / 100; }
    }

    public float Max_stamina
    {
        get { return tpc.staminaMaxParam; }
    }

    private void Awake()
    {
        inst = this;
        clf = GetComponent<CharLife>();
        tpc = GetComponent<GTAThirdPersonCharacter>();
    }
}
