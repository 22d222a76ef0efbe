using UnityEngine;

namespace UnityStandardAssets.Characters.ThirdPerson
{
    /// <summary>
    /// The body of every character: walks, runs and jumps on stamina, hands itself to a TPCState
    /// (stun, flight), strikes, carries, throws its shield and gets into cars.
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    [RequireComponent(typeof(CapsuleCollider))]
    [RequireComponent(typeof(Animator))]
    [RequireComponent(typeof(RagdollHelper))]
    public class GTAThirdPersonCharacter : MonoBehaviour
    {
        [SerializeField] private float _runSpeed = 5f;
        [SerializeField] private float _turnSpeed = 360f;
        [SerializeField] private float _jumpPower = 6f;
        [SerializeField] private float _groundCheckDistance = 0.2f;
        // Stamina spent per second of running, per jump, and recovered per second after a pause.
        [SerializeField] private float _runStaminaCost = 0.05f;
        [SerializeField] private float _jumpStaminaCost = 0.1f;
        [SerializeField] private float _staminaRecovery = 0.1f;
        [SerializeField] private float _staminaRecoveryDelay = 1f;
        [SerializeField] private float _fistDamage = 10f;
        [SerializeField] private float _meleeReach = 1.5f;
        [SerializeField] private float _meleeAttackTime = 0.5f;
        [SerializeField] private float _superKnockDown = 0.5f;
        [SerializeField] private float _receivingDamageTime = 0.5f;
        [SerializeField] private float _shieldRange = 15f;
        [SerializeField] private bool _canPickUpObjects = true;
        [SerializeField] private bool _isStandable = true;

        public CharacterFraction characterFraction;
        public bool canFly;
        public float staminaParam = 1f;
        public float staminaMaxParam = 1f;
        public float strangthParam = 1f;
        public float FightingSpeedMultiplier = 1f;
        public Weapon currentWeapon;
        public bool melleAttackInProgress;

        private RagdollHelper _ragdoll;
        private FightningController _fight;
        private IKFootPlacer _footPlacer;
        private AbstractState _tpcState;
        private CarrybleObject _objectInHand;
        private float _lastStaminaSpendTime;
        private float _meleeTimer;

        public Vector3 AimTargetPos { get; set; }
        // Heading of a flight, set when it starts.
        public Quaternion PrevRotationY { get; set; }
        public bool IsClimbing { get; set; }
        public bool M_IsGrounded { get; private set; }
        public Rigidbody M_Rigidbody { get; private set; }
        public Animator M_Animator { get; private set; }

        public Vector3 velocity { get { return M_Rigidbody.velocity; } }
        public bool IsFlying { get { return _tpcState is FlyState; } }
        public bool CanPickUpObjects { get { return _canPickUpObjects; } }
        public AICharacter CharAI { get { return GetComponent<AICharacter>(); } }
        public CharSitInCarController SitInCarController { get { return GetComponent<CharSitInCarController>(); } }
        public CharPickingUpObject PickUpObjectController { get { return GetComponent<CharPickingUpObject>(); } }

        /// <summary>
        /// Setting ends the old state and starts the new one; while a state is set it drives the
        /// body and Move does nothing.
        /// </summary>
        public AbstractState TPCState
        {
            get { return _tpcState; }
            set
            {
                _tpcState?.OnEndState();
                _tpcState = value;
                _tpcState?.OnStartState();
            }
        }

        /// <summary>
        /// Held at the hand bone of its BodyPartForConnect every frame.
        /// </summary>
        public CarrybleObject ObjectInHand
        {
            get { return _objectInHand; }
            set
            {
                if (_objectInHand)
                {
                    SetKinematic(_objectInHand, false);
                    M_Animator.SetInteger("AnimationNum", _objectInHand.DropAnimation);
                    _objectInHand.OnDrop();
                }
                _objectInHand = value;
                M_Animator.SetFloat("Carrying", value ? value.CarryingAnimation : 0f);
                if (value)
                {
                    SetKinematic(value, true);
                    value.OnTake();
                }
            }
        }

        private void Awake()
        {
            M_Rigidbody = GetComponent<Rigidbody>();
            M_Animator = GetComponent<Animator>();
            _ragdoll = GetComponent<RagdollHelper>();
            _footPlacer = new IKFootPlacer(M_Animator);
        }

        private void Start()
        {
            _fight = GetComponent<FightningController>();
        }

        private void Update()
        {
            if (_tpcState != null)
                _tpcState.Update(Time.deltaTime);
            if (melleAttackInProgress)
            {
                _meleeTimer -= Time.deltaTime;
                if (_meleeTimer <= 0)
                    StopMeleeAttack();
            }
        }

