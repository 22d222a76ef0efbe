/*
 * Effects go through one shared instance, found in the scene or created on first use. Each call
 * clones the matching prefab at the given point with no rotation and schedules its removal after
 * _lifeTime seconds.
 */
using UnityEngine;

/// <summary>
/// Spawns the fight effects (set on the scene's instance) where a hit lands.
/// </summary>
public class FightingFX : MonoBehaviour
{
    [SerializeField] private GameObject _superFX;
    [SerializeField] private GameObject _hitFX;
    [SerializeField] private float _lifeTime = 2f;

    private static FightingFX _instance;

    public static FightingFX Instance
    {
        get
        {
            // The scene is searched first. A component created here has no prefabs assigned, so
            // its calls spawn nothing.
            if (_instance == null)
            {
                _instance = FindObjectOfType<FightingFX>();
            }
            if (_instance == null)
            {
                _instance = new GameObject("FightingFX").AddComponent<FightingFX>();
            }
            return _instance;
        }
    }

    public void CreateSuperFX(Vector3 position)
    {
        Create(_superFX, position);
    }

    public void CreateHitFX(Vector3 position)
    {
        Create(_hitFX, position);
    }

    private void Create(GameObject prefab, Vector3 position)
    {
        if (prefab)
        {
            Destroy(Instantiate(prefab, position, Quaternion.identity), _lifeTime);
        }
    }
}
