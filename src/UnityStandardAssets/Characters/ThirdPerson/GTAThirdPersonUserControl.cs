/*
 * Reads player input and turns it into actions for the GTAThirdPersonCharacter on the same object.
 * Without a TPCState, Update handles presses for car, pick-up, shield, jump or flight, attacks,
 * weapon switch and counter-attack, plus aiming. In that mode FixedUpdate turns the axes into
 * camera-relative movement, vehicle axes, or fight steering through a NavMeshAgent used only to
 * plan paths. With a TPCState, input is wrapped as TPCCommands and passed to that state instead.
 * Targets come from scene-wide searches: TargetableObject for ranged auto-aim and nearby
 * characters for melee, with FightningController holding Enemies, the combo and PlayerPoint.
 */
using UnityEngine;
using UnityEngine.AI;
using UnityStandardAssets.CrossPlatformInput;
using UnityStandardAssets.Characters.ThirdPerson;

namespace UnityStandardAssets.Characters.ThirdPerson
{
    public class GTAThirdPersonUserControl : MonoBehaviour
    {
        private GTAThirdPersonCharacter m_Character; // A reference to the ThirdPersonCharacter on the object
        private Transform m_Cam;                  // A reference to the main camera in the scenes transform
        private Vector3 m_CamForward;             // The current forward direction of the camera
        /// <summary>
        /// Movement vector built in FixedUpdate from the axes and passed to the character's Move.
        /// </summary>
        private Vector3 m_Move;
        /// <summary>
        /// Set by a jump press in Update and cleared on release or low stamina. FixedUpdate hands
        /// it to Move in the free-move and holding branches.
        /// </summary>
        private bool m_Jump;

        private const string _jump = "Jump";
        private const string _fire1 = "Fire1";
        private const string _fire2 = "Fire2";
        private const string _contrAttackBtn = "Fire3";
        private const string _nextWeapon = "NextWeapon";
        private const string _horizontal = "Horizontal";
        private const string _vertical = "Vertical";
        private const string _up = "Up";
        private const string _strafe = "Strafe";
        private const string _mouseX = "Mouse X";
        
        private const string _enterBtn = "Submit";
        /// <summary>
        /// Set by a Fire1 press while nothing is picked up. In FixedUpdate it makes the player walk
        /// to the current enemy and strike once within stopping distance, and only that strike
        /// clears it.
        /// </summary>
        private bool _attackButtonPressed = false;
        /// <summary>
        /// Non-null from the moment a pick-up starts. While it is set, Fire1 goes to the pick-up
        /// handler instead of attacking, and FixedUpdate uses the holding movement.
        /// </summary>
        private CharPickingUpObject _pickUpObjectController;
        private const string _pickUpObjectBtn = "PickUpObject";
        private const string _throwShieldBtn = "ThrowShield";
        private ShieldController _shieldController;

        public Transform PreperingAttackMe => _preperingAttackMe;
        /// <summary>
        /// Attacker picked for a counter-attack by a Fire3 press. FixedUpdate performs the counter
        /// in the fight branch and then sets this back to null.
        /// </summary>
        private Transform _contrAttackTarget;
        private Transform _preperingAttackMe;
        /// <summary>
        /// Takes the first entry of the shared ContrAttackTargets list as the one preparing to
        /// attack the player, or null when the list is empty. Update calls this every frame in the
        /// stateless branch.
        /// </summary>
        private void CheckContrAttack()
        {
            if (ContrAttackTargetManager.ContrAttackTargets.Count > 0)
            {
                _preperingAttackMe = ContrAttackTargetManager.ContrAttackTargets[0];
                return;
            }
            _preperingAttackMe = null;
        }
        
        private TPCCommandSender _commandSender;

        NavMeshAgent _navMeshAgent;
        Animator _animator;
        
        // Use this for initialization

