using CharacterAIBehaviour;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// Marks a unit-cube zone, using this transform's scale and rotation, where edge points are refused
/// for spawning; the renderer is removed so the zone stays invisible.
/// </summary>
public class AreaBlockedForSpawn : MonoBehaviour {
  void Start() {
    if(GetComponent<Renderer>())
      Destroy(GetComponent<Renderer>());
  }
  void OnEnable() {
    StaticDrivingByRoadsPathBuilder.AreasBlockedForSpawn.Add(transform);
    Debug.Log("Add");
  }
  void OnDisable() {
    StaticDrivingByRoadsPathBuilder.AreasBlockedForSpawn.Remove(transform);
    Debug.Log("Remove");
  }
}

//Статичный строитель пути для транспортного средства
public class StaticDrivingByRoadsPathBuilder {

  static List<Transform> areasBlockedForSpawn = new List<Transform>();

  public static List<Transform> AreasBlockedForSpawn {
    get { return areasBlockedForSpawn; }
  }

  //Получить точку на Edge навигационного меша
  public static bool GetPointOnNavMeshEdge(Vector3 centrForSearch, float radius, out Vector3 position, out Vector3 normal, int areaMask = 8) {
    position = Vector3.zero;
    normal = Vector3.zero;
    NavMeshHit navMeshHit;
    if (NavMesh.SamplePosition(centrForSearch, out navMeshHit, radius, areaMask)
      && NavMesh.FindClosestEdge(navMeshHit.position, out navMeshHit, areaMask)) {
      position = navMeshHit.position;
      normal = navMeshHit.normal;

      if (areasBlockedForSpawn.Count > 0) {
        foreach (var area in areasBlockedForSpawn) {
          Vector3 local = area.InverseTransformPoint(position);
          // Local coordinates under 0.5 mean the point is inside this zone's unit cube.
          if (Mathf.Abs(local.x) < 0.5f && Mathf.Abs(local.y) < 0.5f && Mathf.Abs(local.z) < 0.5f) {
            return false;
          }
        }
      }

      if (Physics.Raycast(position + Vector3.up * 100, Vector3.down, 99f))
        return false;

      return true;
    }
    return false;
  }

  //Получить случайную точку назначения для найденного напрвления движения
  public static Vector3 GetRandomTargetPosition(Vector3 center, Vector3 dirrection) {
    Vector3 startPoint = center;
    Vector3 randomPoint;
    //Нет начального направления
    if (dirrection == Vector3.zero) {
      // Получить рандомную точку в пределах 1 км от центра
      randomPoint = startPoint + new Vector3(Random.value - 0.5f, 0, Random.value - 0.5f).normalized * 1000;
    }
    else {
      randomPoint = startPoint + dirrection.normalized * 1000;
    }

    //Ближайшая точка к Edge навигационного меша
    NavMeshHit navMeshHit;
    // Area mask 8 is the only mask the path builder uses; if sampling fails, Vector3.zero comes
    // back as the target.
    if (NavMesh.SamplePosition(randomPoint, out navMeshHit, 1000f, 8)) {
      // Pushed 2 along the hit normal away from the mesh point.
      return navMeshHit.position + navMeshHit.normal * 2;
    }

    return Vector3.zero;
  }