        private void FixedUpdate()
        {
            if (_tpcState != null)
                _tpcState.FixedUpdate(Time.fixedDeltaTime);
            if (staminaParam < staminaMaxParam && Time.time - _lastStaminaSpendTime > _staminaRecoveryDelay)
                staminaParam = Mathf.Min(staminaParam + _staminaRecovery * Time.fixedDeltaTime, staminaMaxParam);
        }

        private void LateUpdate()
        {
            if (_tpcState != null)
                _tpcState.LateUpdate();
            if (_objectInHand)
            {
                Transform hand = M_Animator.GetBoneTransform(HandBone(_objectInHand.BodyPartForConnect));
                _objectInHand.PositionByPivot(hand.position, hand.rotation);
            }
        }

        private void OnAnimatorIK(int layerIndex)
        {
            _footPlacer.OnAnimatorIK();
        }

        /// <summary>
        /// move: direction scaled 0..1, up to 0.5 walks, above runs at up to _runSpeed. Running and
        /// jumping spend stamina; without stamina the character only walks.
        /// </summary>
        public void Move(Vector3 move, bool crouch, bool jump)
        {
            if (_tpcState != null)
                return;
            move.y = 0;
            if (!_isStandable || _ragdoll.ragdolled)
            {
                move = Vector3.zero;
                jump = false;
            }
            if (move.magnitude > 1f)
                move.Normalize();
            if (staminaParam <= 0 && move.magnitude > 0.5f)
                move = move.normalized * 0.5f;
            if (move.magnitude > 0.5f)
                SpendStamina(_runStaminaCost * Time.fixedDeltaTime);

            CheckGroundStatus();
            Vector3 localMove = transform.InverseTransformDirection(move);
            if (move != Vector3.zero)
            {
                transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(move),
                    _turnSpeed * Time.fixedDeltaTime);
            }

            float verticalSpeed = M_Rigidbody.velocity.y;
            if (jump && M_IsGrounded)
            {
                verticalSpeed = _jumpPower;
                M_IsGrounded = false;
                SpendStamina(_jumpStaminaCost);
            }
            float speed = _runSpeed * (_fight && _fight.Enemies.Count > 0 ? FightingSpeedMultiplier : 1f);
            M_Rigidbody.velocity = new Vector3(move.x * speed, verticalSpeed, move.z * speed);

            M_Animator.SetFloat("Forward", localMove.z);
            M_Animator.SetFloat("Turn", Mathf.Atan2(localMove.x, localMove.z));
            M_Animator.SetBool("Crouch", crouch);
            M_Animator.SetBool("OnGround", M_IsGrounded);
            M_Animator.SetFloat("Jump", M_IsGrounded ? 0f : verticalSpeed);
        }

        // turn in -1..1 turns at up to _turnSpeed degrees a second.
        public void Rotate(float turn)
        {
            transform.Rotate(0, turn * _turnSpeed * Time.fixedDeltaTime, 0);
            M_Animator.SetFloat("Turn", turn);
        }

        public void OnEndCurrentState()
        {
            TPCState = null;
        }

        public void PublicGroundStatus()
        {
            CheckGroundStatus();
            M_Animator.SetBool("OnGround", M_IsGrounded);
        }

        /// <summary>
        /// Grounded when not rising and ground lies within _groundCheckDistance under the feet.
        /// </summary>
        private void CheckGroundStatus()
        {
            RaycastHit hit;
            M_IsGrounded = M_Rigidbody.velocity.y < 0.1f
                && Physics.Raycast(transform.position + Vector3.up * 0.1f, Vector3.down, out hit, 0.1f + _groundCheckDistance);
        }

        private void SpendStamina(float amount)
        {
            staminaParam = Mathf.Max(0, staminaParam - amount);
            _lastStaminaSpendTime = Time.time;
        }

        // The third value is not used.
        public void SetStun(bool on, float time, float _)
        {
            if (on)
                TPCState = new StunState(this, time);
            else if (_tpcState is StunState)
                OnEndCurrentState();
        }

        public void SetIsStandable(bool value)
        {
            _isStandable = value;
        }

        public bool GetIsStandable()
        {
            return _isStandable;
        }

