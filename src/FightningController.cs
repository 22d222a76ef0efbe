/*
 * Runs the player's melee fight state: a combo counter, the nearby enemies, the current target,
 * the music and where enemies stand. NPCEventMaster damage and death events feed AddEnemy and
 * RemoveEnemy. AddEnemy only fills _enemiesBuffer; CheckEnemiesList, run from FixedUpdate at most
 * once a second, moves buffered enemies within _farDistance into _enemies and drops those that
 * leave or are destroyed. GetEnemyPoint places each listed enemy on a circle around _playerPoint,
 * which AddEnemy anchors when the list is empty. Awake sets the event subscriptions and the static
 * instance, while _playerPoint and _currentSuperAttack exist only after Start.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;


public class FightningController : MonoBehaviour
{
	private Transform _transform;
	private GTAThirdPersonCharacter _tpc;
	private CharLife _charLife;

	//combo params
	private int _comboIndex;
	/// <summary>
	/// Cap for the combo index; Update and IncreaseComboIndex raise it to 2 once stamina is high
	/// enough, and nothing here lowers it.
	/// </summary>
	[SerializeField]
	private int _maxComboIndex;
	/// <summary>
	/// Seconds since the last combo step; IncreaseComboIndex zeroes it and Update counts it up to
	/// _resetComboTime.
	/// </summary>
	private float _resetComboTimer;
	private float _resetComboTime = 5;
	/// <summary>
	/// Raised by IncreaseComboIndex and ResetComboIndex, not when Update zeroes the combo for an
	/// empty enemy list.
	/// </summary>
	public Action<int> OnChangeComboIndex;

	/// <summary>
	/// Every enemy that passed AddEnemy's checks, kept while out of range so CheckEnemiesList can
	/// return it to _enemies when it comes back within _farDistance.
	/// </summary>
	private List<GTAThirdPersonCharacter> _enemiesBuffer = new List<GTAThirdPersonCharacter>();
	private List<GTAThirdPersonCharacter> _enemies = new List<GTAThirdPersonCharacter>();

	[SerializeField]
	private float _farDistance;
	/// <summary>
	/// Range for FindPossibleTarget and the circle radius for non-current enemies in GetEnemyPoint.
	/// </summary>
	[SerializeField]
	private float _nearDistance;
	/// <summary>
	/// How many of the nearest enemies IsActiveEnemy counts as active, besides the current one.
	/// </summary>
	[SerializeField]
	private float _maxActiveEnemies;

	private bool _possibleTarget;

	private GTAThirdPersonCharacter _currentEnemy;

	public int ComboIndex { get { return _comboIndex; } }
	public int MaxComboIndex { get { return _maxComboIndex; } }

	public float NearDistance { get { return _nearDistance; } }
	public float MaxActiveEnemies { get { return _maxActiveEnemies; } }

	public bool PossibleTarget { get { return _possibleTarget; } }

	public List<GTAThirdPersonCharacter> Enemies { get { return _enemies; } }

	public GTAThirdPersonCharacter CurrentEnemy { get { return _currentEnemy; } }

	private static FightningController _instance;
	/// <summary>
	/// Found lazily when unset, but Awake assigns it directly, so the last FightningController to
	/// wake is returned.
	/// </summary>
	public static FightningController Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = FindObjectOfType<FightningController>();
			}
			return _instance;
		}
	}

	public event Action<GameObject> OnChangeCurrentEnemy;
	public event Action OnSuperAttackReady;

	/// <summary>
	/// Created in Start without a parent, so it does not follow the player; AddEnemy moves it when
	/// a fight begins.
	/// </summary>
	private Transform _playerPoint;

	public Transform PlayerPoint { get { return _playerPoint; } }

	private SuperAttack _currentSuperAttack;

	public SuperAttack CurrentSuperAttack { get { return _currentSuperAttack; } }

	#region UnityMethods
	private void Awake()
	{
		InitialiazeComponents();
		SubscribeOnEvents();
		_instance = this;
	}

	private void Start()
	{
		_playerPoint = new GameObject("PlayerPoint").transform;
		_currentSuperAttack = GetComponent<SuperAttack>();
		// A super attack that becomes ready raises OnSuperAttackReady only if the combo is already
		// full; IncreaseComboIndex covers the other order.
		_currentSuperAttack.OnReady += CurrentSuperAttackOnOnReady;
	}

	private void CurrentSuperAttackOnOnReady()
	{
		if (_comboIndex >= _maxComboIndex)
		{
			if (OnSuperAttackReady != null)
			{
				OnSuperAttackReady();
			}
		}
	}

	private float _recoveryStaminaTimer;
	[SerializeField]
	private float _recoveryStaminaTime = 4f;

	private void Update()
	{
		if (_tpc.staminaParam <= 0.025f)
		{
			
		}
		else
		{
			_recoveryStaminaTimer = 0;
		}

		// With the default 5, a combo drops 5 s after its last step; the timer then stays past the
		// limit until IncreaseComboIndex zeroes it.
		if (_resetComboTimer < _resetComboTime)
		{
			_resetComboTimer += Time.deltaTime;
		}
		else if (_comboIndex != 0)
		{
			ResetComboIndex();
		}

		// With no enemies left, the combo and hit count are cleared directly, without raising
		// OnChangeComboIndex.
		if (_enemies.Count == 0)
		{
			_comboIndex = 0;
			hitsReceivedCount = 0;
		}

		if (CharacterParameters.Stamina >= 4)
		{
			_maxComboIndex = 2;
		}
	}

	[SerializeField] 
	private LayerMask _checkCollidersMask;
	
	/// <summary>
	/// Point on a horizontal circle at a degrees, measured from +z toward +x at center's height. It
	/// always steps 20 degrees at least five times, then keeps stepping until the spot is free or
	/// iteration reaches 18, which returns the point as is. For a = 30 the first returnable point
	/// is at 130 degrees and the last at 390, the start again.
	/// </summary>
	Vector3 RandomCircle(Vector3 center, float radius, float a, int iteration = 0)
	{
		float ang = a;
		Vector3 pos;
		pos.x = center.x + radius * Mathf.Sin(ang * Mathf.Deg2Rad);
		pos.y = center.y;
		pos.z = center.z + radius * Mathf.Cos(ang * Mathf.Deg2Rad);

		if ((!CheckSpaceIsFreeFromColliders(pos) || iteration < 5) && iteration < 18)
		{
			return RandomCircle(center, radius, a + 20f, iteration + 1);
		}
		return pos;
	}

	private void FixedUpdate()
	{
        // Also orders nearby AI enemies to attack the player, every physics step.
        _possibleTarget = FindPossibleTarget();
        CheckEnemiesList();

		if (_enemies.Count == 0)
		{
			if (MMusic.Instance.CurrentClip != MusicType.LevelBackground)
			{
				MMusic.Instance.CrossFade(MusicType.LevelBackground);
			}
			return;
		}
		
		if (MMusic.Instance.CurrentClip != MusicType.Fighting)
		{
			MMusic.Instance.CrossFade(MusicType.Fighting);
		}

		// Picks the nearest enemy once the target was cleared, for example after it died or left
		// range.
		if (_currentEnemy == null)
        {
            SetCurrentEnemy(GetNearEnemy());
        }
    }

	private void OnDestroy()
	{
		UnsubscribeFromEvents();
	}

	private void InitialiazeComponents()
	{
		_transform = transform;
		_tpc = GetComponent<GTAThirdPersonCharacter>();
		_charLife = GetComponent<CharLife>();
	}

	private void SubscribeOnEvents()
	{
        NPCEventMaster.Instance.OnNPCDied += OnNPCDied;
        NPCEventMaster.Instance.OnNPCDamaged += OnNPCDamaged;
    }

	private void UnsubscribeFromEvents()
	{
		if (NPCEventMaster.Instance != null)
		{
			NPCEventMaster.Instance.OnNPCDied -= OnNPCDied;
			NPCEventMaster.Instance.OnNPCDamaged -= OnNPCDamaged;
		}
	}
	#endregion

	#region NPCEvents

	/// <summary>
	/// Hits the player took during the current combo; cleared by ResetComboIndex on a non-zero
	/// combo and by Update when no enemies remain.
	/// </summary>
	private int hitsReceivedCount;

	/// <summary>
	/// Handles every NPC damage event. When the player is hit below the combo cap, the combo resets
	/// on any hit at stamina below 2, otherwise from the second hit on. Then a character the player
	/// hit is added as an enemy, and a character that hit the player is added and targeted if none
	/// is current.
	/// </summary>
	private void OnNPCDamaged(CharLife charLife, GameObject source, float damage)
	{
		if (charLife == GetComponent<CharLife>() && _comboIndex < _maxComboIndex)
		{
			hitsReceivedCount++;
			if (CharacterParameters.Stamina < 2)
			{
				ResetComboIndex();
			}
			else if (hitsReceivedCount > 1)
			{
				ResetComboIndex();
			}
		}

		// Searched on source and its parents; with no character found the enemy lists are left
		// alone.
		GTAThirdPersonCharacter tpc = source.GetComponentInParent<GTAThirdPersonCharacter>();

		if (!tpc)
		{
			return;
		}

		if (tpc == _tpc)
		{
			GTAThirdPersonCharacter enemy = charLife.GetComponent<GTAThirdPersonCharacter>();
			if (!enemy)
			{
				return;
			}
			AddEnemy(enemy);
		}
		else if (charLife == _charLife)
		{
			AddEnemy(tpc);
			if (CurrentEnemy == null)
			{
				SetCurrentEnemy(source.GetComponent<GTAThirdPersonCharacter>());
			}
		}
	}

	/// <summary>
	/// With cap 2: the first call goes 0 to 1, the second 1 to 2 and raises OnSuperAttackReady if
	/// the super attack can activate, and a third returns unchanged.
	/// </summary>
	public void IncreaseComboIndex()
	{
		if (CharacterParameters.Stamina >= 3)
		{
			_maxComboIndex = 2;
		}

		if (_comboIndex >= _maxComboIndex)
		{
			return;
		}

		_comboIndex++;
		_resetComboTimer = 0;

		if (OnChangeComboIndex != null)
		{
			OnChangeComboIndex(_comboIndex);
		}

		if (_comboIndex == _maxComboIndex && _currentSuperAttack.CanActivate)
		{
			if (OnSuperAttackReady != null)
			{
				OnSuperAttackReady();
			}
		}
	}

	/// <summary>
	/// Only a non-zero combo is reset and reported; _resetComboTimer is left as is.
	/// </summary>
	public void ResetComboIndex()
	{
		if (ComboIndex != 0)
		{
			hitsReceivedCount = 0;
			_comboIndex = 0;

			if (OnChangeComboIndex != null)
			{
				OnChangeComboIndex(_comboIndex);
			}
		}
	}

	private void OnNPCDied(CharLife charLife)
	{
		GTAThirdPersonCharacter tpc = charLife.GetComponent<GTAThirdPersonCharacter>();

		if (!tpc)
		{
			return;
		}

		// Only an enemy listed in _enemies is removed, and from both lists, so CheckEnemiesList
		// cannot bring it back.
		GTAThirdPersonCharacter listedEnemy = _enemies.Find(x => x.GetInstanceID() == tpc.GetInstanceID());

		if (!listedEnemy)
		{
			return;
		}

		RemoveEnemy(listedEnemy);

		if (_currentEnemy == tpc)
		{
			SetCurrentEnemy(null);
		}
	}
	#endregion

    #region EnemyInteraction
    public GTAThirdPersonCharacter GetNearEnemy()
    {
        switch (_enemies.Count)
        {
            case 0:
                return null;
            case 1:
                return _enemies[0];
            default:
                // Within a second of the last sort this is _enemies in its current order, so the
                // head may not be the nearest.
                List<GTAThirdPersonCharacter> enemies = SortEnemiesByDistance(_enemies);
                if (enemies[0] != null)
                {

                    return enemies[0];
                }
                break;
        }

        return null;
    }

	private float _nextCheckTime;

	/// <summary>
	/// With _farDistance 20, an enemy at 25 leaves _enemies but stays buffered, and returns at the
	/// first check after it comes within 20.
	/// </summary>
	void CheckEnemiesList()
	{
		if (_nextCheckTime > Time.time)
		{
			return;
		}
		
		_nextCheckTime = Time.time + 1f;
		
		for (int i = 0; i < _enemies.Count; i++)
		{
			// The null comparison also catches destroyed Unity objects; stepping the index back
			// keeps the shifted entry from being skipped.
			if (_enemies[i] == null)
			{
				_enemies.RemoveAt(i);
				i--;
				continue;
			}

			if (Vector3.Distance(transform.position, _enemies[i].transform.position) > _farDistance)
			{
				if (_currentEnemy != null)
				{
					if (_currentEnemy.GetInstanceID() == _enemies[i].GetInstanceID())
					{
						SetCurrentEnemy(null);						
					}
				}
				
				_enemies.RemoveAt(i);
				i--;
			}
		}

		for (int i = 0; i < _enemiesBuffer.Count; i++)
		{
			if (_enemiesBuffer[i] == null)
			{
				_enemiesBuffer.RemoveAt(i);
				i--;
			}
		}

		foreach (GTAThirdPersonCharacter enemie in _enemiesBuffer)
		{
			if (Vector3.Distance(transform.position, enemie.transform.position) >= _farDistance)
            {
				continue;
            }

            if (!_enemies.Find(x => x.GetInstanceID() == enemie.GetInstanceID()))
            {
				_enemies.Add(enemie);
            }
        }
	}

    /// <summary>
    /// Shared by GetNearEnemy and IsActiveEnemy, so only the first caller in a second gets a sorted
    /// copy.
    /// </summary>
    float _nextSortingTime;

	/// <summary>
	/// Bubble passes until the list is in order, nearest first. Within one second of the last call it
	/// returns the input list itself, not a copy.
	/// </summary>
	List<GTAThirdPersonCharacter> SortEnemiesByDistance(List<GTAThirdPersonCharacter> tList)
	{
		if (_nextSortingTime > Time.time)
		{
			return tList;
		}
		_nextSortingTime = Time.time + 1f;

		List<GTAThirdPersonCharacter> newList = new List<GTAThirdPersonCharacter>();
		newList.AddRange(tList);
		// Squared distance of the previous non-null entry; -1 keeps the first comparison from
		// swapping. Squared distances 9, 4, 1 become 4, 9, 1, then 4, 1, 9, then 1, 4, 9, each
		// swap followed by a restart, and a clean pass returns.
		float tmpDistance = -1;
		for (int i = newList.Count, j = 0; j < i; j++)
		{
			if (newList[j] != null)
			{
				float distance = (transform.position - newList[j].transform.position).sqrMagnitude;
				if (distance < tmpDistance)
				{
					GTAThirdPersonCharacter tTmp = newList[j - 1]; 
					newList[j - 1] = newList[j]; 
					newList[j] = tTmp; 
					// The pass starts over after a swap, so it ends only once the list is in order.
					j = -1;
					tmpDistance = -1;
				}
				else
				{
					tmpDistance = distance;
				}
			}
		}
		return newList;
	}

	/// <summary>
	/// The current enemy is always active; another listed enemy is active when its index in
	/// distance order is below _maxActiveEnemies, so a limit of 2 admits positions 0 and 1. An
	/// unlisted enemy gives -1 and is inactive.
	/// </summary>
	public bool IsActiveEnemy(GTAThirdPersonCharacter tpc)
	{
		if (_currentEnemy && _currentEnemy.GetInstanceID() == tpc.GetInstanceID())
		{
			return true;
		}

		List<GTAThirdPersonCharacter> enemies = SortEnemiesByDistance(_enemies);
		int index = enemies.IndexOf(tpc);
		return index < _maxActiveEnemies && index > -1;
	}

	public int CountAttackingEnemies()
	{
		int count = 0;
		foreach (GTAThirdPersonCharacter tpc in _enemies)
		{
			if (tpc.CharAI && tpc.CharAI.PreperingMeleeAttackNow)
			{
				count++;
			}
		}
		return count;
	}

	/// <summary>
	/// Rejects the enemy while the player is climbing, flying or off the ground, when it is not of
	/// the Enemy fraction, or when heights differ by over 1 unit. An accepted enemy goes only into
	/// _enemiesBuffer, reaching _enemies at a later CheckEnemiesList pass; true is returned even if
	/// already buffered.
	/// </summary>
	public bool AddEnemy(GTAThirdPersonCharacter tpc)
	{
		if (_tpc.IsClimbing || _tpc.IsFlying || !_tpc.M_IsGrounded)
		{
			return false;
		}

		if (!tpc || tpc.characterFraction != CharacterFraction.Enemy)
		{
			return false;
		}

		if (Mathf.Abs(_tpc.transform.position.y - tpc.transform.position.y) > 1f)
		{
			return false;
		}

		if (!_enemiesBuffer.Find(x => x.GetInstanceID() == tpc.GetInstanceID()))
		{
			_enemiesBuffer.Add(tpc);
		}

		// The first enemy of a fight fixes _playerPoint at the player's position and facing, the
		// centre for GetEnemyPoint.
		if (_enemies.Count == 0)
		{
			_playerPoint.position = _transform.position;
			_playerPoint.forward = _transform.forward;
		}
		
		if (!_currentEnemy)
		{
			SetCurrentEnemy(tpc);
		}

		return true;
	}

	/// <summary>
	/// Removing from both lists keeps the next CheckEnemiesList from re-adding the enemy.
	/// </summary>
	public void RemoveEnemy(GTAThirdPersonCharacter tpc)
	{
		if (_currentEnemy && _currentEnemy.GetInstanceID() == tpc.GetInstanceID())
		{
			SetCurrentEnemy(null);
		}
		_enemiesBuffer.Remove(tpc);
		_enemies.Remove(tpc);
	}

	/// <summary>
	/// Same grounded, fraction and height checks as AddEnemy. A null argument clears _currentEnemy.
	/// </summary>
	public bool SetCurrentEnemy(GTAThirdPersonCharacter tpc)
	{
		if (!tpc)
		{
			_currentEnemy = null;
			return true;
		}

		if (_tpc.IsClimbing || _tpc.IsFlying || !_tpc.M_IsGrounded)
		{
			return false;
		}

		if (!tpc || tpc.characterFraction != CharacterFraction.Enemy)
		{
			return false;
		}

		if (Mathf.Abs(_tpc.transform.position.y - tpc.transform.position.y) > 1f)
		{
			return false;
		}

		_currentEnemy = tpc;

		// Raised only for a non-null enemy, even the same one set again; clearing the target
		// raises nothing.
		if (OnChangeCurrentEnemy != null)
		{
			OnChangeCurrentEnemy(tpc.gameObject);
		}

		return true;
	}

	/// <summary>
	/// Tells the AICharacter of each Enemy-fraction character closer than _nearDistance to attack
	/// the player. It returns true at the first one that is not the player, not in a car and alive,
	/// so characters later in CharLife.charlifes are not ordered that step.
	/// </summary>
	private bool FindPossibleTarget()
	{
		foreach (CharLife c in CharLife.charlifes)
		{
			if (Vector3.Distance(transform.position, c.transform.position) >= _nearDistance)
			{
				continue;
			}

			GTAThirdPersonCharacter tpc = c.GetComponent<GTAThirdPersonCharacter>();
			if (!tpc || tpc.characterFraction != CharacterFraction.Enemy)
			{
				continue;
			}

			AICharacter aIc = tpc.GetComponent<AICharacter>();
			if (aIc)
			{
				aIc.Attack(transform);
			}
			
			if (_charLife != c && !c.GetComponent<CharSitInCarController>() && c.CurrentHealth > 0)
			{
				return true;
			}
		}
		return false;
	}
    #endregion

	void OnDrawGizmos()
	{
		Gizmos.color = new Color(1, 0, 0, .5f);

		for (int i = 0; i < _enemies.Count; i++)
		{
			Gizmos.DrawCube(GetEnemyPoint(_enemies[i]), Vector3.one * .5f);
		}

		Gizmos.color = new Color(0, 1, 0, .5f);
		// The player point exists only once Start has run.
		if (_playerPoint)
		{
			Gizmos.DrawCube(_playerPoint.position, Vector3.one);
		}
	}

	/// <summary>
	/// count angles for 180 constant 
	/// for example, one enemy angle = 180, two = 90, three = 60
	/// add some delta
	/// </summary>
	public Vector3 GetEnemyPoint(GTAThirdPersonCharacter tpc)
	{
		if (!tpc)
		{
			return transform.position;
		}

		if (_enemies.Count == 0)
		{
			return tpc.transform.position;
		}

		int index = _enemies.IndexOf(tpc);

		// Integer division spreads enemies over a 180 degree arc, each mid-slice: two give 45 and
		// 135, four give 22, 67, 112 and 157.
		float angle = index * 180 / _enemies.Count + 90 / _enemies.Count;
		// Turns the arc by the camera yaw minus 120 degrees, so a yaw of 120 leaves those angles
		// unchanged.
		angle += Camera.main.transform.eulerAngles.y - 45 - 90 + 15;

		//check screen position, counts angle delta
		float signX = GetScreenDistanceX(transform.position, tpc.transform.position);

		float delta = 0;
		// Within a tenth of the screen width of the player, the angle shifts 15 degrees, negative
		// when the player is to the enemy's right.
		if (signX < .1f && signX > 0)
		{
			delta = -15;
		}
		if (signX > -.1f && signX < 0)
		{
			delta = 15;
		}
		angle += delta;

		if (Instance.CurrentEnemy && tpc.GetInstanceID() == Instance.CurrentEnemy.GetInstanceID())
		{
			return RandomCircle(_playerPoint.position, 1f, angle, 0);
		}

		return RandomCircle(_playerPoint.position, _nearDistance, angle, 0);
	}

	bool CheckSpaceIsFreeFromColliders(Vector3 point)
	{
		// Any collider on _checkCollidersMask within 0.5 of a point 1.5 units above marks the spot
		// taken.
		Collider[] cs = Physics.OverlapSphere(point + Vector3.up * 1.5f, .5f, _checkCollidersMask.value);
		
		return cs.Length == 0;
	}

	/// <summary>
	/// Horizontal screen offset of a from b as a fraction of screen width, positive when a is to
	/// the right.
	/// </summary>
	float GetScreenDistanceX(Vector3 a, Vector3 b)
	{
		float screenA = Camera.main.WorldToScreenPoint(a).x / Screen.width;
		float screenB = Camera.main.WorldToScreenPoint(b).x / Screen.width;
		return screenA - screenB;
	}


	#region Subscribes

	public GTAThirdPersonCharacter GetInactiveEnemy()
	{
		GTAThirdPersonCharacter inactiveEnemy = null;
		for (int i = 0; i < _enemies.Count; i++)
		{
			if (_enemies[i] != _currentEnemy)
			{
				inactiveEnemy = _enemies[i];
				break;
			}
		}
		return inactiveEnemy;
	}
	
	public bool Exist(GTAThirdPersonCharacter tpc)
	{
		return _enemies.Find(x => x.GetInstanceID() == tpc.GetInstanceID()) != null;
	}
	
	public void SetAIPreparingAttackTime(float val)
	{
		foreach (GTAThirdPersonCharacter enemy in _enemies)
		{
			if (enemy)
			{
				AICharacter ai = enemy.GetComponent<AICharacter>();
				if (ai)
				{
					ai.PreperingMeleeAttackTime = val;
				}
			}
		}
	}

	#endregion
}