  //Посчитать путь по дорогам
  public static bool CalculatePathByRoads(Transform carTransform, Vector3 target, out Vector3[] pathForDriving) {
    NavMeshHit navMeshHit;
    NavMesh.SamplePosition(target, out navMeshHit, 100f, 8);
    NavMeshPath path = new NavMeshPath();
    NavMeshHit accessiblePoint;
    NavMesh.SamplePosition(carTransform.position, out accessiblePoint, 100f, 8);
    NavMesh.CalculatePath(accessiblePoint.position, navMeshHit.position, 8, path);
    // A temporary transform is used as a probe for position and facing; it is destroyed on both
    // return paths.
    Transform go = new GameObject().transform;
    go.position = accessiblePoint.position;
    go.forward = carTransform.forward;
    var corners = path.corners;

    //НАЙТИ ПОЗИЦИИ СПРАВА ОТ КОРНЕРОВ!
    Vector3 lastPoint = Vector3.zero;
    Vector3 currentDirrection = Vector3.zero;
    List<Vector3> newPathPoints = new List<Vector3>();
    newPathPoints.AddRange(corners);

    //Добавили корнеры
    int newPointsCount = 1;//Прошлый точки, когда Path еще не посчитан, поэтому начинаем с 1го, он всегда есть
    for (int i = 0; i < corners.Length - 1; i++) {
      float dDestinationPoint = Vector3.Distance(corners[i], corners[i + 1]);//Растояние между корнерами
      while (dDestinationPoint > 15) {
        dDestinationPoint -= 15;
        //Добавим или досчитаем точку
        newPathPoints.Insert(newPointsCount, newPathPoints[newPointsCount - 1] + (corners[i + 1] - corners[i]).normalized * 15);
        newPointsCount++;
      }
      newPointsCount++;
    }
    corners = newPathPoints.ToArray();

    //Для всех добавленных точек
    for (int i = 0; i < corners.Length; i++) {
      Vector3 corner = corners[i];
      go.position = corner;
      Vector3 newCorner;
      if (lastPoint != Vector3.zero) {
        newCorner = corner - lastPoint;
        newCorner.Normalize();
        go.forward = newCorner;
      }
      // The probe is stepped back 2 before the edge search and the result is moved forward 2
      // again.
      go.position -= go.forward * 2;
      if (FindRoadRightSidePosition(go, out newCorner)) {
        corners[i] = newCorner + go.forward * 2;
      }
      lastPoint = go.position;
    }
    pathForDriving = corners;
    if (pathForDriving.Length == 0) {
      UnityEngine.Object.Destroy(go.gameObject);
      return false;
    }

    //Склеиваем начальные, промежуточные и конечные точки
    int capacity = pathForDriving.Length + pathForDriving.Length - 1;//Начало, 
                                                                     //+ (окончание дороги, глярим в прошлой точке конец дороги), 
                                                                     //+ конца меж соседными дорогами

    if (Vector3.Distance(target, navMeshHit.position) > 1)
      capacity++;
    corners = new Vector3[capacity];
    int p = 0;
    for (int i = 0; i < corners.Length; i++) {
      if (i == 0) { //Добавляем полувотное положение => его после опишем
        corners[i] = pathForDriving[p];
        p++;
      }
      //Наша цель, конец пути
      else if (i == corners.Length - 1) {
        if (Vector3.Distance(target, navMeshHit.position) > 1) {
          corners[i] = target;
        }
        else {
          corners[i] = pathForDriving[p];
        }
        break;
      }
      //Склеиваем начальные, промежуточные и конечные точки
      else {
        Vector3 dir = (pathForDriving[p] - pathForDriving[p - 1]).normalized;
        float distance = Vector3.Distance(pathForDriving[p], pathForDriving[p - 1]);
        // Mathf.Clamp(10, 0, distance / 2) places the blend point 10 along the segment, or at its
        // middle on segments shorter than 20.
        corners[i] = pathForDriving[p - 1] + dir * Mathf.Clamp(10, 0, distance / 2);
        go.position = corners[i];
        go.forward = dir;
        if (FindRoadRightSidePosition(go, out dir)) {
          corners[i] = dir;
        }
        i++;
        corners[i] = pathForDriving[p];
        p++;
      }
    }
    pathForDriving = OptimizePath(corners);
    UnityEngine.Object.Destroy(go.gameObject);
    return true;
  }

  //Оптимизировать путь для проезда по нему машиной
  private static Vector3[] OptimizePath(Vector3[] path) {
    List<Vector3> optimizedPath = new List<Vector3>();
    optimizedPath.AddRange(path);

    //Оптимизируем так, что бы избежать угловатости
    int i;
    // Removes a middle point lying within 2 of the midpoint of its neighbours, then steps back one
    // to re-check the earlier triple.
    for (i = 0; i < optimizedPath.Count - 2;) {
      Vector3 center = optimizedPath[i] + (optimizedPath[i + 2] - optimizedPath[i]) / 2;
      float distanceToCenter = (optimizedPath[i + 1] - center).magnitude;
      if (distanceToCenter < 2) {
        optimizedPath.RemoveAt(i + 1);
        if (i > 0) {
          i--;
        }
      }
      else
        i++;
    }

    //Избавляемся от слипания точек
    for (i = 0; i < optimizedPath.Count - 1; i++) {
      Vector3 toNextPoint = optimizedPath[i + 1] - optimizedPath[i];
      // Points closer than 3 merge into their midpoint.
      if (toNextPoint.magnitude < 3) {
        optimizedPath[i] = optimizedPath[i] + toNextPoint / 2;
        optimizedPath.RemoveAt(i + 1);
      }
    }
    return optimizedPath.ToArray();
  }

  //Найти самую правую позицию для проезда по дороге, относительно ТС
  private static bool FindRoadRightSidePosition(Transform carTransform, out Vector3 roadRightSide, int lineNum = 1) {
    NavMeshHit navMeshHit;
    if (NavMesh.FindClosestEdge(carTransform.position, out navMeshHit, 8)) {
      if (carTransform.InverseTransformDirection(navMeshHit.normal).x < 0) {//Если normal справа
        roadRightSide = navMeshHit.position + navMeshHit.normal * 4 * lineNum;
        return true;
      }
      else {//если normal слева
            //Пробуем определить правосторонность(instead of InverseTransformDirection) от ближайшей точки на дороге
        Vector3 rightSide = carTransform.position + carTransform.right * 10;
        //Ближайшая точка к Edge навигационного меша
        if (NavMesh.SamplePosition(rightSide, out navMeshHit, 10f, 8)
          && NavMesh.FindClosestEdge(navMeshHit.position - carTransform.right, out navMeshHit, 8)) {
          if (carTransform.InverseTransformDirection(navMeshHit.normal).x < 0) {//Если normal справа
            roadRightSide = navMeshHit.position + navMeshHit.normal * 4 * lineNum;
            return true;
          }
        }
        roadRightSide = carTransform.position;
        return false;
      }
    }
    else {
      roadRightSide = carTransform.position;
      return false;
    }
  }
}
