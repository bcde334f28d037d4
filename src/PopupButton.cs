/*
 * Holds the popup result that is set on this button in the Inspector.
 */
using UnityEngine; 

public class PopupButton : MonoBehaviour
{
	[SerializeField]
	private PopupResult result;

	public PopupResult Result
	{
		get
		{
			return result;
		}
	}
}