        /// <summary>
        /// Strikes target within reach (null: the nearest other living character within reach ahead) with the
        /// fist or melee weapon damage times multiplier and strength. The strike lasts
        /// _meleeAttackTime and a new one waits for its end; a player's plain hit on an enemy raises
        /// the combo.
        /// </summary>
        public void MeleeAttack(float multiplier, Transform target, bool super)
        {
            if (melleAttackInProgress)
                return;
            CharLife life = target ? target.GetComponent<CharLife>() : NearestLifeAhead(_meleeReach);
            melleAttackInProgress = true;
            _meleeTimer = _meleeAttackTime;
            M_Animator.SetBool("Attack", true);
            M_Animator.SetBool("SuperAttack", super);
            // A strike reaches only a target within _meleeReach.
            if (!life || Vector3.Distance(life.transform.position, transform.position) > _meleeReach)
                return;

            Vector3 toTarget = life.transform.position - transform.position;
            toTarget.y = 0;
            if (toTarget != Vector3.zero)
                transform.rotation = Quaternion.LookRotation(toTarget);
            float damage = (currentWeapon is MeeleeWeapon ? currentWeapon.damage : _fistDamage) * multiplier * strangthParam;
            life.TakeDamage(damage, gameObject, super ? _superKnockDown : 0f);

            GTAThirdPersonCharacter victim = life.GetComponent<GTAThirdPersonCharacter>();
            if (!super && _fight && victim && victim.characterFraction == CharacterFraction.Enemy)
                FightningController.Instance.IncreaseComboIndex();
        }

        public void StopMeleeAttack()
        {
            melleAttackInProgress = false;
            M_Animator.SetBool("Attack", false);
        }

        // True for a short while after this character lost health.
        public bool IsResivingDamage()
        {
            CharLife life = GetComponent<CharLife>();
            return life && Time.time - life.LastDamageTime < _receivingDamageTime;
        }

        /// <summary>
        /// Takes the next weapon of the inventory, after the last one the first again.
        /// </summary>
        public void TakeGun()
        {
            Inventory inventory = GetComponent<Inventory>();
            if (!inventory)
                return;
            Weapon[] weapons = inventory.Weapons;
            if (weapons.Length == 0)
                return;
            if (currentWeapon)
                currentWeapon.StopAttack();
            currentWeapon = weapons[(System.Array.IndexOf(weapons, currentWeapon) + 1) % weapons.Length];
        }

        /// <summary>
        /// Throws the shield at the current enemy, else at the nearest living character ahead.
        /// </summary>
        public void ThrowShield()
        {
            ShieldController shield = GetComponentInChildren<ShieldController>();
            Transform target = _fight && _fight.CurrentEnemy ? _fight.CurrentEnemy.transform : null;
            if (!target)
            {
                CharLife life = NearestLifeAhead(_shieldRange);
                target = life ? life.transform : null;
            }
            if (shield && target)
                shield.Throw(target, gameObject);
        }

        /// <summary>
        /// car: gets in (runs to it first unless immediately); null: gets out. Returns the
        /// controller.
        /// </summary>
        public CharSitInCarController SitInCar(Transform car, bool immediately)
        {
            CharSitInCarController controller = SitInCarController;
            if (car != null && controller == null)
                gameObject.AddComponent<CharSitInCarController>().SitInCar(car, immediately);
            else if (car == null && controller != null)
                controller.GetOut(immediately);
            return SitInCarController;
        }

        /// <summary>
        /// obj: runs to it and lifts it; null: drops what is held. Returns the controller.
        /// </summary>
        public CharPickingUpObject PickUpObject(Transform obj)
        {
            CharPickingUpObject controller = PickUpObjectController;
            if (obj != null && controller == null)
                gameObject.AddComponent<CharPickingUpObject>().PickUp(obj);
            else if (obj == null && controller != null)
                Destroy(controller);
            return PickUpObjectController;
        }

        private CharLife NearestLifeAhead(float reach)
        {
            CharLife nearest = null;
            foreach (CharLife life in CharLife.charlifes)
            {
                float distance = Vector3.Distance(transform.position, life.transform.position);
                if (life.gameObject != gameObject && life.CurrentHealth > 0 && distance <= reach
                    && transform.InverseTransformPoint(life.transform.position).z > 0)
                {
                    nearest = life;
                    reach = distance;
                }
            }
            return nearest;
        }

        private static HumanBodyBones HandBone(AvatarIKGoal goal)
        {
            switch (goal)
            {
                case AvatarIKGoal.LeftHand:
                    return HumanBodyBones.LeftHand;
                case AvatarIKGoal.LeftFoot:
                    return HumanBodyBones.LeftFoot;
                case AvatarIKGoal.RightFoot:
                    return HumanBodyBones.RightFoot;
                default:
                    return HumanBodyBones.RightHand;
            }
        }

        private static void SetKinematic(CarrybleObject obj, bool value)
        {
            Rigidbody body = obj.GetComponent<Rigidbody>();
            if (body)
                body.isKinematic = value;
        }
    }
}
