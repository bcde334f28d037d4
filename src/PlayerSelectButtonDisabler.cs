/*
 * Pairs a button with an overlay object: disabling shows the overlay and makes the button
 * unclickable, and enabling reverses both.
 */
using UnityEngine;

public class PlayerSelectButtonDisabler : MonoBehaviour
{
    [SerializeField]
    private GameObject overlay;
    [SerializeField]
    private UIButton button;

    public void Enable()
    {
        NGUITools.SetActive(overlay, false);
        button.isEnabled = true;
    }

    public void Disable()
    {
        NGUITools.SetActive(overlay, true);
        button.isEnabled = false;
    }
}
