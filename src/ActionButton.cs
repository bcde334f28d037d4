/*
 * Plays the attached flash first and only raises OnComplete once that flash sequence finishes.
 */
using UnityEngine;
using UnityEngine.Events;

public class ActionButton : MonoBehaviour
{
    public UnityEvent OnComplete;
    public ButtonFlash flash;

    public void ExecuteSequence()
    {
        flash.ShowFlash(() =>
        {
            OnComplete.Invoke();
        });
    }
}
