/*
 * Drives the character's current vehicle along road paths from StaticDrivingByRoadsPathBuilder by
 * setting the vehicle's steering, throttle and brake axes each step. A path toward a random point
 * found 1000 units ahead is built when none is active. Its points are passed once the car is
 * within 4 units, and when the path ends the car is halted and a new one is built next step.
 * Throttle and brake follow the time needed to reach the current point. Forward raycasts every
 * half second make the car swerve or stop for obstacles.
 */
using CharacterAIBehaviour;
using UnityEngine;
using UnityEngine.AI;
using UnityStandardAssets.Characters.ThirdPerson;

namespace CharacterAIBehaviour.OnFixedUpdate {
  //Состояние езды на машине по дорогам
  public class DrivingByRoadsAIBehaviour : AIBehaviour {
    Transform _carTransform;
    Rigidbody _carRigidbody;
    GTAVehicleAdapter _vehicle;
    Transform _currentWayPoint;
    float _driverSitPlaceOffsetByZ;

    Vector3[] currentPath = new Vector3[0];
    /// <summary>
    /// Index of the point being driven to; -1 means no path, which triggers a rebuild.
    /// </summary>
    int currentPathProgress = -1;

    const float _obstacleDetectInterval = 0.5f;
    float _nextDetectOstacleTime;
    /// <summary>
    /// Cached obstacle result: negative infinity when clear, positive infinity for a body with a
    /// Rigidbody, otherwise a lane value from -0.6 to 1.
    /// </summary>
    float _ostacleDetected = float.NegativeInfinity;

    public DrivingByRoadsAIBehaviour(AICharacter character) : base(character) {

    }

    public override void OnFixedUpdate() {
      //Если нет транспорта => не продолжаем
      if (_characterController.SitInCarController == null)
        return;
      if (_characterController.SitInCarController.Vehicle == null)
        return;

      //Если водим другой транспорт => инициализируем с ним все переменные
      if (_characterController.SitInCarController.Vehicle != _vehicle) {
        _vehicle = _characterController.SitInCarController.Vehicle;
        _carTransform = _vehicle.transform;
        _carRigidbody = _vehicle.GetComponent<Rigidbody>();
        _currentWayPoint = null;
        _driverSitPlaceOffsetByZ = _characterController.SitInCarController.CurrentCar.DriverSeatPlace.localPosition.z;
      }
      //Строим путь
      if (currentPathProgress < 0) {
        //Путь строится внутри
        StaticDrivingByRoadsPathBuilder.CalculatePathByRoads(_carTransform,
          StaticDrivingByRoadsPathBuilder.GetRandomTargetPosition(_carTransform.position, _carTransform.forward),
          out currentPath);
        if (currentPath.Length > 0) {
          // A path ending within 30 units is rebuilt in the reverse direction. An empty path
          // leaves progress at -1, so the car halts and tries again next step.
          if (Vector3.Distance(currentPath[currentPath.Length - 1], _carTransform.position) < 30) {
            StaticDrivingByRoadsPathBuilder.CalculatePathByRoads(_carTransform,
              StaticDrivingByRoadsPathBuilder.GetRandomTargetPosition(_carTransform.position, -_carTransform.forward),
              out currentPath);
          }
        }
        if (currentPath.Length > 0)
          currentPathProgress = 0;
      }
      //Достигли точки пути дороги, переходим к следующей
      if (currentPathProgress >= 0 && Vector3.Distance(_carTransform.position, currentPath[currentPathProgress]) < 4) {
        currentPathProgress++;
        if (currentPathProgress >= currentPath.Length)
          currentPathProgress = -1;
      }

      // Velocity in car space; lv.z is forward speed, negative when rolling back.
      Vector3 lv = _carTransform.InverseTransformVector(_carRigidbody.velocity);
      Vector3 target;
      if (currentPathProgress < 0) {
        //Патей закончился, тормозим и не едем дальше
        target = _carTransform.position;
        _vehicle.HorizontalAxis = 0;
        // Throttle only counters backward rolling and brake only counters forward rolling, so the
        // car settles to a stop.
        if (lv.z < -0.5f)
          _vehicle.VerticalAxis = 1;
        else
          _vehicle.VerticalAxis = 0;
        if (lv.z > 0.5f)
          _vehicle.BrakeAxis = 1;
        else
          _vehicle.BrakeAxis = 0;
        return;
      }

      target = currentPath[currentPathProgress];
      Vector3 dirLocal = _carTransform.InverseTransformPoint(target);

      //Задаём горизонтальную ось
      float turn = dirLocal.normalized.x;

      float v = 0;
      float b = 0;
      if (dirLocal.z > 0) {
        // t is the number of seconds to reach the point at the current forward speed, or 100 when
        // not moving forward. For a point 20 units ahead: at 2 units/s t = 10, so throttle; at 10
        // units/s t = 2, so coast; at 25 units/s t = 0.8, so brake.
        float t = 100;
        if (lv.z > 0) {
          t = dirLocal.z / lv.z;
        }

        //Тарагиваемся за едущей впереди машиной
        if (t > 5) {
          v = 1;
        }
        //Тормозим если догнали едущую впереди машину
        if (t < 1) {
          b = 1;
        }
        //Избежать препятствий
        DynamicDetectObstacle(lv.z * 2);
        if (_ostacleDetected > float.NegativeInfinity) {
          // For a static obstacle the car brakes above forward speed 2 and otherwise creeps
          // forward. Below speed 4 it steers fully left for positive values and right otherwise.
          if (_ostacleDetected >= -1 && _ostacleDetected <= 1) {
            if (lv.z > 2) {
              b = 1;
              v = 0;
            }
            else {
              v = 1;
              b = 0;
            }
            if (lv.z < 4) {
              if (_ostacleDetected > 0) {
                turn = -1;
              }
              else {
                turn = 1;
              }
            }
            else {
              //Чтобы ровно ехать, что бы его не заносило
              turn = 0;
            }

          }
          else {
            v = 0;
            if (lv.z > 0.5f)
              b = 1;
            else
              b = 0;
          }
        }
      }
      //Надо дать задний ход
      else {
        v = 0;
        b = 1;
      }
      //Check go back
      if (lv.z < 0) {
        // When rolling backward the steering sign is flipped.
        turn *= -1;
      }

      _vehicle.HorizontalAxis = turn;
      _vehicle.VerticalAxis = v;
      _vehicle.BrakeAxis = b;
    }

