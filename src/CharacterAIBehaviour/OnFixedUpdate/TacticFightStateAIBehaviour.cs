/*
 * Tactical melee behaviour run as a state machine. The character runs to its slot from
 * FightningController, waits there facing its attack target, then prepares an attack while a
 * 0-to-1 progress value fills. It strikes, and repositions once the controller's melee attack
 * ends. A stun forces Reposition every step. Damage to this character, reported through the
 * NPCEventMaster event, drops it back to Idle. An attack may start only when FightningController
 * counts no attacking enemies.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityStandardAssets.Characters.ThirdPerson;

namespace CharacterAIBehaviour.OnFixedUpdate {
  //Состояние драки (тактическая система драки с игроком, если выбрана такая опция)
  public class TacticFightStateAIBehaviour : AIBehaviour {

    Vector3 _fightingPoint;

    AICharacter _aiCharacter;
    Animator _animator;
    GTAThirdPersonCharacter _tpc;

    TacticFightAIState _state;

    float _preparingAttackTimer;
    float _idleTimer;
    float _attackTimer;
    float _attackTime = 1;
    float IdleTime {
      get { return _aiCharacter.FightIdleTime; }
    }
    bool IsStunned {
      get { return _characterController.TPCState is StunState; }
    }
    float PreparingMeleeAttackTime {
      get { return _aiCharacter.PreperingMeleeAttackTime; }
    }

    public TacticFightAIState State {
      get { return _state; }
    }

    public TacticFightStateAIBehaviour(AICharacter character) : base(character) {
      this._aiCharacter = character;

      _animator = character.GetComponent<Animator>();
      _tpc = character.GetComponent<GTAThirdPersonCharacter>();

      _aiCharacter.stateProgress = 0;

      // Subscribes to a singleton event, whose delegate keeps this object alive: the character's
      // OnDestroy removes the handler, as the finalizer cannot run before that.
      NPCEventMaster.Instance.OnNPCDamaged += OnNpcDamaged;
    }
    ~TacticFightStateAIBehaviour() {
      if (NPCEventMaster.Instance) {
        NPCEventMaster.Instance.OnNPCDamaged -= OnNpcDamaged;
      }
    }
    public void OnDestroy() {
      if (NPCEventMaster.Instance) {
        NPCEventMaster.Instance.OnNPCDamaged -= OnNpcDamaged;
      }
    }

    /// <summary>
    /// Receives damage events for every NPC but acts only when the damaged CharLife is this
    /// character's. It exits if the controller is already destroyed.
    /// </summary>
    private void OnNpcDamaged(CharLife charLife, GameObject gameObject, float damage) {
      if (!_characterController)
        return;
      if (!_characterController.GetComponent<CharLife>())
        return;

      if (charLife == _characterController.GetComponent<CharLife>()) {
        ChangeState(TacticFightAIState.Idle);
        _animator.SetBool("Attack", false);
      }
    }

    public override void OnFixedUpdate() {
      _fightingPoint = GetFightingPoint();
      if (!IsStunned)
        UpdateState(_state);
      else
        ResetState();
    }

    void UpdateState(TacticFightAIState state) {
      switch (state) {
      case TacticFightAIState.Reposition:
        //Встал в позицию битвы => переходим к выжиданию
        _animator.SetBool("SwitchToFight", false);
        // Idle is entered within 0.5 units but left only beyond 1, so a character hovering 0.7
        // from its point does not flip between states.
        if (Vector3.Distance(_characterAI.transform.position, _fightingPoint) > 0.5f) {
          _characterAI.FollowPoint = _fightingPoint;
          _characterAI.CurrentSpeed = _characterAI.runSpeed;
        }
        else {
          ChangeState(TacticFightAIState.Idle);
        }
        break;

      case TacticFightAIState.Idle:
        //Вышли из позиции битвы => возвращаемся в неё
        if (Vector3.Distance(_characterAI.transform.position, _fightingPoint) > 1) {
          ChangeState(TacticFightAIState.Reposition);
          break;
        }

        _characterController.Rotate(TurnToFightingTarget(_characterAI.AttackTarget));
        _characterController.Move(Vector3.zero, false, false);

        _animator.SetBool("SwitchToFight", true);

        // After IdleTime, a refused attack re-enters Idle, which zeroes the timer, so permission
        // is rechecked once per IdleTime rather than every step.
        if (_idleTimer < IdleTime) {
          _idleTimer += Time.fixedDeltaTime;
        }
        else {
          if (CanAttackByFightingController()) {
            ChangeState(TacticFightAIState.PrepareToAttack);
          }
          else {
            ChangeState(TacticFightAIState.Idle);
          }
        }
        break;

      case TacticFightAIState.PrepareToAttack:
        _characterController.Rotate(TurnToFightingTarget(_characterAI.AttackTarget));
        _characterController.Move(Vector3.zero, false, false);

        // stateProgress rises from 0 to 1 over PreparingMeleeAttackTime; with 2 seconds it reads
        // 0.5 after 1 second. Taking damage restarts the count and clears PreperingMeleeAttackNow
        // without leaving the state.
        if (_preparingAttackTimer < PreparingMeleeAttackTime) {
          _preparingAttackTimer += Time.fixedDeltaTime;
          _aiCharacter.stateProgress = _preparingAttackTimer / PreparingMeleeAttackTime;
          if (_aiCharacter.TPC.IsResivingDamage()) {
            _preparingAttackTimer = 0;
            _aiCharacter.PreperingMeleeAttackNow = false;
          }
        }
        else {
          // A roll below SuperAttackProbability picks the super attack; 0.2 gives it about one
          // strike in five.
          if (Random.Range(0f, 1f) < _aiCharacter.SuperAttackProbability) {
            _characterController.MeleeAttack(_aiCharacter.DamageMultiplier, _characterAI.AttackTarget, true);
          }
          else {
            _characterController.MeleeAttack(_aiCharacter.DamageMultiplier, _characterAI.AttackTarget, false);
          }
          ChangeState(TacticFightAIState.Attack);
        }
        break;

      case TacticFightAIState.GoToTarget:

        _animator.SetBool("SwitchToFight", false);

        _characterController.Rotate(TurnToFightingTarget(_characterAI.AttackTarget));

        // Runs at the target until within 1.5 units, then moves straight to Attack.
        if (Vector3.Distance(_characterAI.transform.position, _characterAI.AttackTarget.position) > 1.5f) {
          _characterAI.FollowPoint = _characterAI.AttackTarget.position;
          _characterAI.CurrentSpeed = _characterAI.runSpeed;
        }
        else {
          ChangeState(TacticFightAIState.Attack);
        }
        break;

      case TacticFightAIState.Attack:
        // Attack only waits for the controller's melee flag to clear. If no attack is in progress,
        // the next step resets to Reposition.
        if (!_characterController.melleAttackInProgress)
          ResetState();
        break;
      }
    }

    public void ResetState() {
      ChangeState(TacticFightAIState.Reposition);
    }

    /// <summary>
    /// Only one enemy attacks at a time: the current enemy may start when nobody is attacking, and
    /// any other only while the current enemy is taking damage. Without a current enemy none may.
    /// </summary>
    bool CanAttackByFightingController() {
      if (FightningController.Instance.CurrentEnemy == _characterController) {
        if (FightningController.Instance.CountAttackingEnemies() == 0) {
          return true;
        }
      }
      else {
        if (FightningController.Instance.CurrentEnemy && FightningController.Instance.CurrentEnemy.IsResivingDamage())
          if (FightningController.Instance.CountAttackingEnemies() == 0) {
            return true;
          }
      }
      return false;
    }
    /// <summary>
    /// Entering a state resets that state's timer and flags, so calling this with the current
    /// state, as Idle does, restarts it.
    /// </summary>
    void ChangeState(TacticFightAIState state) {
      _state = state;
      switch (state) {
      case TacticFightAIState.Reposition:
        _characterAI.PreperingMeleeAttackNow = false;
        _aiCharacter.stateProgress = 0;
        break;

      case TacticFightAIState.Idle:
        _characterAI.PreperingMeleeAttackNow = false;
        _idleTimer = 0;
        break;

      case TacticFightAIState.PrepareToAttack:
        _preparingAttackTimer = 0;
        _aiCharacter.stateProgress = 0;
        _characterAI.PreperingMeleeAttackNow = true;
        break;

      case TacticFightAIState.GoToTarget:
        break;

      case TacticFightAIState.Attack:
        _attackTimer = 0;
        break;
      }
    }
    float TurnToFightingTarget(Transform target) {
      // For a target ahead, returns the x part of its normalized local direction, e.g. 0.71 for a
      // target 45 degrees to the right. For a target behind, returns a full 1 or -1 toward its
      // side, and -1 when it is straight behind.
      Vector3 v = _transform.InverseTransformPoint(target.position).normalized;
      if (v.z > 0) {
        return v.x;
      }
      if (v.x > 0) {
        return 1;
      }
      else {
        return -1;
      }
    }

    /// <summary>
    /// Queried fresh each step, so the controller can move this character's slot during a fight.
    /// </summary>
    public Vector3 GetFightingPoint() {
      return FightningController.Instance.GetEnemyPoint(_characterController);
    }
  }
}
