/*
 * Keeps one pooled health bar per tracked character and positions each bar above its target. Every
 * 0.1 seconds, Update walks CharLife.charlifes and calls SetTarget_NPS for each live entry other
 * than CharParameters_Kostil.inst.clf. SetTarget_NPS reuses the bar already bound to that
 * transform, rebinds a bar whose target is gone or inactive, or instantiates goPrefab under this
 * object. Every frame each bar follows its target offset by deltaAlive, or by deltaDead while the
 * target's RagdollHelper reports ragdolled, and is deactivated when its target is destroyed or
 * inactive.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Класс управляет всеми полосочкам здоровья
/// </summary>
public class Healthbars : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; the last Healthbars to wake becomes the shared instance.
    /// </summary>
    public static Healthbars instance;
    public GameObject goPrefab;

    [SerializeField]
    private Vector3 deltaAlive;
    [SerializeField]
    private Vector3 deltaDead;

    private List<Data> listData = new List<Data>();

    private float _nextUpdate = 0;
    private float _intervalOfHealthbarsUpdate = 0.1f;

    /// <summary>
    /// Pairs a target with its bar and caches both GameObjects and the bar's HealthbarA.
    /// </summary>
    class Data
    {
        public Transform trTarget;
        public Transform trHealthBar;

        public GameObject goTarget;
        public GameObject goHealthBar;

        public HealthbarA healthbarA;

        public Data(Transform trTarget, Transform trHealthBar)
        {
            this.trTarget = trTarget;
            this.trHealthBar = trHealthBar;
            this.goTarget = trTarget.gameObject;
            this.goHealthBar = trHealthBar.gameObject;
            this.healthbarA = goHealthBar.GetComponent<HealthbarA>();
        }

        public void UpdatePosition(Vector3 delta)
        {
            this.trHealthBar.position = trTarget.position + delta;
        }
    }

    void Awake()
    {
        instance = this;
    }

    void Update()
    {
        for (int i = 0; i < listData.Count; i++)
        {
            // A destroyed target compares equal to null through Unity's object check, so its bar
            // is hidden but kept in the list for SetTarget_NPS to reuse.
            if (listData[i].trTarget == null)
            {
                if (listData[i].goHealthBar.activeSelf)
                {
                    listData[i].goHealthBar.SetActive(false);
                }
                continue;
            }
            if (!listData[i].goTarget.activeSelf)
            {
                if (listData[i].goHealthBar.activeSelf)
                {
                    listData[i].goHealthBar.SetActive(false);
                }
                continue;
            }

            // A target without a RagdollHelper always uses the deltaAlive offset.
            if (listData[i].goTarget.GetComponent<RagdollHelper>() && listData[i].goTarget.GetComponent<RagdollHelper>().ragdolled)
                listData[i].UpdatePosition(deltaDead);
            else
                listData[i].UpdatePosition(deltaAlive);
        }

        // Throttles the registration scan: a pass at Time.time 5.02 schedules the next one for
        // after 5.12.
        if (_nextUpdate < Time.time)
        {
            _nextUpdate = Time.time + _intervalOfHealthbarsUpdate;

            for (int i = 0; i < CharLife.charlifes.Count; i++)
            {
                if (CharLife.charlifes[i] && !CharLife.charlifes[i].Equals(CharParameters_Kostil.inst.clf))
                {
                    SetTarget_NPS(CharLife.charlifes[i].transform);
                }
            }
        }
    }

    /// <summary>
    /// Отображает полоску HP над NPS
    /// </summary>
    /// <param name="newNPS"></param>
    public void SetTarget_NPS(Transform newNPS)
    {
        //попытка найти до этого вызванную полоску хп

        for (int i = 0; i < listData.Count; i++)
        {
            if (listData[i].trTarget == newNPS)
            {
                // A hidden bar gets the target's CharLife before it is reactivated, so
                // HealthbarA.OnEnable subscribes to the right object.
                if (!listData[i].goHealthBar.activeSelf)
                {
                    listData[i].healthbarA.dObj = newNPS.GetComponent<CharLife>();
                    listData[i].goHealthBar.SetActive(true);
                }
                return;
            }
        }

        // Second pass: before creating a new bar, the first bar whose target was destroyed or
        // deactivated is reused.
        for (int i = 0; i < listData.Count; i++)
        {
            if (listData[i].goTarget == null || !listData[i].goTarget.activeSelf)
            {
                listData[i].trTarget = newNPS;
                listData[i].goTarget = newNPS.gameObject;
                listData[i].healthbarA.dObj = newNPS.GetComponent<CharLife>();
                listData[i].goHealthBar.SetActive(true);
                return;
            }
        }

        //доступной полоски хп нет - создаем новую
        GameObject healthBar;
        healthBar = Instantiate(goPrefab);
        healthBar.transform.SetParent(transform);
        healthBar.GetComponent<HealthbarA>().dObj = newNPS.GetComponent<CharLife>();

        healthBar.SetActive(true);
        listData.Add(new Data(newNPS, healthBar.transform));
    }
}
