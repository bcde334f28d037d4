/*
 * Base for the result-screen panels: subclasses call FirePanelComplete to raise OnPanelComplete,
 * which does nothing when there are no subscribers.
 */
using UnityEngine;
using System;

public class ResultScreenPanel : MonoBehaviour
{
    public bool screenComplete;

    public event Action OnPanelComplete;

    public virtual void ShowDebugSequence()
    {
        // Includes inactive children and stops coroutines on every MonoBehaviour found, the panel
        // itself included.
        var controllers = GetComponentsInChildren<MonoBehaviour>(true);
        foreach(var controller in controllers)
        {
            controller.StopAllCoroutines();
        }
    }

    protected void FirePanelComplete()
    {
        if (OnPanelComplete != null)
        {
            OnPanelComplete();
        }       
    }
}
