/*
 * Pins both feet to the ground during the animator's IK pass. The first call measures the vertical
 * gap between the left toes bone and the left foot IK goal and keeps it as an offset. Each later
 * pass runs only when a main camera exists within 15 units of the character.
 */
using UnityEngine;

public class IKFootPlacer {
    Animator _animator;
    bool _footInited = false;
    AvatarIKGoal[] _foots = { AvatarIKGoal.LeftFoot,
                            AvatarIKGoal.RightFoot};
    Vector3 _footOffset;
    public IKFootPlacer(Animator animator)
    {
        _animator = animator;
        _footOffset = Vector3.down * 0.15f;
    }

    public void OnAnimatorIK()
    {
        if (!_footInited)
        {
            _footOffset = Vector3.up * (_animator.GetBoneTransform(HumanBodyBones.LeftToes).position - _animator.GetIKPosition(AvatarIKGoal.LeftFoot)).y;
            _footInited = true;
        }
        if(Camera.main == null)
        {
            return;
        }

        if (Vector3.Distance(Camera.main.transform.position, _animator.transform.position) > 15f)
        {
            return;
        }
        foreach (AvatarIKGoal foot in _foots)
        {
            RaycastHit hit;
            // The ray starts 0.4 above the goal and is 0.4 long, so it only finds ground between
            // those two heights. A foot with no hit gets no IK change from this call.
            if (Physics.Raycast(_animator.GetIKPosition(foot) + Vector3.up * 0.4f,
                                Vector3.down, out hit, 0.4f))
            {
                _animator.SetIKPosition(foot, hit.point - _footOffset);
                _animator.SetIKPositionWeight(foot, 1f);
            }
        }
    }
}
