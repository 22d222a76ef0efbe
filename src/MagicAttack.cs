/*
 * Drives a spell cast whose projectile follows the caster's hands until it is thrown.
 * OnCreateMagicBall picks a cast variant through the CastType animator parameter. It then finds
 * the matching _dataAniamtions entry by the state currently playing on animator layer 2 and spawns
 * prefabBall at one hand or near both. Update keeps pulling the held ball toward its hand anchor.
 * OnThrowMagicBall launches the ball at the target's spine with sideways motion removed, or
 * straight ahead when there is no target, then releases the reference. OnCreateMagicBall must run
 * before OnThrowMagicBall, because the throw needs the selected entry.
 */
using System;
using UnityEngine;

public class MagicAttack : RangedWeapon
{
    [Serializable]
    public class DataAniamtion
    {
        public string nameAnimation;
        public TypeAnimation typeAnimation;
    }

    [SerializeField]
    private DataAniamtion[] _dataAniamtions;

    public enum TypeAnimation
    {
        LEFT_HAND,
        RIGHT_HAND,
        BOTH_HANDS
    }

    private Animator _animator;

    public HumanBodyBones leftHand;
    public HumanBodyBones rightHand;

    private MagicBall magicBall;
    private DataAniamtion dataAniamtion;

    public GameObject prefabBall;
    [SerializeField]
    private float _speedMagicBall = 3f;

    [SerializeField]
    public float _speedMagicBallInHands = 10f;
    [SerializeField]
    private float _magicBallLifeTime = 10f;
    private int lastTypeAnimation;

    private int countRepeat = 0;

    void Update()
    {
        // With no held ball there is nothing to move; both throw paths clear magicBall after
        // calling Throw.
        if (!magicBall)
            return;

        if (_animator == null)
        {
            _animator = transform.root.GetComponent<Animator>();
        }

        if (dataAniamtion != null && magicBall != null)
        {
            if (dataAniamtion.typeAnimation == TypeAnimation.BOTH_HANDS)
            {
                Vector3 a = _animator.GetBoneTransform(rightHand).position;
                Vector3 b = _animator.GetBoneTransform(leftHand).position;

                Ray ray = new Ray(a, b - a);

                // Half the hand distance along the right-to-left ray is the midpoint: hands at
                // (0,1,0) and (0.4,1,0) give (0.2,1,0).
                Vector3 c = ray.GetPoint(Vector3.Distance(a, b) / 2);
                // MoveTowards caps each step at deltaTime × _speedMagicBallInHands, for example
                // 0.1 units per frame at 10 units/s and 100 fps, so the ball trails a moving hand
                // instead of snapping to it.
                magicBall.transform.position = Vector3.MoveTowards(magicBall.transform.position, c, Time.deltaTime * _speedMagicBallInHands);
            }
            else
            {
                Vector3 c = _animator.GetBoneTransform(dataAniamtion.typeAnimation == TypeAnimation.RIGHT_HAND ? rightHand : leftHand).position;
                magicBall.transform.position = Vector3.MoveTowards(magicBall.transform.position, c, Time.deltaTime * _speedMagicBallInHands);
            }
        }
    }

