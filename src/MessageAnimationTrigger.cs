/*
 * Fires an Animator trigger and stores one completion callback for AnimComplete to run. A new
 * trigger replaces any callback still waiting.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class MessageAnimationTrigger : MonoBehaviour
{
    private Action waitingCallback;

    public void TriggerAnimation(string triggerName, Action animCompleteCallback = null)
    {
        waitingCallback = animCompleteCallback;
        GetComponent<Animator>().SetTrigger(triggerName);
    }

    public void AnimComplete()
    {
        if (waitingCallback != null)
        {
            waitingCallback();
        }
    }
}
