/*
 * Pulls each live particle of the attached system toward a target every LateUpdate, speeding it up
 * as its lifetime runs down and removing it on arrival; with no target set the system is left
 * alone.
 */
using UnityEngine;

public class DirectedParticles : MonoBehaviour
{
    [SerializeField]
    private Transform _target;

    private ParticleSystem _particleSystem;
    private ParticleSystem.Particle[] _particles;
    
    void Start()
    {
        _particleSystem = GetComponent<ParticleSystem>();
    }

    public void SetTarget(Transform target)
    {
        _target = target;
    }

    private void LateUpdate()
    {
        if (!_target)
            return;

        // The buffer is sized to the system's maximum; GetParticles fills it and returns how many
        // particles are live.
        _particles = new ParticleSystem.Particle[_particleSystem.maxParticles];
        int count = _particleSystem.GetParticles(_particles);

        int i = 0;
        transform.LookAt(_target);
        while (i < count)
        {
            var direction = _target.position - _particles[i].position;
            direction.Normalize();
            // Example: startSpeed 5, remainingLifetime 0.9 and startLifetime 2 give 5 / 1.0 + 2 =
            // 7 units per second. The 0.1 keeps the divisor above zero.
            float speed = _particleSystem.startSpeed /
                (_particles[i].remainingLifetime + 0.1f) + _particles[i].startLifetime;
            _particles[i].position += direction *
                speed *
                Time.deltaTime;

            if (Vector3.Distance(_target.position, _particles[i].position) < 0.5f)
            {
                // A negative remaining lifetime makes SetParticles drop the particle once it is
                // within 0.5 units.
                _particles[i].remainingLifetime = -0.1f;
            }

            ++i;
        }

        _particleSystem.SetParticles(_particles, count);
    }
}
