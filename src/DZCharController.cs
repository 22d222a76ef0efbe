/*
 * Moves a character by the animator's root motion and switches gravity from the ground state of
 * two FootPlacementData components beneath it. Start caches the feet, the animator and the
 * rigidbody and forces root motion on. FixedUpdate holds the body still, or lifts it slightly when
 * both feet are in BeforeContact, as long as neither foot is InAir, and turns gravity back on as
 * soon as either one is. OnAnimatorMove adds the animator's position and rotation deltas straight
 * to the transform.
 */
using UnityEngine;

public class DZCharController : MonoBehaviour
{
    private Animator m_Animator = null;               // Reference to the player's animator component.
    private Rigidbody m_Rigidbody;                  
    FootPlacementData[] foots;                        // Stores foot data


    private bool bothLegOnGrTrigger = false;

    // Use this for initialization
    void Start()
    {
        // FixedUpdate reads foots[0] and foots[1], so at least two FootPlacementData components
        // are needed among the children; their order follows GetComponentsInChildren.
        foots = GetComponentsInChildren<FootPlacementData>();
        m_Animator = GetComponentInChildren<Animator>();
        m_Rigidbody = GetComponent<Rigidbody>();
        m_Animator.applyRootMotion = true;


    }

    float graunDetectOffset = 1f;

    private void FixedUpdate()
    {

        if (foots[0].onGraund != FootPlacementData.OnGraundState.InAir && foots[1].onGraund != FootPlacementData.OnGraundState.InAir)
        {

            if (foots[0].onGraund == FootPlacementData.OnGraundState.BeforeContact && foots[1].onGraund == FootPlacementData.OnGraundState.BeforeContact)
            {
                // A small upward drift of 0.1 units per second while both feet are still before
                // contact; otherwise the body is stopped.
                m_Rigidbody.velocity = Vector3.up * 0.1f;
            }
            else
            {
                m_Rigidbody.velocity = Vector3.zero;
            }
            // With gravity off, the velocity set above is not pulled down between ticks; the
            // return skips the airborne branch.
            m_Rigidbody.useGravity = false;
            return;

        }
        else if (foots[0].onGraund == FootPlacementData.OnGraundState.InAir || foots[1].onGraund == FootPlacementData.OnGraundState.InAir)
        {
            m_Rigidbody.useGravity = true;
        }

    }

    private void FixedUpdate1()
    {
        print(foots.Length);
        print(foots[0].GetCurrentFootWeight());
        print(foots[1].GetCurrentFootWeight());
        Debug.DrawLine(transform.position + transform.up * graunDetectOffset, transform.position + transform.up * graunDetectOffset - transform.up * graunDetectOffset);
        RaycastHit hit;
        if (Physics.Raycast(transform.position + transform.up * graunDetectOffset, -transform.up, out hit, graunDetectOffset + 0.05f, 1))
        {
            

            Vector3 targetPoint = hit.point;
            Vector3 delta = -transform.position + targetPoint;
            float velocity = 3;
            if (delta.magnitude * velocity > Time.fixedDeltaTime)
            {
                m_Rigidbody.velocity = delta * velocity;
            }
            else
            {
                transform.position = targetPoint;
                m_Rigidbody.velocity = Vector3.zero;
            }
            m_Rigidbody.useGravity = false;

        }
        else
        {
            m_Rigidbody.useGravity = true;
        }
    }

    public void OnAnimatorMove()
    {
        // The deltas go to the transform, not through the rigidbody, so the body's velocity set in
        // FixedUpdate does not carry the animation movement.
        transform.position += m_Animator.deltaPosition;
        transform.rotation *= m_Animator.deltaRotation;

    }
}
