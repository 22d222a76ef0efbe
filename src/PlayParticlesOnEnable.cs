/*
 * On each enable, spawns the assigned particle prefab through UIParticlesManager at this object's
 * position.
 */
using UnityEngine;

public class PlayParticlesOnEnable : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem _particles;

    private void OnEnable()
    {
        UIParticlesManager.Instance.CreateParticles(_particles, transform.position);
    }
}
