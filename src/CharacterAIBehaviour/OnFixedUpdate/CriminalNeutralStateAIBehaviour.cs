/*
 * Criminal AI that checks every 0.2 seconds whether the tagged player is within 30 units, and
 * attacks it if so. When no car is chosen it walks through a sidewalk-walking behaviour. Every 10
 * seconds it either heads for an empty nearby car (half the time) or picks the nearest ordinary
 * NPC to attack. A chosen car is run to and entered within 8 units, and dropped if someone takes
 * the driver seat. Attacking adds a red map marker to the criminal once.
 */
using UnityEngine;
using UnityStandardAssets.Characters.ThirdPerson;

namespace CharacterAIBehaviour.OnFixedUpdate {
  //Состояние преступника, ищет цель для атаки, для игрока по наводке
  public class CriminalNeutralStateAIBehaviour : AIBehaviour {
    Transform _carForSit;
    CarSeatsSystem _carForSitSeatSystem;

    AIBehaviour _aiForWalking;//Ходьба на определённом состоянии

    /// <summary>
    /// The constructor sets this 10 seconds ahead, while _searchPlayerTime starts at zero, so the
    /// player check runs on the very first step.
    /// </summary>
    private float _searchTime;

    const float _radius = 30f;

    GameObject _player;
    float _searchPlayerTime;

    private float _searchIntervalTime = 10;//Каждые 10 сек
    private float _searchPlayerIntervalTime = 0.2f;

    public CriminalNeutralStateAIBehaviour(AICharacter character) : base(character) {
      _searchTime = Time.time + _searchIntervalTime;
      _aiForWalking = new WalkingOnSideWalkAIBehaviour(_characterAI);
    }

    public override void OnFixedUpdate() {

      if (Time.time > _searchPlayerTime) {
        _searchPlayerTime = Time.time + _searchPlayerIntervalTime;
        SearchPlayer();
      }

      // While seated in a car nothing below runs; the player check above still does.
      if (_characterController.SitInCarController != null)
        return;

      if (_carForSit) {
        // The car is abandoned once a driver appears; the next step goes back to walking.
        if (_carForSitSeatSystem.HumanDriver) {
          _carForSit = null;
          return;
        }
        if (Vector3.Distance(_carForSit.position, _transform.position) > 8f) {
          _characterAI.FollowPoint = _carForSit.position;
          _characterAI.CurrentSpeed = _characterAI.runSpeed;
        }
        else {
          _characterController.SitInCar(_carForSit, false);
        }
      }
      else {
        _aiForWalking.OnFixedUpdate();

        if (Time.time > _searchTime) {
          _searchTime = Time.time + _searchIntervalTime;
          // A failed car search falls back to a target search, so a target search runs in every
          // case that does not end with a car.
          if (Random.value > 0.5f) {//С некоторой вероятностью автомобиль
            _carForSit = SearchEmptyCar();
            if (_carForSit) {
              _carForSitSeatSystem = _carForSit.GetComponentInChildren<CarSeatsSystem>();
            }
            else {
              SearchTargetForAttack();
            }
          }
          else {
            SearchTargetForAttack();
          }
        }
      }
    }
    private void SearchPlayer() {
      // The first call only locates the player by tag and returns; distance is checked from the
      // next call on, 0.2 seconds later.
      if (_player == null) {
        _player = GameObject.FindWithTag("Player");
        return;
      }
      float distanceToPlayer = Vector3.Distance(_transform.position, _player.transform.position);
      if (distanceToPlayer < _radius) {
        _characterAI.Attack(_player.transform);
        if (_transform.GetComponent<IndicateObjOnMap>() == null) {
          IndicateObjOnMap indicodeObjOnMap = _transform.gameObject.AddComponent<IndicateObjOnMap>();
          indicodeObjOnMap.Color = Color.red;
          indicodeObjOnMap.Scale = Vector3.one * 0.3f;
        }
      }
    }

    private void SearchTargetForAttack() {
      Transform targetForAttack = null;
      bool hasRangedWeapon = HasRangedWeapon();

      //Объекты
      GTAThirdPersonCharacter[] characters = Object.FindObjectsOfType<GTAThirdPersonCharacter>();
      foreach (var character in characters) {
        float dist = Vector3.Distance(_transform.position, character.transform.position);
        // The nearest StandartNPC within 30 units, inclusive, wins. NPCs seated in cars count only
        // when this criminal has a ranged weapon.
        if (dist <= _radius && character.characterFraction == CharacterFraction.StandartNPC) {
          //Если у нас нет оружия дальнего боя мы пытаемся вытащить жителей из тачки только
          if (character.SitInCarController != null && !hasRangedWeapon)
            continue;
          if(targetForAttack==null) {
            targetForAttack = character.transform;
          }
          else {
            if(dist < Vector3.Distance(_transform.position, targetForAttack.position)) {
              targetForAttack = character.transform;
            }
          }
        }
      }
      if (targetForAttack) {
        _characterAI.Attack(targetForAttack);
        if (_transform.GetComponent<IndicateObjOnMap>() == null) {
          IndicateObjOnMap indicodeObjOnMap = _transform.gameObject.AddComponent<IndicateObjOnMap>();
          indicodeObjOnMap.Color = Color.red;
          indicodeObjOnMap.Scale = Vector3.one * 0.3f;
        }
      }
    }
    /// <summary>
    /// True when the inventory holds an automatic, shotgun, pistol or rocketgun with bullets left,
    /// checked in that order. The noWeapon start value makes the first check always run.
    /// </summary>
    bool HasRangedWeapon() {
      Inventory inventary = _transform.GetComponent<Inventory>();
      Weapon.WeaponID weapID = Weapon.WeaponID.noWeapon;
      if (weapID == Weapon.WeaponID.noWeapon)
        weapID = CheckWeapon(Weapon.WeaponID.automatic, inventary);
      if (weapID == Weapon.WeaponID.noWeapon)
        weapID = CheckWeapon(Weapon.WeaponID.shotgun, inventary);
      if (weapID == Weapon.WeaponID.noWeapon)
        weapID = CheckWeapon(Weapon.WeaponID.pistol, inventary);
      if (weapID == Weapon.WeaponID.noWeapon)
        weapID = CheckWeapon(Weapon.WeaponID.rocketgun, inventary);
      if (weapID != Weapon.WeaponID.noWeapon) {
        return true;
      }
      return false;
    }
    Weapon.WeaponID CheckWeapon(Weapon.WeaponID weapon, Inventory _inventar) {
      if (_inventar.HasWeapon(weapon))
        if (_inventar.BulletsCount(weapon) > 0)
          return weapon;
      return Weapon.WeaponID.noWeapon;
    }

    /// <summary>
    /// Returns the root of the first driverless vehicle within 30 units in FindObjectsOfType order,
    /// not the nearest one. The caller reads the seat system again from that root.
    /// </summary>
    private Transform SearchEmptyCar() {
      CarSeatsSystem[] vehicles = Object.FindObjectsOfType<CarSeatsSystem>();
      foreach (var vehicle in vehicles) {
        if (vehicle.HumanDriver != null)
          continue;
        if (Vector3.Distance(_transform.position, vehicle.transform.position) < _radius) {
          return vehicle.transform.root;
        }
      }
      return null;
    }
  }
}
