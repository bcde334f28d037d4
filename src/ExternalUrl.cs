/*
 * Opens the URL set in the inspector when GoToUrl is invoked.
 */
using UnityEngine;

public class ExternalUrl : MonoBehaviour {

    [SerializeField]
    private string url = null;
    
    public void GoToUrl()
    {
        Application.OpenURL(url);
    }
}
