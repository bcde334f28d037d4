/*
 * A base UI screen that shows and hides its GameObject, optionally playing "IN" and "OUT" tweens
 * through a PregameUITransition on the same object. IsTransitioning is true only while the show
 * tween runs. Subclasses can override the show, hide and rebuild steps.
 */
using System;
using UnityEngine;

public class PregameUIState : MonoBehaviour
{
    public bool IsTransitioning { get; private set; }
    
    public void Init()
    {
        NGUITools.SetActive(gameObject, false);
        IsTransitioning = false;
    }
    
    public virtual void ShowState(Action OnShowCallback = null)
    {
        // The object is activated before the tween because PlayTween only starts tweens on an
        // object that is active in the hierarchy.
        NGUITools.SetActive(gameObject, true);
        IsTransitioning = true;
        
        var transition = GetComponent<PregameUITransition>();
        // With no transition component, the state counts as shown immediately and the callback
        // runs synchronously.
        if (transition == null)
        {
            IsTransitioning = false;
            if (OnShowCallback != null)
            {
                OnShowCallback();
            }
            return;
        }
        transition.PlayTween("IN", () =>
        {
            IsTransitioning = false;
            if (OnShowCallback != null)
            {
                OnShowCallback();
            }
        });
    }
    
    public virtual void HideState(bool animate = false, Action OnHideCallback = null)
    {
        var transition = GetComponent<PregameUITransition>();
        
        if (animate && transition != null)
        {
            transition.PlayTween("OUT", () =>
            {
                // The callback runs before the object is deactivated, so it can still read the
                // visible state.
                if (OnHideCallback != null)
                {
                    OnHideCallback();
                }
                
                // The tweens are rewound so the next hide starts from the beginning.
                transition.ResetTweens("OUT");
                NGUITools.SetActive(this.gameObject, false);
            });        
        }
        else
        {
            // On this path the object is hidden at once and OnHideCallback is not invoked.
            NGUITools.SetActive(gameObject, false);
        }
    }

    public virtual void Rebuild()
    {
        
    }
}
