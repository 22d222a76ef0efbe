/*
 * Sets the Animator's MachineGunMode bool to true every frame, so a false written elsewhere lasts
 * at most until the next Update; Awake caches the Animator.
 */
using UnityEngine;

namespace UnityStandardAssets.Characters.ThirdPerson
{
    public class AttackControllAI : MonoBehaviour
    {
        private Animator anim;
        private GTAThirdPersonCharacter linkThirdPersonCharacter;

        void Awake()
        {
            linkThirdPersonCharacter = GetComponent<GTAThirdPersonCharacter>();
            anim = GetComponent<Animator>();
        }

        // Use this for initialization
        void Start()
        {
            
        }

        // Update is called once per frame
        void Update ()
        {
            anim.SetBool("MachineGunMode", true);
        }
    }
}
