using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TrafficTypes
{
    /// <summary>
    /// Spawns its prefabs at its points over time, up to a pool size, reusing free pooled objects.
    /// </summary>
    public class Generator : MonoBehaviour
    {
        [SerializeField]
        protected Transform[] _prefabs;
        [SerializeField]
        protected Transform[] _points;
        [SerializeField]
        protected float _spawnInterval = 2f;
        [SerializeField]
        protected int _maxCount = 10;
        // A pooled car without a driver counts as free only this far from the player.
        [SerializeField]
        protected float _freeDistance = 100f;

        protected List<Transform> _spawned = new List<Transform>();
        private Coroutine _generating;

        protected virtual void Start()
        {
            StartGenerate();
        }

        public virtual void StartGenerate()
        {
            StopGenerate();
            _generating = StartCoroutine(SpawnObjects());
        }

        public virtual void StopGenerate()
        {
            if (_generating != null)
            {
                StopCoroutine(_generating);
                _generating = null;
            }
        }

        protected virtual IEnumerator SpawnObjects()
        {
            while (true)
            {
                // Destroyed objects leave the pool.
                _spawned.RemoveAll(x => x == null);
                if (_spawned.Count < _maxCount || FindFree() != null)
                {
                    bool isInstance;
                    SpawnNewObject(_points[Random.Range(0, _points.Length)], out isInstance);
                }
                yield return new WaitForSeconds(_spawnInterval);
            }
        }

        /// <summary>
        /// Places a free pooled object at the point, or a new instance of a random prefab
        /// (isInstance true) while the pool is not full.
        /// </summary>
        protected virtual Transform SpawnNewObject(Transform point, out bool isInstance)
        {
            Transform obj = FindFree();
            isInstance = obj == null;
            if (isInstance)
            {
                obj = Instantiate(_prefabs[Random.Range(0, _prefabs.Length)], point.position, point.rotation);
                _spawned.Add(obj);
            }
            else
            {
                obj.position = point.position;
                obj.rotation = point.rotation;
                obj.gameObject.SetActive(true);
            }
            return obj;
        }

        // Inactive, or driverless and far from the player.
        private Transform FindFree()
        {
            GameObject player = GameObject.FindWithTag("Player");
            foreach (Transform obj in _spawned)
            {
                if (!obj.gameObject.activeSelf)
                    return obj;
                CarSeatsSystem seats = obj.GetComponentInChildren<CarSeatsSystem>();
                if (seats != null && seats.HumanDriver == null
                    && (player == null || Vector3.Distance(obj.position, player.transform.position) > _freeDistance))
                    return obj;
            }
            return null;
        }
    }
}