    //Обнаружить препятствие на заданной дистанции
    float DynamicDetectObstacle(float distanse) {
      if (Time.time < _nextDetectOstacleTime) {
        return _ostacleDetected;
      }
      distanse = Mathf.Clamp(distanse, 2.5f, 100);
      _ostacleDetected = 1;
      _nextDetectOstacleTime = Time.time + _obstacleDetectInterval;
      // Six rays run from lateral offset 1.25 (right) down to -1.25 (left). At the first ray that
      // hits another object, the value of the previous clear ray is returned, or 1 if it is the
      // first ray. For example, clear rays at 1.25 and 0.75 followed by a hit at 0.25 give 0.75 /
      // 1.25 = 0.6. A hit whose root has a Rigidbody returns positive infinity instead.
      for (float i = 1.25f; i >= -1.25f; i -= 0.5f) {
        Vector3 origin = _carTransform.position + _carTransform.up + _carTransform.forward * _driverSitPlaceOffsetByZ
          + _carTransform.right * i;
        Debug.DrawLine(origin, origin + _carTransform.forward * distanse, Color.white, _obstacleDetectInterval);
        var hits = Physics.RaycastAll(origin, _carTransform.forward, distanse);
        foreach (var hit in hits) {
          if (hit.transform.root != _carTransform) {
            //Если объект, берем минимум
            if (hit.transform.root.GetComponent<Rigidbody>()) {
              _ostacleDetected = Mathf.Infinity;
            }
            return _ostacleDetected;
          }
        }
        _ostacleDetected = i / 1.25f;
      }
      _ostacleDetected = float.NegativeInfinity;
      return _ostacleDetected;
    }
  }
}
