/*
 * Shows a badge label holding a count or an exclamation mark and activates the object; Hide
 * deactivates it.
 */
using UnityEngine;

public class NotificationView : MonoBehaviour
{
    [SerializeField]
    private UILabel label;

    public void ShowNotification(int number)
    {
        label.text = number.ToString();
        NGUITools.SetActive(gameObject, true);   
    }

    public void ShowNotification()
    {
        label.text = "!";
        NGUITools.SetActive(gameObject, true);        
    }

    public void Hide()
    {
        NGUITools.SetActive(gameObject, false);
    }

}
