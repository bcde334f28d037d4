/*
 * Turns an NGUI button into an on/off switch whose colour shows its state. Clicking flips isActive
 * and runs onClick, and every colour update raises OnColorUpdate with the new state.
 */
using System;
using UnityEngine;

[AddComponentMenu("NGUI/Interaction/Switch")]
public class UISwitch : UIButton
{
    [NonSerialized]
    public static UISwitch current;

    private bool active;
    public Color depressedColor = Color.grey;

    //Event to detect color updates.
    public event Action<bool> OnColorUpdate;

    public virtual bool isActive
    {
        get { return active; }
        set
        {
            active = value;
            UpdateColor(false);
        }
    }

    /// <summary>
    /// Hover and press are emptied so only the on/off state sets the colour.
    /// </summary>
    protected override void OnHover(bool isOver) {}

    protected override void OnPress(bool isPressed) {}

    protected void UpdateColor(bool isOnClick)
    {
        Color c = active ? defaultColor : depressedColor;
        TweenColor tweenColor = TweenColor.Begin(tweenTarget, duration, c);

        // Outside a click the tween's value is set at once, so the colour jumps instead of
        // animating.
        if (!isOnClick)
        {
        	tweenColor.value = c;
        }
        
        // current points at this switch while onClick runs and is null again afterwards.
        UISwitch.current = this;
        tweenColor.eventReceiver = UISwitch.current.gameObject;

        if (isOnClick)
        {
            EventDelegate.Execute(onClick);
        }

        UISwitch.current = null;

        //Trigger color update.
        if (OnColorUpdate != null)
        {
            OnColorUpdate(active);
        }
    }

    protected override void OnClick()
    {
        if (isEnabled)
        {
            // The isActive setter already runs UpdateColor(false), so a click updates the colour
            // twice and raises OnColorUpdate twice, but runs onClick once.
            if (isActive)
            {
                isActive = false;
            }
            else
            {
                isActive = true;
            }

            UpdateColor(true);
        }
    }
}
