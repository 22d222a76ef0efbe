/*
 * A projectile that stays where it is placed until Throw gives it a direction, speed, owner and
 * lifetime. It then flies until it hits something or its lifetime ends. On touching a collider
 * outside the thrower's hierarchy, it damages any CharLife on that collider's root, disables its
 * own collider, hides its sphere objects, shows the explosion object and destroys itself five
 * seconds later.
 */
using UnityEngine;

public class MagicBall : MonoBehaviour
{
    [SerializeField]
    private GameObject goExplosion;
    [SerializeField]
    private GameObject[] gosSheres;
    private bool isThrow = false;
    [SerializeField]
    private float _damage = 10f;
    [SerializeField]
    private Vector3 _direction = Vector3.forward;
    [SerializeField]
    private float _speed = 1f;
    private float timeDestroy = 10;

    private Transform _thrower;
    private float lastTime;

    private bool _isAccessTrigger = false;

    void StateGos(bool state)
    {
        foreach (GameObject item in gosSheres)
        {
            item.SetActive(false);
        }
    }

    void Update()
    {
        if (isThrow)
        {
            // Translate without a Space argument moves along the ball's local axes at _speed units
            // per second.
            transform.Translate(_direction * Time.deltaTime * _speed);
        }
        // The counter runs from spawn, so time spent in the caster's hands counts toward
        // timeDestroy.
        lastTime += Time.deltaTime;
        if (lastTime >= timeDestroy)
        {
            Destroy(gameObject);
        }
    }

    public void Throw(Vector3 direction, float speed, Transform thrower, float lifeTime)
    {
        _direction = direction;
        _speed = speed;
        isThrow = true;
        timeDestroy = lifeTime;
        _thrower = thrower;
        // Triggers are ignored until the throw, so a ball held in the hands cannot hit anything.
        _isAccessTrigger = true;
    }

    void OnTriggerEnter(Collider collision)
    {
        if (collision.transform.root != _thrower && _isAccessTrigger)
        {
            CharLife characterLife = collision.transform.root.GetComponent<CharLife>();
            if (characterLife)
            {
                characterLife.TakeDamage(_damage, _thrower.gameObject, 0.3f);
            }
            Explosion();
            Destroy(gameObject, 5f);
        }
    }

    private void Explosion()
    {
        GetComponent<SphereCollider>().enabled = false;
        StateGos(false);
        goExplosion.SetActive(true);
    }
}
