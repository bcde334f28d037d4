/*
 * Caches the text of the UIInput on the same GameObject through its change event, so Value returns
 * the latest edit without reading the input again.
 */
using UnityEngine;

public class PromoCodeInput : MonoBehaviour
{
    private UIInput input;

    private string currentString = string.Empty;

    public string Value
    {
        get
        {
            return currentString;
        }
    }

    private void Start()
    {
        input = GetComponent<UIInput>();
        input.onChange.Add(new EventDelegate(this, "OnInputChange"));
    }

    private void OnInputChange()
    {
        currentString = input.value;
    }

    /// <summary>
    /// Only the length is checked: exactly four characters of any kind count as valid, and three or
    /// five do not.
    /// </summary>
    public bool HasValidEntry()
    {
        return currentString.Length == 4;
    }

    public void ClearInput()
    {
        input.value = string.Empty;
    }
}
