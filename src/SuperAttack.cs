/*
 * Area attack with a cooldown. Update counts a timer up to the cooldown time and raises OnReady
 * once when it gets there. When the attack is ready and the character can stand, Activate restarts
 * the timer and takes the damage from the current weapon. It then hits each character root in the
 * radius on the mask that belongs to another fraction, at most once per activation, passing on the
 * knock-down and stun chances.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

public class SuperAttack : MonoBehaviour
{
    public event Action OnReady;

    [SerializeField] private float _radius = 3;
    [SerializeField] private float _coolDownTime = 10;
    [SerializeField] private LayerMask _mask;

    [SerializeField] public float KnockDownProbability;
    [SerializeField] public float StunProbability;

    private float _coolDownTimer;
    private bool _canActivate;

    public bool CanActivate
    {
        get { return _canActivate; }
    }

    List<CharLife> damagedCharacters = new List<CharLife>();

    public float CoolDownProgress
    {
        // Runs from 0 right after activation to 1 when ready; the last frame's step can carry it
        // just past 1, e.g. 10.01 / 10.
        get { return _coolDownTimer / _coolDownTime; }
    }

    private void Start()
    {
        _coolDownTimer = _coolDownTime;
        _canActivate = true;
    }

    private void Update()
    {
        if (_coolDownTimer < _coolDownTime)
        {
            _coolDownTimer += Time.deltaTime;
            _canActivate = false;
        }
        else if (!_canActivate)
        {
            // _canActivate is false only after a cooldown has started, so OnReady fires once per
            // cooldown and not at start.
            if (OnReady != null)
                OnReady();

            _canActivate = true;
        }
    }

    public void Activate()
    {
        // This is cleared before any check, so the Animator flag is reset even when the attack is
        // refused.
        GetComponent<Animator>().SetBool("SuperAttack", false);

        if (!CanActivate)
            return;

        GTAThirdPersonCharacter charTPC = GetComponent<GTAThirdPersonCharacter>();
        if (!charTPC)
            return;

        if (charTPC.GetIsStandable() == false)
            return;

        _coolDownTimer = 0;
        damagedCharacters.Clear();

        float damage = GetComponent<GTAThirdPersonCharacter>().currentWeapon.damage;

        // The Player tag gets 10% extra per Strength point: damage 20 with Strength 3 becomes 20 +
        // 20 * 0.3 = 26.
        if (gameObject.CompareTag("Player"))
            damage += damage * (CharacterParameters.Strength * 0.1f);


        FightingFX.Instance.CreateSuperFX(transform.position);

        Collider[] hits = Physics.OverlapSphere(transform.position, _radius, _mask.value);
        for (int i = 0; i < hits.Length; ++i)
        {
            if (hits[i].transform.root.GetInstanceID() != transform.GetInstanceID())
            {
                CharLife charl = hits[i].transform.root.GetComponent<CharLife>();
                if (charl)
                {
                    // The sphere returns one hit per collider, so a character with several
                    // colliders appears several times; the list keeps it to one hit per
                    // activation.
                    if (!damagedCharacters.Find(x => x.GetInstanceID() == charl.GetInstanceID()))
                    {
                        GTAThirdPersonCharacter tpc = charl.GetComponent<GTAThirdPersonCharacter>();

                        if (tpc && tpc.characterFraction != charTPC.characterFraction)
                        {
                            damagedCharacters.Add(charl);
                            charl.TakeDamage(damage, this.gameObject, KnockDownProbability, StunProbability);
                            FightingFX.Instance.CreateHitFX(charl.transform.position);
                        }
                    }
                }
            }
        }
    }
}
