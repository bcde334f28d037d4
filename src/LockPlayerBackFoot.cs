/*
 * Pins one of the batter's feet to the ground plane during a swing. A swing event from PlayerModel
 * picks the foot (left for left-handed players) and flags a one-time capture. The next IK pass
 * records that foot's IK position. Every IK pass while the swing, the return or the
 * anticipation-to-swing transition plays then moves the foot back to the recorded x and z.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Animator))]
[RequireComponent(typeof(PlayerModel))]
public class LockPlayerBackFoot : MonoBehaviour
{
    private static readonly string ANTIC_STATE = "batter_anticIdle(RH)";
    private static readonly string SWING_STATE = "batter_swing01(RH)";
    private static readonly string RETURN_STATE = "batter_swingReturn";
    private static readonly string ANTIC_TO_SWING_TRANSITION = "batter_anticIdle(RH) -> batter_swing01(RH)";


    [SerializeField]
    [Range(0, 1)]
    private float overrideWeight;

    [SerializeField]
    private bool forceOverride;

    private Animator m_animator;
    private Vector3 m_footPosition;
    private bool m_getFootPosition;

    private AvatarIKGoal m_iKGoal = AvatarIKGoal.RightFoot;

    private void Awake()
    {
        m_animator = GetComponent<Animator>();
        GetComponent<PlayerModel>().OnPlayerModelSwing += OnPlayerSwingTrigger;
    }
    
    /// <summary>
    /// True when forceOverride is set, when the layer's current state is the swing or return state,
    /// or while the anticipation-to-swing transition is running.
    /// </summary>
    private bool ShouldLockFoot(int layerIndex)
    {
        if (forceOverride)
        {
            return true;
        }

        AnimatorStateInfo state = m_animator.GetCurrentAnimatorStateInfo(layerIndex);

        if (state.IsName(SWING_STATE) || state.IsName(RETURN_STATE))
        {
            return true;
        }
        
        if (m_animator.GetAnimatorTransitionInfo(layerIndex).IsName(ANTIC_TO_SWING_TRANSITION))
        {
            return true;
        }

        return false;
    }

    void OnAnimatorIK(int layerIndex)
    {   
        if (m_getFootPosition)
        {
            m_footPosition = m_animator.GetIKPosition(m_iKGoal);
            m_getFootPosition = false;
        }

        if (ShouldLockFoot(layerIndex))
        {
            // Only x and z are replaced, so the foot keeps its animated height; before the first
            // swing trigger the recorded position is the zero vector.
            Vector3 footPos = m_animator.GetIKPosition(m_iKGoal);
            footPos.x = m_footPosition.x;
            footPos.z = m_footPosition.z;
            
            m_animator.SetIKPositionWeight(m_iKGoal, overrideWeight);
            m_animator.SetIKPosition(m_iKGoal, footPos);
        }
    }

    public void OnPlayerSwingTrigger()
    {
        m_iKGoal = GetComponent<PlayerModel>().IsLeftHandedPlayer ? AvatarIKGoal.LeftFoot : AvatarIKGoal.RightFoot;
        m_getFootPosition = true;
    }
}