        //Back to Main point
        private float _returnToPointTime = 3f, _returnToPointTimer;
        private void Start()
        {
            _commandSender = new TPCCommandSender();
            _animator = GetComponent<Animator>();

            // get the transform of the main camera
            if (Camera.main != null)
            {
                m_Cam = Camera.main.transform;
            }
            else
            {
                Debug.LogWarning(
                    "Warning: no main camera found. Third person character needs a Camera tagged \"MainCamera\", for camera-relative controls.");
                // we use self-relative controls in this case, which probably isn't what the user wants, but hey, we warned them!
            }

            // get the third person character
            m_Character = GetComponent<GTAThirdPersonCharacter>();
            // If the object has no character component, one is added, so m_Character is set after
            // Start. Only a component added here gets the 1.6 fighting speed multiplier.
            if (!m_Character)
            {
                m_Character = gameObject.AddComponent<GTAThirdPersonCharacter>();
                m_Character.FightingSpeedMultiplier = 1.6f;
            }

            last_pos = Vector3.zero;

            // The agent is always added here, never fetched. With updatePosition and
            // updateRotation off, it only plans paths and never moves the transform, so
            // MoveToPoint and free movement keep placing it on the player.
            _navMeshAgent = gameObject.AddComponent<NavMeshAgent>();
            _navMeshAgent.obstacleAvoidanceType = ObstacleAvoidanceType.LowQualityObstacleAvoidance;
            _navMeshAgent.updatePosition = false;
            _navMeshAgent.updateRotation = false;
            _navMeshAgent.speed = 1f;
            // This stopping distance of 1 doubles as melee reach. Fire1 strikes at once, and the
            // auto-approach stops and strikes, when the enemy is at or within it.
            _navMeshAgent.stoppingDistance = 1f;
        }

        private void OnEnable()
        {
            last_pos = Vector3.zero;
        }

        private void OnDisable()
        {
            
        }

        /// <summary>
        /// With a SitInCarController present, a press only leaves the car, and only in the sitting
        /// state; any other state ignores it. Without one, it takes the car found within 3.5 units
        /// and boards it only if the car's rigidbody moves slower than 1 and its root has a
        /// CarSeatsSystem.
        /// </summary>
        private void OnPressCarEnterBtn()
        {
            if (m_Character.SitInCarController != null)
            {
                if (m_Character.SitInCarController.CurState == CharSitInCarController.CharState.sitting)
                {
                    m_Character.SitInCar(null, false);
                }
                return;
            }
            Transform car = RCC_CarControllerV3.CompareDistanceToCar(transform.position, 3.5f);
            if (car)
            {
                if (car.GetComponentInParent<Rigidbody>().velocity.magnitude < 1.0f)
                {
                    if (car.transform.root.GetComponentInChildren<CarSeatsSystem>())
                    {
                        m_Character.SitInCar(car.transform.root, false);
                    }
                }
            }
        }

