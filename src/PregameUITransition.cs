/*
 * Runs named groups of NGUI tweens, each configured as a TransitionTween. PlayTween finds the
 * first entry with a matching key and runs it in a coroutine. That coroutine fires the callback
 * once every tween in the group has finished. When no entry matches, or the object is inactive,
 * the callback runs immediately so callers are never left waiting.
 */
using System;
using System.Collections;
using UnityEngine;

public class PregameUITransition : MonoBehaviour 
{
    [SerializeField] private TransitionTween[] m_transitions;

    public bool TransitionExists(string key)
    {
        for (int i = 0; i < m_transitions.Length; ++i)
        {
            if (m_transitions[i] != null && m_transitions[i].key == key && m_transitions[i].tweens != null)
            {
                return true;
            }
        }
        
        return false;
    }
    
	// NOTE: calling this function will assume tweens are FORWARD   
    public void PlayTween(string key, Action onCompleteCallback = null)
    {
        // Forwards with reverse set to false.
        PlayTween(key, false, onCompleteCallback);
    }

    public void PlayTween(string key, bool reverse, Action onCompleteCallback = null)
    {
        for (int i = 0; i < m_transitions.Length; ++i)
        {
            // An inactive object cannot start a coroutine, so that case falls through to the
            // immediate callback below.
            if (m_transitions[i] != null 
                && m_transitions[i].key == key
                && m_transitions[i].tweens != null
                && gameObject.activeInHierarchy)
            {
                // Only the first matching entry runs, so duplicate keys later in the array are
                // ignored.
                StartCoroutine(ExecuteTween(m_transitions[i], onCompleteCallback));
                
                return;
            }
        }
        
        // transition not found, just call callback...
        if (onCompleteCallback != null)
        {
            onCompleteCallback();
        }
    }
    
    private IEnumerator ExecuteTween(TransitionTween transition, Action onCompleteCallback = null)
    {
        foreach (var tween in transition.tweens)
        {
            // Rewinds the tweens before the delay so they sit at their start values while waiting.
            tween.ResetToBeginning();
        }
        
        if (transition.delay > 0)
        {
            yield return new WaitForSeconds(transition.delay);
        }

        int numTweens = 0;
        int tweensComplete = 0;
        // One shared delegate counts finishes, and the callback fires when the count reaches the
        // number of tweens. For example, three tweens fire it on the third finish.
        var tweenCompleteDelegate = new EventDelegate(() =>
        {
            tweensComplete++;
            if (tweensComplete == numTweens)
            {
                if (onCompleteCallback != null)
                {
                    onCompleteCallback();
                }
                foreach (var tween in transition.tweens)
                {
                    tween.onFinished.Clear();
                }
            }
        });
        
        foreach (var tween in transition.tweens)
        {
            numTweens++;
            // Clearing first removes any listeners from earlier runs or from other code, so the
            // count is not inflated.
            tween.onFinished.Clear();
            tween.onFinished.Add(tweenCompleteDelegate);

            tween.ResetToBeginning();
            tween.PlayForward();
        }
        
        // An empty tween array would never trigger the delegate, so the callback is called here
        // instead.
        if (numTweens == 0 && onCompleteCallback != null)
        {
            onCompleteCallback();   
        }
    }

    public void ResetTweens(string key)
    {
        
        for (int i = 0; i < m_transitions.Length; ++i)
        {
            if (m_transitions[i] != null && m_transitions[i].key == key && m_transitions[i].tweens != null)
            {
                foreach (var tween in m_transitions[i].tweens)
                {
                    tween.ResetToBeginning();
                    tween.onFinished.Clear();
                }
            }
        }
    }
}

/// <summary>
/// A tween group looked up by key, with a delay in seconds applied before the tweens start.
/// </summary>
[System.Serializable]
public class TransitionTween
{
    public string key;
    public float delay;
    public UITweener[] tweens;
}
