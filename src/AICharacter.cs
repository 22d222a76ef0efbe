using System.Collections.Generic;
using CharacterAIBehaviour.OnFixedUpdate;
using UnityEngine;
using UnityEngine.AI;
using UnityStandardAssets.Characters.ThirdPerson;

public enum AICharacterState
{
    Idle,
    WalkingOnSideWalk,
    Criminal,
    Attack,
    Follow,
    FollowRun
}

public enum TacticFightAIState
{
    Reposition,
    Idle,
    PrepareToAttack,
    GoToTarget,
    Attack
}

/// <summary>
/// NPC brain: runs the current state's behaviour each fixed step, then walks the character toward
/// FollowPoint at CurrentSpeed along the NavMesh path in its agent's areas. A seated driver drives by
/// roads instead.
/// </summary>
[RequireComponent(typeof(GTAThirdPersonCharacter), typeof(NavMeshAgent))]
public class AICharacter : MonoBehaviour
{
    private const float _stopDistance = 0.5f;
    // Reach of a strike at a target other than the player.
    private const float _strikeDistance = 1.5f;

    [SerializeField]
    private AICharacterState _startState = AICharacterState.Idle;

    public float walkSpeed = 0.5f;
    public float runSpeed = 1f;
    public float FightIdleTime = 2f;
    public float PreperingMeleeAttackTime = 1f;
    public float SuperAttackProbability = 0.2f;
    public float DamageMultiplier = 1f;
    // Wind-up progress 0..1 of the prepared strike.
    public float stateProgress;

    public Transform FollowTarget { get; set; }
    public Transform AttackTarget { get; set; }
    public Vector3 FollowPoint { get; set; }
    public float CurrentSpeed { get; set; }
    public AICharacterState CurrentState { get; private set; }
    public AICharacterState PreviousState { get; private set; }
    public GTAThirdPersonCharacter TPC { get { return _tpc; } }

    private GTAThirdPersonCharacter _tpc;
    private CharLife _life;
    private Transform _transform;
    private NavMeshAgent _agent;
    private Dictionary<AICharacterState, AIBehaviour> _behaviours;
    private DrivingByRoadsAIBehaviour _driving;
    private bool _preperingMeleeAttackNow;
    private bool _tacticFight;

    // While true the player may counter this NPC (ContrAttackTargets).
    public bool PreperingMeleeAttackNow
    {
        get { return _preperingMeleeAttackNow; }
        set
        {
            _preperingMeleeAttackNow = value;
            ContrAttackTargetManager.ContrAttackTargets.Remove(_transform);
            if (value)
            {
                ContrAttackTargetManager.ContrAttackTargets.Add(_transform);
            }
        }
    }

    private void Awake()
    {
        _tpc = GetComponent<GTAThirdPersonCharacter>();
        _life = GetComponent<CharLife>();
        _transform = transform;
        // The agent only computes paths; the character's own Move drives the transform.
        _agent = GetComponent<NavMeshAgent>();
        _agent.updatePosition = false;
        _agent.updateRotation = false;
        _behaviours = new Dictionary<AICharacterState, AIBehaviour>();
        CurrentState = _startState;
    }

    private void OnDisable()
    {
        PreperingMeleeAttackNow = false;
        StopWeapon();
    }

    private void OnDestroy()
    {
        // The fight behaviour leaves the event master, whose handler would keep it alive.
        AIBehaviour fight;
        if (_behaviours.TryGetValue(AICharacterState.Attack, out fight))
        {
            ((TacticFightStateAIBehaviour)fight).OnDestroy();
        }
    }

    private void FixedUpdate()
    {
        // The dead do nothing more.
        if (_life && _life.CurrentHealth <= 0)
        {
            enabled = false;
            return;
        }
        CharSitInCarController sit = _tpc.SitInCarController;
        if (sit != null && sit.Vehicle != null)
        {
            // The state's behaviour runs while seated too; a fight gets it out of the car.
            if (CurrentState != AICharacterState.Attack)
            {
                RunBehaviour();
            }
            if (CurrentState == AICharacterState.Attack)
            {
                _tpc.SitInCar(null, false);
                return;
            }
            if (_driving == null)
            {
                _driving = new DrivingByRoadsAIBehaviour(this);
            }
            _driving.OnFixedUpdate();
            return;
        }
        // A fight whose target is gone falls back like Follow does.
        if (CurrentState == AICharacterState.Attack && AttackTarget == null)
        {
            ChangeState(PreviousState);
        }
        // The tactic fight is against the player; any other target is run at and struck.
        if (CurrentState == AICharacterState.Attack && !_tacticFight)
        {
            StrikeTarget();
        }
        else
        {
            RunBehaviour();
        }
        // While it runs to a car, the car controller moves it.
        if (_tpc.SitInCarController == null)
        {
            WalkToFollowPoint();
        }
    }

