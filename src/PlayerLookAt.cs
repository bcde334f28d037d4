/*
 * Points the Animator's look-at IK at a target transform on each IK pass, using the weights set in
 * the inspector. StopLooking saves the current target and clears it, which makes the IK pass skip.
 * ResumeLooking then restores the saved target.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class PlayerLookAt : MonoBehaviour
{
    private Animator m_animator;
    public Transform lookAtTarget;
    [Range(0.0f, 1.0f)]
    public float weight;
    [Range(0.0f, 1.0f)]
    public float bodyWeight;
    [Range(0.0f, 1.0f)]
    public float headWeight;
    [Range(0.0f, 1.0f)]
    public float eyesWeight;
    [Range(0.0f, 1.0f)]
    public float clampWeight;

    private Transform m_lastTargetReference = null;

    void Awake()
    {
        this.m_animator = base.GetComponent<Animator>();
    }

    /// <summary>
    /// Unity calls this only for layers with IK Pass enabled.
    /// </summary>
    void OnAnimatorIK(int layerIndex)
    {
        // Without a target, nothing is set on this pass.
        if (this.lookAtTarget == null)
        {
            return;
        }

        this.m_animator.SetLookAtPosition(this.lookAtTarget.position);
        this.m_animator.SetLookAtWeight(this.weight, this.bodyWeight, this.headWeight, this.eyesWeight, this.clampWeight);
    }

    public void StopLooking()
    {
        // If StopLooking is called twice, the saved reference becomes null, so ResumeLooking then
        // restores no target.
        this.m_lastTargetReference = this.lookAtTarget;
        this.lookAtTarget = null;
    }

    public void ResumeLooking()
    {
        this.lookAtTarget = this.m_lastTargetReference;
    }
}
