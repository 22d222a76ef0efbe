/*
 * Debug view that rebuilds a road path from _car to _targetPos every three seconds, starting at
 * once. It replaces the spheres marking the path points with new ones parented under this object.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class TestNavMesh : MonoBehaviour {
  public Transform _targetPos;
  public Transform _car;
  List<GameObject> pimitives = new List<GameObject>();
  // Use this for initialization
  void Start () {
    InvokeRepeating("Work", 0, 3);
  }
  void Work() {
    Vector3[] path = new Vector3[0];
    StaticDrivingByRoadsPathBuilder.CalculatePathByRoads(_car, _targetPos.position, out path);
    // Old spheres are cleared only after the new path is built; Unity destroys them at the end of
    // the frame.
    ClearPrimitives();
    foreach (Vector3 corner in path) {
      CreatePrimitive(corner);
    }
  }
  void ClearPrimitives() {
    foreach (GameObject go in pimitives) {
      Destroy(go);
    }
    pimitives.Clear();
  }
  void CreatePrimitive(Vector3 pos) {
    GameObject go = GameObject.CreatePrimitive(PrimitiveType.Sphere);
    pimitives.Add(go);
    go.transform.SetParent(transform);
    go.transform.position = pos;
  }
  // Update is called once per frame
  void Update () {
	}
}
