/*
 * Routes directional input to the focused UI element and tracks which navigation scene is active.
 * One instance registers itself in Start and is reached through the static Instance property.
 * ProcessInputChange clears an input-allowed flag, moves focus, then starts a coroutine that sets
 * the flag again 0.2 seconds later. When the pressed direction equals the focused element's exit
 * direction, focus is dropped and the scene reverts to the previous one. For any other direction,
 * the element handles the move itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NavigationManager : MonoBehaviour
{
    private float axisX;
    private float axisY;

    private float axisXChangeThreshold = 0.75f;
    private float axisYChangeThreshold = 0.75f;

    private float previousAxisX;
    private float previousAxisY;

    private bool controllerConnected;

    public FocusObject focusObject;
    public FocusObject focusObjectPrevious;

    private static NavigationManager instance;
    public static NavigationManager Instance
    {
        get { return instance; }
    }

    public NavigationManager()
    {
    }

    private bool allowInputChange = true;

    public eNavigationScene currentScene;
    public eNavigationScene previousScene;

    public enum eDirection
    {
        None,
        Up,
        Right,
        Down,
        Left
    }

    public enum eNavigationScene
    {
        None,
        CurrencyBar,
        NavBar,
        MainScene,
        Inventory,
        StadiumSelect,
        StadiumSelectDerby
    }

    private void Start()
    {
        // Only the first manager to run Start becomes the instance; later ones leave it unchanged,
        // yet each still sets its own scene to MainScene.
        if (instance == null)
        {
            instance = this;
        }
        currentScene = eNavigationScene.MainScene;
    }

    private void TiltFocusObject()
    {
        if (focusObject != null)
        {
            var t = focusObject.transform;
            t.Rotate(axisX, axisY, 0);
        }
    }

    private IEnumerator AllowInputChangeAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        allowInputChange = true;
    }

    private IEnumerator CheckForControllers()
    {
        while (true)
        {
            string[] controllers = Input.GetJoystickNames();
            if (!controllerConnected && controllers.Length > 0)
            {
                controllerConnected = true;
            }
            else if (controllerConnected && controllers.Length == 0)
            {
                controllerConnected = false;
            }
            yield return new WaitForSeconds(1.0f);
        }
    }

    /// <summary>
    /// Focus is granted through the object's own GainFocus; this method itself does not assign the
    /// focusObject field.
    /// </summary>
    public void SetDefaultFocusObject(FocusObject focusObjectToSet)
    {
        focusObjectToSet.GainFocus();
    }

    public void ProcessInputChange(eDirection direction)
    {
        allowInputChange = false;
        NavigateToDirection(direction);
        StartCoroutine(AllowInputChangeAfterDelay(0.2f));
    }

    public void NavigateToDirection(eDirection direction)
    {
        if (focusObject != null)
        {
            if (direction == focusObject.exitDirection)
            {
                focusObject.LoseFocus();
                // The scene goes back only one level, and previousScene is not updated, so a
                // second exit restores the same value again.
                currentScene = previousScene;
            }
            else
            {
                focusObject.NavigateToDirection(direction);
            }
        }
    }
}