    private void WalkToFollowPoint()
    {
        Vector3 move = FollowPoint - _transform.position;
        move.y = 0;
        if (move.magnitude <= _stopDistance)
        {
            move = Vector3.zero;
        }
        else
        {
            // As the player's MoveToPoint: along the path, straight off the NavMesh or without one.
            _agent.nextPosition = _transform.position;
            if (_agent.isOnNavMesh && _agent.SetDestination(FollowPoint))
            {
                move = _agent.desiredVelocity;
                move.y = 0;
            }
        }
        _tpc.Move(move.normalized * CurrentSpeed, false, false);
    }

    private void StrikeTarget()
    {
        RangedWeapon gun = LoadedGun();
        if (gun)
        {
            ShootTarget(gun);
            return;
        }
        FollowPoint = AttackTarget.position;
        CurrentSpeed = runSpeed;
        if (Vector3.Distance(_transform.position, AttackTarget.position) <= _strikeDistance)
        {
            _tpc.MeleeAttack(DamageMultiplier, AttackTarget, false);
        }
    }

    // Within the gun's range it stands and fires at the target, else it runs closer.
    private void ShootTarget(RangedWeapon gun)
    {
        _tpc.currentWeapon = gun;
        _tpc.AimTargetPos = AttackTarget.position;
        bool inRange = Vector3.Distance(_transform.position, AttackTarget.position) <= gun.Range;
        FollowPoint = inRange ? _transform.position : AttackTarget.position;
        CurrentSpeed = runSpeed;
        if (inRange)
        {
            gun.StartAttack(_tpc.strangthParam);
        }
        else
        {
            gun.StopAttack();
        }
    }

    // A gun of the inventory with ammo, else null.
    private RangedWeapon LoadedGun()
    {
        Inventory inventory = GetComponent<Inventory>();
        if (inventory)
        {
            foreach (Weapon weapon in inventory.Weapons)
            {
                if (weapon is RangedWeapon && weapon.WeaponAmmo > 0)
                {
                    return (RangedWeapon)weapon;
                }
            }
        }
        return null;
    }

    private void StopWeapon()
    {
        if (_tpc.currentWeapon)
        {
            _tpc.currentWeapon.StopAttack();
        }
    }

    private void RunBehaviour()
    {
        AIBehaviour behaviour = GetBehaviour(CurrentState);
        if (behaviour != null)
        {
            behaviour.OnFixedUpdate();
        }
    }

    private AIBehaviour GetBehaviour(AICharacterState state)
    {
        AIBehaviour behaviour;
        if (!_behaviours.TryGetValue(state, out behaviour))
        {
            behaviour = CreateBehaviour(state);
            _behaviours[state] = behaviour;
        }
        return behaviour;
    }

    private AIBehaviour CreateBehaviour(AICharacterState state)
    {
        switch (state)
        {
            case AICharacterState.WalkingOnSideWalk:
                return new WalkingOnSideWalkAIBehaviour(this);
            case AICharacterState.Criminal:
                return new CriminalNeutralStateAIBehaviour(this);
            case AICharacterState.Attack:
                return new TacticFightStateAIBehaviour(this);
            case AICharacterState.Follow:
            case AICharacterState.FollowRun:
                return new FollowTargetAIBehaviour(this);
        }
        // Idle has no behaviour: the character stands.
        return null;
    }

    public void ChangeState(AICharacterState state)
    {
        if (state == CurrentState)
        {
            return;
        }
        // Follow and fight fall back to PreviousState when their target is gone, so they are never it.
        if (CurrentState != AICharacterState.Attack && CurrentState != AICharacterState.Follow && CurrentState != AICharacterState.FollowRun)
        {
            PreviousState = CurrentState;
        }
        CurrentState = state;
        FollowPoint = _transform.position;
        PreperingMeleeAttackNow = false;
        StopWeapon();
        // A new fight starts from Reposition.
        if (state == AICharacterState.Attack)
        {
            ((TacticFightStateAIBehaviour)GetBehaviour(state)).ResetState();
        }
    }

    public void Attack(Transform target)
    {
        // The player's fight controller must list the attacker, so the tactic fight has a current enemy.
        bool targetIsPlayer = target.GetComponent<FightningController>();
        if (targetIsPlayer && !FightningController.Instance.AddEnemy(_tpc))
        {
            return;
        }
        _tacticFight = targetIsPlayer;
        AttackTarget = target;
        ChangeState(AICharacterState.Attack);
    }

    // Faces the target and plays the strike once; no damage is dealt.
    public void FakeAttack(Transform target)
    {
        Vector3 lookPoint = target.position;
        lookPoint.y = _transform.position.y;
        _transform.LookAt(lookPoint);
        GetComponent<Animator>().Play("FightingAttack", 0, 0);
    }
}