        private void OnPressThrowShieldBtn()
        {
            m_Character.ThrowShield();
        }
        /// <summary>
        /// Works like the car button. While a pick-up controller exists, a press calls
        /// PickUpObject(null) in the holding state and is ignored otherwise. Without one, it picks
        /// the object found within 3.5 units if that object's rigidbody moves slower than 1, and
        /// keeps the returned controller.
        /// </summary>
        private void OnPressPickUpObjectBtn()
        {
            if (_pickUpObjectController != null)
            {
                if (_pickUpObjectController.PickingUpState == CharPickingUpObject.PickingState.holding)
                {
                    m_Character.PickUpObject(null);
                }
                return;
            }
            Transform pickableObj = PickableObject.CompareDistanceToPickableObjects(transform.position, 3.5f);
            if (pickableObj)
            {
                if (pickableObj.GetComponentInParent<Rigidbody>().velocity.magnitude < 1.0f)
                {
                    _pickUpObjectController = m_Character.PickUpObject(pickableObj);
                }
            }
        }
        private void Update()
        {

            if (Input.GetKeyDown(KeyCode.M))
            {
                AchievementsManager.AddGold(5000);
            }
            
            // While FightningController lists any enemy, each frame takes the player out of a car,
            // moving PlayerPoint to where the player stands. It also calls PickUpObject(null) if
            // something is picked up.
            if(FightningController.Instance.Enemies.Count > 0)
            {
                if(m_Character.SitInCarController != null)
                {
                    m_Character.SitInCar(null, false);
                    FightningController.Instance.PlayerPoint.position = transform.position;
                }
                if(m_Character.PickUpObjectController != null)
                {
                    m_Character.PickUpObject(null);
                }
            }

            if (m_Character.TPCState == null)
            {
                //Target
                UpdateAimTargetPos();
                //lastPos
                lastPosTimer += Time.deltaTime;
                if (lastPosTimer > interval)
                {
                    lastPosTimer = 0;
                    last_pos = transform.position;
                }

                if (CrossPlatformInputManager.GetButtonDown(_enterBtn))
                {
                    OnPressCarEnterBtn();
                }
                if(CrossPlatformInputManager.GetButtonDown(_pickUpObjectBtn))
                {
                    OnPressPickUpObjectBtn();
                }
                if(CrossPlatformInputManager.GetButtonDown(_throwShieldBtn))
                {
                    OnPressThrowShieldBtn();
                }


                // Jump presses are ignored while ragdolled. The RagdollHelper is looked up on
                // every press, so the object is expected to carry one.
                if (CrossPlatformInputManager.GetButtonDown(_jump) && !GetComponent<RagdollHelper>().ragdolled)
                {
                    // Jumping while able to fly switches into FlyState and aligns the body with
                    // the flat camera forward (without a camera, its own), so flight starts facing
                    // the view.
                    if (m_Character.canFly)
                    {
                        var state = new FlyState(m_Character);
                        m_Character.TPCState = state;
                        m_CamForward = m_Cam != null ? Vector3.Scale(m_Cam.forward, new Vector3(1, 0, 1)).normalized : transform.forward;
                        transform.forward = m_CamForward;
                        m_Character.PrevRotationY = transform.rotation;
                    }
                    else
                        m_Jump = true;
                }
                // Stamina below 0.05 clears a pending jump even while the button stays down, and
                // release clears it too. So m_Jump holds only from a press until release or until
                // stamina runs low.
                if(m_Character.staminaParam < 0.05)
                {
                    m_Jump = false;
                }
                if (CrossPlatformInputManager.GetButtonUp(_jump))
                {
                    m_Jump = false;
                }
                if (Input.GetKeyDown(KeyCode.E))
                {
                    m_Character.SetIsStandable(!m_Character.GetIsStandable());
                }
                CheckContrAttack();
                // The counter target is latched only on a Fire3 press while an attacker exists;
                // the counter itself runs in FixedUpdate.
                if (_preperingAttackMe != null)
                {
                    if (CrossPlatformInputManager.GetButtonDown(_contrAttackBtn))
                    {
                        _contrAttackTarget = _preperingAttackMe;
                    }
                }
                // While something is picked up, Fire1 acts as the pick-up button. Otherwise it
                // arms the auto-approach, restarts the return-to-point wait and searches for a
                // melee target. It strikes immediately only in fighting mode with that target
                // within the stopping distance of 1.
                if (CrossPlatformInputManager.GetButtonDown(_fire1))
                {
                    if (_pickUpObjectController == null)
                    {
                        _attackButtonPressed = true;
                        _returnToPointTimer = 0f;
                        SearchTargetFightingMode();
                        if (_fightingMode && Vector3.Distance(transform.position, _targetFightingMode.position) <= _navMeshAgent.stoppingDistance)
                        {
                            // A ranged weapon starts its attack with strangthParam. Otherwise a
                            // melee strike goes to the controller's current enemy when there is
                            // one, or to no target.
                            if (m_Character.currentWeapon && m_Character.currentWeapon is RangedWeapon)
                            {
                                m_Character.currentWeapon.StartAttack(m_Character.strangthParam);
                            }
                            else if(FightningController.Instance.CurrentEnemy)
                            {
                                m_Character.MeleeAttack(1f, FightningController.Instance.CurrentEnemy.transform, false);
                            }
                            else
                            {
                                m_Character.MeleeAttack(1f, null, false);
                            }
                        }
                    }
                    else
                    {
                        OnPressPickUpObjectBtn();
                    }
                }
                if (CrossPlatformInputManager.GetButtonDown(_fire2))
                {
                    // Fire2 acts only once the combo index has reached its maximum. It then resets
                    // the combo and makes a melee strike with 1.5 as the first argument and the
                    // last argument true.
                    if(FightningController.Instance.ComboIndex >= FightningController.Instance.MaxComboIndex)
                    {
                        FightningController.Instance.ResetComboIndex();
                        m_Character.MeleeAttack(1.5f, null, true);
                    }
                }
                if (CrossPlatformInputManager.GetButtonUp(_fire1))
                {
                    if (m_Character.currentWeapon)
                    {
                        m_Character.currentWeapon.StopAttack();
                    }
                }
                if (CrossPlatformInputManager.GetButtonDown(_nextWeapon))
                {
                    NextWeapon();
                }

            }
            else
            {
                if (CrossPlatformInputManager.GetButtonDown(_jump))
                {
                    TPCCommand command = _commandSender.CreateCommand(TPCCommandType.jump, 1f);
                    m_Character.TPCState.ExecuteCommand(command);
                }
            }
        }
        private void FixedUpdate()
        {
            if (m_Character.TPCState == null)
            {
                // read inputs
                float h = CrossPlatformInputManager.GetAxis(_horizontal);
                float v = CrossPlatformInputManager.GetAxis(_vertical);
                bool crouch = false;
                //Controls for transport
                if(m_Character.SitInCarController != null)
                {
                    // Any vertical input while still running to the car destroys the
                    // SitInCarController, ending the approach.
                    if(v != 0)
                    {
                        if(m_Character.SitInCarController.CurState == CharSitInCarController.CharState.runToCar)
                        {
                            Destroy(m_Character.SitInCarController);
                        }
                    }
                    // In a car, the axes drive the vehicle: h steers, positive v throttles with no
                    // brake, and zero or negative v brakes by -v. For example, v = -0.5 gives
                    // VerticalAxis 0 and BrakeAxis 0.5. Walking is skipped entirely.
                    if (m_Character.SitInCarController && m_Character.SitInCarController.Vehicle)
                    {
                        m_Character.SitInCarController.Vehicle.HorizontalAxis = h;
                        if(v > 0)
                        {
                            m_Character.SitInCarController.Vehicle.VerticalAxis = v;
                            m_Character.SitInCarController.Vehicle.BrakeAxis = 0;
                        }
                        else
                        {
                            m_Character.SitInCarController.Vehicle.VerticalAxis = 0;
                            m_Character.SitInCarController.Vehicle.BrakeAxis = -v;
                        }
                        
                    }
                    return;
                }
                
                // During a pick-up the character moves only in the holding state: camera-relative
                // when there is a camera and it is neither climbing nor flying. In other pick-up
                // states it gets no Move call this step. Vertical input while running to an object
                // not yet picked up destroys the controller.
                if(_pickUpObjectController != null)
                {
                    
                    // calculate move direction to pass to third person character
                    if (v != 0)
                    {
                        if (_pickUpObjectController.PickingUpState == CharPickingUpObject.PickingState.runToObj
                            && _pickUpObjectController.PickedObject == null)
                        {
                            Destroy(_pickUpObjectController);
                        }
                    }
                    if (_pickUpObjectController.PickingUpState == CharPickingUpObject.PickingState.holding)
                    {
                        m_Move = v * transform.forward + h * transform.right;

                        if (m_Cam != null && !m_Character.IsClimbing && !m_Character.IsFlying)
                        {
                            m_CamForward = Vector3.Scale(m_Cam.forward, new Vector3(1, 0, 1)).normalized;
                            m_Move = v * m_CamForward + h * m_Cam.right;
                        }
                        m_Character.Move(m_Move, crouch, m_Jump);
                    }
                    return;
                }
                
                // Pulling back (negative v) drops the melee target and leaves fighting mode.
                if (v < 0)
                {
                    _targetFightingMode = null;
                    _fightingMode = false;
                }
                //Control for character movement
                h = Mathf.Clamp(h, -1, 1);
                m_Move = v * transform.forward + h * transform.right;

                if (m_Cam != null && !m_Character.IsClimbing && !m_Character.IsFlying)
                {
                    m_CamForward = Vector3.Scale(m_Cam.forward, new Vector3(1, 0, 1)).normalized;
                    // Camera-relative strafing is halved. For example, h = 1, v = 0 gives half the
                    // camera's right vector, while v = 1 gives the full flat forward.
                    m_Move = v * m_CamForward + h * m_Cam.right/2;
                }
                GTAThirdPersonCharacter target = FightningController.Instance.GetNearEnemy();
                // Fight steering replaces free movement only while there is a current enemy and
                // the enemy from GetNearEnemy is within 10 units; otherwise the player moves
                // freely.
                if (FightningController.Instance.CurrentEnemy && target && Vector3.Distance(transform.position, target.transform.position) <= 10f)
                {
                    // A latched counter-attack takes priority. The player stops, and the target's
                    // melee attack, its Attack flag and its attack animation are interrupted. The
                    // player's FightingAttack then restarts from the first frame with a strike at
                    // the target, followed by SetStun(true, 3, 0.5) when Strength is zero or more.
                    if (_contrAttackTarget)
                    {
                        
                        m_Character.Move(Vector3.zero, false, false);
                        _contrAttackTarget.GetComponent<GTAThirdPersonCharacter>().StopMeleeAttack();
                        _contrAttackTarget.GetComponent<GTAThirdPersonCharacter>().melleAttackInProgress = false;
                        _contrAttackTarget.GetComponent<Animator>().SetBool("Attack", false);
                        _contrAttackTarget.GetComponent<Animator>().SetTrigger("InterruptAttack");
                        m_Character.StopMeleeAttack();

                        m_Character.M_Animator.Play("FightingAttack", 0, 0);
                        m_Character.MeleeAttack(1.0f, _contrAttackTarget, false);
                        if (CharacterParameters.Strength >= 0)
                        {
                            _contrAttackTarget.GetComponent<GTAThirdPersonCharacter>().SetStun(true, 3f, 0.5f);
                        }
                        _contrAttackTarget = null;
                        return;
                    }
                    if (_attackButtonPressed)
                    {
                        if (Vector3.Distance(transform.position, FightningController.Instance.CurrentEnemy.transform.position)
                            <= _navMeshAgent.stoppingDistance)
                        {
                            m_Character.Move(Vector3.zero, false, false);
                            m_Character.MeleeAttack(1f, FightningController.Instance.CurrentEnemy.transform, false);
                            _attackButtonPressed = false;
                        }
                        else
                        {
                            MoveToPoint(FightningController.Instance.CurrentEnemy.transform.position, 1f);
                        }
                        if (!m_Character.GetIsStandable())
                        {
                            m_Character.SetIsStandable(true);
                        }
                    }
                    else
                    {
                        // With no pending strike, the player holds still until _returnToPointTimer
                        // reaches _returnToPointTime (3 s), a timer restarted by each Fire1 press.
                        // Then it walks back to PlayerPoint and, once within 1 unit of it, faces
                        // the current enemy. At a fixed step of 0.02 s the wait spans 150 steps.
                        if (_returnToPointTimer < _returnToPointTime)
                        {
                            _returnToPointTimer += Time.fixedDeltaTime;

                            if(m_Character.velocity.magnitude > 0)
                            {
                                m_Character.Move(Vector3.zero, false, false);
                            }
                        }
                        else if (Vector3.Distance(transform.position, FightningController.Instance.PlayerPoint.position)
                            <= _navMeshAgent.stoppingDistance)
                        {
                            m_Character.Rotate(TurnToTarget(FightningController.Instance.CurrentEnemy.transform));
                            if (m_Character.velocity.magnitude > 0)
                            {
                                m_Character.Move(Vector3.zero, false, false);
                            }
                        }
                        else
                        {
                            m_Character.Rotate(TurnToTarget(FightningController.Instance.PlayerPoint));
                            MoveToPoint(FightningController.Instance.PlayerPoint.position, 1f);
                        }
                        if (!m_Character.GetIsStandable())
                        {
                            m_Character.SetIsStandable(true);
                        }
                    }
                }
                else
                {
                    m_Character.Move(m_Move, crouch, m_Jump);
                    _navMeshAgent.Warp(transform.position);
                }
            }
            else
            {
                // read inputs
                float h = CrossPlatformInputManager.GetAxis(_horizontal);
                float v = CrossPlatformInputManager.GetAxis(_vertical);
                // Vertical, Horizontal and Up become forward, turn and up commands, each sent to
                // the state every fixed step, zero values included.
                float u = CrossPlatformInputManager.GetAxis(_up);
                float strafe = CrossPlatformInputManager.GetAxis(_strafe);

                TPCCommand forwardCommand = _commandSender.CreateCommand(TPCCommandType.forward, v);
                TPCCommand turnCommand = _commandSender.CreateCommand(TPCCommandType.turn, h);
                TPCCommand upCommand = _commandSender.CreateCommand(TPCCommandType.up, u);
                m_Character.TPCState.ExecuteCommand(forwardCommand);
                m_Character.TPCState.ExecuteCommand(turnCommand);
                m_Character.TPCState.ExecuteCommand(upCommand);
            }
        }

