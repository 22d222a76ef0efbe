/*
 * Tracks a vehicle's health on top of DestroyableObject, turning collisions into damage and
 * reacting when health reaches zero. OnCollisionEnter turns the first contact into a damage value
 * for TakeDamage. At zero health TakeDamage spawns smoke once, calls the human driver's SitInCar
 * with null and false, and removes the CarSeatsSystem component after two seconds. If the object
 * is destroyed with health still at or below zero, OnDestroy makes the same driver call with true
 * and spawns an explosion that is removed after two seconds.
 */
using UnityEngine;

public class CarLife : DestroyableObject
{

    public Transform explosion;//мб вынести как дочерний объект
    public Transform sparks;
    public Transform smoke;
    bool pozhar=false;



    protected override void Start()
    {
        base.Start();
    }

    public override void RestoreHealth()
    {
        base.RestoreHealth();
    }
    public override void RestoreHealth(float count)
    {
        base.RestoreHealth(count);
    }
    public override void RestoreHealthPercentage(float p)
    {
        base.RestoreHealthPercentage(p);
    }
    public override void TakeDamage(float damage)
    {
        base.TakeDamage(damage);
        if (CurrentHealth <= 0 && smoke)
        {
            Transform t = Instantiate(smoke, transform.position + transform.forward, transform.rotation);
            t.SetParent(transform);
            // Clearing smoke makes this block run only once, and OnDisable reads the null as the
            // sign to destroy the car.
            smoke = null;
            CarSeatsSystem css = GetComponentInChildren<CarSeatsSystem>();
            if (css && css.HumanDriver)
            {
                css.HumanDriver.GetComponent<UnityStandardAssets.Characters.ThirdPerson.GTAThirdPersonCharacter>().SitInCar(null, false);
                
            }
            Destroy(css, 2);
        }
    }
    void OnDisable()
    {
        // Also true when no smoke prefab was ever assigned.
        if (smoke == null)
        {
            Destroy(gameObject);
            
        }
    }
    public override void DestroyObject()
    {
        base.DestroyObject();
    }

    void OnCollisionEnter(Collision c)
    {
        foreach (ContactPoint cp in c.contacts)
        {
            float damage;
            if (cp.otherCollider.GetComponent<Rigidbody>())
            {
                // Example: a 1500 kg body closing at 4 m/s gives 4 × 1500 / 1000 = 6, while
                // hitting a collider without a Rigidbody at 8 m/s gives 8 / 2 = 4.
                damage = (cp.otherCollider.GetComponent<Rigidbody>().velocity - GetComponent<Rigidbody>().velocity).magnitude * cp.otherCollider.GetComponent<Rigidbody>().mass /1000;
            }
            else
            {
                damage = GetComponent<Rigidbody>().velocity.magnitude / 2;
            }
            
            TakeDamage(damage);

            if (damage > 5 && sparks)
            Destroy(Instantiate(sparks, cp.point, sparks.rotation).gameObject, 0.5f);
            // Only the first contact is used, so one collision deals damage once.
            break;
        }
    }

    protected override void OnDestroy()
    {
        if (CurrentHealth <= 0 && explosion)
        {
            CarSeatsSystem css = GetComponentInChildren<CarSeatsSystem>();
            if (css && css.HumanDriver)
            {
                css.HumanDriver.GetComponent<UnityStandardAssets.Characters.ThirdPerson.GTAThirdPersonCharacter>().SitInCar(null,true);
            }
            Transform t = Instantiate(explosion, transform.position, transform.rotation);
            Destroy(t.gameObject, 2);
        }
    }
}