    public void OnCreateMagicBall()
    {
        dataAniamtion = null;

        if (_animator == null)
        {
            _animator = transform.root.GetComponent<Animator>();
        }

        // Integer Random.Range excludes its maximum, so CastType is set to 0 or 1.
        int result = UnityEngine.Random.Range(0, 2);

        do
        {
            result = UnityEngine.Random.Range(0, 2);
            if (lastTypeAnimation != result)
            {
                _animator.SetInteger("CastType", result);
                countRepeat = 0;
                lastTypeAnimation = result;
                break;
            }
            
            countRepeat++;
        }while (countRepeat > 2);

        for (int i = 0; i < _dataAniamtions.Length; i++)
        {
            // The entry is chosen by the state playing on animator layer 2, so that layer must
            // already be in a state named in _dataAniamtions.
            if (_animator.GetCurrentAnimatorStateInfo(2).IsName(_dataAniamtions[i].nameAnimation))
            {
                dataAniamtion = _dataAniamtions[i];
                break;
            }
        }
        if (dataAniamtion == null)
        {
            Debug.LogError("Not finding dataAniamtion!");
            return;
        }

        if (dataAniamtion.typeAnimation == TypeAnimation.BOTH_HANDS)
        {
            Vector3 a = _animator.GetBoneTransform(rightHand).position;
            Vector3 b = _animator.GetBoneTransform(leftHand).position;

            Ray ray = new Ray(a, a - b);

            Vector3 c = ray.GetPoint(Vector3.Distance(a, b) / 2);
            magicBall = CreateMagicBall(c);
        }
        else
        {
            Vector3 pointCreate = _animator.GetBoneTransform(dataAniamtion.typeAnimation == TypeAnimation.RIGHT_HAND ? rightHand : leftHand).position;
            magicBall = CreateMagicBall(pointCreate);
        }
    }

    public void OnThrowMagicBall(CharLife targetCharacterCharLife)
    {
        if (dataAniamtion == null)
        {
            Debug.LogError("Not finding dataAniamtion!");
            return;
        }

        if (!magicBall)
            return;

        if (_animator == null)
        {
            _animator = transform.root.GetComponent<Animator>();
        }

        if (!targetCharacterCharLife)
        {
            // Without a target, the ball flies along the caster root's forward axis.
            magicBall.Throw(transform.root.forward, _speedMagicBall, transform.root, _magicBallLifeTime);
            magicBall = null;
            return;
        }

        if (dataAniamtion.typeAnimation == TypeAnimation.BOTH_HANDS)
        {
            Vector3 a = _animator.GetBoneTransform(rightHand).position;
            Vector3 b = _animator.GetBoneTransform(leftHand).position;

            Ray ray = new Ray(a, a - b);

            Vector3 c = ray.GetPoint(Vector3.Distance(a, b));
            Vector3 direction = (GetTargetPosition(targetCharacterCharLife.transform) - c).normalized;
            magicBall.Throw(SetVectorX(transform.root, direction), _speedMagicBall, transform.root, _magicBallLifeTime);
        }
        else
        {
            Vector3 a = _animator.GetBoneTransform(dataAniamtion.typeAnimation == TypeAnimation.RIGHT_HAND ? rightHand : leftHand).position;
            Vector3 direction = (GetTargetPosition(targetCharacterCharLife.transform) - a).normalized;
            magicBall.Throw(SetVectorX(transform.root, direction), _speedMagicBall, transform.root, _magicBallLifeTime);
        }
        magicBall = null;
    }

    private Vector3 GetTargetPosition(Transform target)
    {
        // Aims at the humanoid Spine bone of the target's root, so the target needs a humanoid
        // Animator on its root.
        var a = target.root.GetComponent<Animator>().GetBoneTransform(HumanBodyBones.Spine).position;
        return new Vector3(a.x, a.y, a.z);
    }

    private MagicBall CreateMagicBall(Vector3 pointCreate)
    {
        MagicBall magicBall;
        GameObject magicBallGameobject = Instantiate(prefabBall);
        magicBall = magicBallGameobject.GetComponent<MagicBall>();
        magicBall.transform.position = pointCreate;

        return magicBall;
    }

    private Vector3 SetVectorX(Transform human, Vector3 directionToTarget)
    {
        // The direction goes into the caster root's local space, loses its sideways x part and is
        // converted back, keeping only forward and vertical motion. With unit root scale, local
        // (0.316, 0, 0.949) becomes (0, 0, 0.949), so the result is shorter than unit length.
        Vector3 localized = transform.root.InverseTransformVector(directionToTarget);
        localized.x = 0;
        localized = transform.root.TransformVector(localized);

        return localized;
    }
}