        // Aiming system
        Vector3 last_pos;
        float interval = 1;
        float lastPosTimer = 0;
        public void NextWeapon()
        {
            m_Character.TakeGun();
        }
        private int groundMask;

        /// <summary>
        /// Aims only while a ranged weapon is held and the character is active; otherwise it clears
        /// the auto target. An auto target wins. Failing that, a camera ray starting 3 units ahead
        /// and up to 100 long sets AimTargetPos to its hit, or to a point 1000 units along the view
        /// when nothing is hit.
        /// </summary>
        private void UpdateAimTargetPos()
        {
            if (!m_Character.currentWeapon || !(m_Character.currentWeapon is RangedWeapon) || !m_Character.isActiveAndEnabled)
            {
                _aimAutoTarget = null;
                return;
            }

            if (AimAutoSearchTarget())
            {
                return;
            }
            

            if (groundMask == -1)
            {
                groundMask = LayerMask.GetMask("Default", "Vehicles", "Water");
            }
            RaycastHit hit;
            // Without a main camera the player's own view is used.
            var sceneCamera = Camera.main != null ? Camera.main.transform : transform;
            if (Physics.Raycast(sceneCamera.position + sceneCamera.forward * 3, sceneCamera.forward, out hit, 100))
            {
                m_Character.AimTargetPos = hit.point;
            }
            else
            {
                m_Character.AimTargetPos = sceneCamera.position + sceneCamera.forward * 1000;
            }
        }

        //FightingMode and ContrAttack
        private TargetableObject _aimAutoTarget;
        /// <summary>
        /// Earliest time of the next scene-wide TargetableObject scan; scans run at most once per
        /// _aimAutoSearchInterval of 1 s.
        /// </summary>
        private float _aimAutoNextSearchTime = 0f;
        private const float _aimAutoSearchInterval = 1f;

        /// <summary>
        /// A direction counts as ahead when its normalized local z exceeds 0.8, which is within
        /// about 37 degrees of the player's forward.
        /// </summary>
        private const float _aimAutoNormalZLimit = 0.8f;

        /// <summary>
        /// The auto-aim target's transform, or null; OutlineTargetingObject reads it to choose what
        /// to outline.
        /// </summary>
        public Transform BattleTarget
        {
            get
            {
                if(_aimAutoTarget != null)
                {
                    return _aimAutoTarget.transform;
                }
                return null;
            }
        }

        /// <summary>
        /// At most once a second, scans every TargetableObject and switches to the nearest one that
        /// AimAutoCheckWalls clears, keeping the current target when it is nearer. On every call
        /// the current target is dropped if it no longer clears the check. Returns true, having
        /// aimed at the target's position, only when a target remains.
        /// </summary>
        private bool AimAutoSearchTarget()
        {
            if (Time.time > _aimAutoNextSearchTime)
            {
                var allTargets = FindObjectsOfType<TargetableObject>(); // лучше обойтись без FindObjectOfType *haunted skeleton voice* но у них нету общего родителя
                foreach (var obj in allTargets)
                {
                    if (!AimAutoCheckWalls(obj.transform))
                    {
                        if (_aimAutoTarget == null)
                        {
                            _aimAutoTarget = obj;
                            continue;
                        }
                        if (Vector3.Distance(transform.position, _aimAutoTarget.transform.position) >
                            Vector3.Distance(transform.position, obj.transform.position))
                        {
                            _aimAutoTarget = obj;
                        }
                    }
                    
                }
                _aimAutoNextSearchTime = Time.time + _aimAutoSearchInterval;
            }

            if (_aimAutoTarget != null && AimAutoCheckWalls(_aimAutoTarget.transform))
            {
                _aimAutoTarget = null;
            }
            if (_aimAutoTarget != null)
            {
                m_Character.AimTargetPos = _aimAutoTarget.transform.position;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns true when the target cannot be aimed at: its local z is not between 2 and 150,
        /// its direction is outside the 0.8 cone, or a ray toward it hits any collider. False means
        /// a clear line. For example, a target 10 units straight ahead is probed from 2 units out
        /// over 7 units, ending 1 unit short of it.
        /// </summary>
        private bool AimAutoCheckWalls(Transform targetPosition) // should check for LOS
        {
            var positionDiff = transform.InverseTransformPoint(targetPosition.position);
            if (positionDiff.z > 2f && positionDiff.z < 150f)
            {
                var normDiff = positionDiff.normalized;
                if (normDiff.z > _aimAutoNormalZLimit)
                {
                    // The ray starts 2 units out and stops 3 units short of the full distance, to
                    // skip both the player's and the target's colliders; it runs in world space.
                    var worldDiff = transform.TransformDirection(normDiff);
                    if (Physics.Raycast(transform.position + worldDiff * 2f, worldDiff, positionDiff.magnitude - 3f))
                    {
                        return true;
                    }
                    return false;
                }
            }
            return true;
        }

        private bool _fightingMode;

        public bool FightingMode => _fightingMode;

        private Transform _targetFightingMode;
        private GTAThirdPersonCharacter _targetFightingModeTPC;
        public Transform TargetFightingMode => _targetFightingMode;
        /// <summary>
        /// Searches when no weapon is held, or when a melee weapon is held and the character is
        /// active; otherwise it leaves target and mode as they were. It scans every
        /// GTAThirdPersonCharacter within 4 units with positive local z, so the player's own
        /// character at z 0 never counts. It keeps the nearest and calls AddEnemy for each one that
        /// becomes the running nearest, possibly several per search.
        /// </summary>
        private void SearchTargetFightingMode()
        {
            if (m_Character.currentWeapon != null)
            {
                if (!(m_Character.currentWeapon is MeeleeWeapon && m_Character.isActiveAndEnabled))
                {
                    return;
                }
            }
            
            var findAllTargetable = FindObjectsOfType<GTAThirdPersonCharacter>();
            _targetFightingMode = null;
            for (int i = 0; i < findAllTargetable.Length; i++)
            {
                if (Vector3.Distance(transform.position, findAllTargetable[i].transform.position) < 4.0f)
                {
                    if (transform.InverseTransformPoint(findAllTargetable[i].transform.position).z > 0f)
                    {
                        if (_targetFightingMode == null)
                        {
                            _targetFightingMode = findAllTargetable[i].transform;
                            _targetFightingModeTPC = findAllTargetable[i];
                            FightningController.Instance.AddEnemy(findAllTargetable[i]);
                            continue;
                        }
                        if(Vector3.Distance(transform.position, findAllTargetable[i].transform.position) 
                            < Vector3.Distance(transform.position, _targetFightingMode.position))
                        {
                            _targetFightingMode = findAllTargetable[i].transform;
                            _targetFightingModeTPC = findAllTargetable[i];
                            FightningController.Instance.AddEnemy(findAllTargetable[i]);
                        }
                    }
                }
            }
            if (_targetFightingMode != null)
            {
                _fightingMode = true;
            }
            else
            {
                _fightingMode = false;
            }
        }


        //Navigation
        private float TurnToTarget(Transform target)
        {
            // Gives a turn value in [-1, 1]. For a target ahead, it returns the sideways part of
            // the normalized local direction. For a target level or behind, it returns a full turn
            // toward the target's side, with -1 when it lies exactly behind.
            Vector3 vectorToTarget = (transform.InverseTransformPoint(target.position).normalized);
            if(vectorToTarget.z > 0)
            {
                return vectorToTarget.x;
            }
            if(vectorToTarget.x > 0)
            {
                return 1f;
            }
            return -1f;
        }

        /// <summary>
        /// Returns the player's position plus the agent's desired velocity along the path, or the
        /// target itself when the agent is off the NavMesh or SetDestination fails. MoveToPoint
        /// uses only the direction from the player to this point.
        /// </summary>
        private Vector3 CalculatePath(Vector3 targetPoint)
        {
            
            if(_navMeshAgent.isOnNavMesh && _navMeshAgent.SetDestination(targetPoint))
            {
                return (transform.position + _navMeshAgent.desiredVelocity);
            }
            
            return targetPoint;
        }

        private void MoveToPoint(Vector3 point, float speed)
        {
            if (m_Character && m_Character.SitInCarController)
            {
                return;
            }
            // Vector3.zero is read as a stop request, so a target exactly at the world origin also
            // halts the character.
            if(point == Vector3.zero && m_Character)
            {
                m_Character.Move(Vector3.zero, false, false);
                return;
            }
            // The agent never moves itself, so it is placed on the player before each plan.
            _navMeshAgent.nextPosition = transform.position;
            point = CalculatePath(point);
            Vector3 d = point - transform.position;
            if (m_Character)
            {
                if(!m_Character.GetIsStandable())
                {
                    m_Character.SetIsStandable(true);
                }
                //Car
                if (m_Character.SitInCarController)
                {
                    return;
                }

                m_Character.Move(d.normalized * speed, false, false);
            }
            
        }
    }
}
